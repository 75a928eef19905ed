using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Prism.Events;

namespace Norlanex.Modules.Diagnostics.Models
{
    /// <summary>
    /// One FlowProfessor on the FP diagnostics page: the device itself (pressures, step positions)
    /// and the state of its link.
    /// </summary>
    public sealed class E1900FlowProfessorDiagnosticModel : EventAggregatorBindableBase
    {
        internal E1900FlowProfessorDiagnosticModel(IEventAggregator eventAggregator, E1900FlowProfessor flowProfessor)
            : base(eventAggregator)
        {
            FlowProfessor = flowProfessor;
            Communication = new FPCommunicationViewModel(eventAggregator, flowProfessor.Channel.ToByte());
        }

        public FPCommunicationViewModel Communication { get; private set; }

        public E1900FlowProfessor FlowProfessor { get; private set; }
    }
}
