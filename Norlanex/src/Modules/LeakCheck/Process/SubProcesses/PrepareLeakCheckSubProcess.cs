/*
 * Marks the item as in progress once per item, before any attempt: disabled, with status
 * InProcess. With the step-by-step guide on, it then asks the user to connect the canister. It
 * returns IsCancelled, or false when the argument is not LeakCheckParameters.
 */
using Belrador.Common.Modules.Sequence.Enums;
using Norlanex.Infrastructure.Process;
using Norlanex.Models.Core;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps;
using Norlanex.Modules.LeakCheck.ViewModels;

namespace Norlanex.Modules.LeakCheck.Process.SubProcesses
{
    internal sealed class PrepareLeakCheckSubProcess : E1900ProcessBase<LeakCheckParameters>
    {
        #region Internal Constructors

        internal PrepareLeakCheckSubProcess(CoreChannel core) : base(core, "LeakCheckProcess")
        { }

        #endregion Internal Constructors

        #region Protected Methods

        protected override bool PerformProcess(object arg)
        {
            var _Parameters = arg as LeakCheckParameters;
            if (_Parameters == null)
            {
                return false;
            }

            _Parameters.LeakCheckItem.IsEnabled = false;
            _Parameters.LeakCheckItem.Status = SequenceStatus.InProcess;
            // Detail shows the status's enum name, for example "InProcess".
            _Parameters.LeakCheckItem.Detail = _Parameters.LeakCheckItem.Status.ToString();

            if (_Parameters.UseStepByStepGuide)
            {
                RunStep(new ConnectToNextPosition(Core, _Parameters));
            }

            return _Parameters.IsCancelled;
        }

        #endregion Protected Methods
    }
}
