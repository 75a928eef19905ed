/*
 * Extends the library FlowProfessorParameters with the channel's step log item and configured
 * maximum step position.
 */
using Norlanex.Modules.StepLog.Models;
using BelradorFP.Instrument;

namespace Norlanex.Models.Instruments.FlowProfessor
{
    internal sealed class E1900FlowProfessorParameters : FlowProfessorParameters
    {
        internal StepLogItem StepLogItem { get; set; }

        internal int MaxStepPosition { get; set; }

        public E1900FlowProfessorParameters()
        {
        }
    }
}
