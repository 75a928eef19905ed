using System;
using Belrador.MVVM.Commands;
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
        private int _SpinSteps;

        internal E1900FlowProfessorDiagnosticModel(IEventAggregator eventAggregator, E1900FlowProfessor flowProfessor)
            : base(eventAggregator)
        {
            FlowProfessor = flowProfessor;
            Communication = new FPCommunicationViewModel(eventAggregator, flowProfessor.Channel.ToByte());
            ValveToggleCommand = new BelradorCommand(ValveToggleExecute);
            SpinMotorOpenCommand = new BelradorCommand(SpinMotorOpenExecute);
            SpinMotorCloseCommand = new BelradorCommand(SpinMotorCloseExecute);
        }

        public FPCommunicationViewModel Communication { get; private set; }

        public E1900FlowProfessor FlowProfessor { get; private set; }

        public BelradorCommand SpinMotorCloseCommand { get; private set; }

        public BelradorCommand SpinMotorOpenCommand { get; private set; }

        /// <summary>
        /// The steps each spin command moves the motor; the device logs them in its step log.
        /// </summary>
        public int SpinSteps
        {
            get { return _SpinSteps; }
            set { SetProperty(ref _SpinSteps, value); }
        }

        public BelradorCommand ValveToggleCommand { get; private set; }

        private void SpinMotorCloseExecute(object arg)
        {
            FlowProfessor.SpinMotorClose(SpinSteps);
        }

        private void SpinMotorOpenExecute(object arg)
        {
            FlowProfessor.SpinMotorOpen(SpinSteps);
        }

        /// <summary>
        /// The parameter is the toggle's checked state: true opens the valve, false closes it.
        /// </summary>
        private void ValveToggleExecute(object arg)
        {
            if (Convert.ToBoolean(arg))
            {
                FlowProfessor.OpenValve();
            }
            else
            {
                FlowProfessor.CloseValve();
            }
        }
    }
}
