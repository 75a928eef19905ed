/*
 * Controls the intake pump. Commands go straight to the instrument's intake-pump binary output,
 * while readings (IsOn and the two voltages) come from an IntakePumpViewModel. That view model's
 * property-change notifications are raised again under the same names, so anything bound to this
 * object sees the same updates. The pump is switched off during construction.
 */
using Prism.Events;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using System.ComponentModel;

namespace Norlanex.Infrastructure.Models
{
    internal sealed class IntakePump : EventAggregatorBindableBase, IIntakePump
    {
        #region Constructors

        internal IntakePump(IEventAggregator eventAggregator, Instrument1900 instrument) : base(eventAggregator)
        {
            _BinaryOuts = instrument.BinaryOuts;
            _IntakePumpViewModel = new IntakePumpViewModel(eventAggregator);
            // Forwarding each name lets bindings to this object refresh when the matching values
            // on the view model change.
            _IntakePumpViewModel.PropertyChanged += IntakePumpViewModel_PropertyChanged;

            TurnOff();
        }

        #endregion

        #region Fields 

        private readonly BinaryOuts _BinaryOuts;

        private readonly IntakePumpViewModel _IntakePumpViewModel;

        private bool _IsDiagnosticsEnabled;

        #endregion

        #region Properties

        /// <summary>
        /// Changed only through EnableDiagnosticMode and DisableDiagnosticMode. TurnOn and TurnOff
        /// here do not check it.
        /// </summary>
        public bool IsDiagnosticsEnabled
        {
            get { return _IsDiagnosticsEnabled; }
            private set { SetProperty(ref _IsDiagnosticsEnabled, value); }
        }

        /// <summary>
        /// Reports the view model's value, not the output written by TurnOn and TurnOff.
        /// </summary>
        public bool IsOn
        {
            get { return _IntakePumpViewModel.IsOn; }
        }

        public double NoFlowAmbientTempVoltage
        {
            get { return _IntakePumpViewModel.NoFlowAmbientTempVoltage; }
        }

        public double PumpFlowVoltage
        {
            get { return _IntakePumpViewModel.PumpFlowVoltage; }
        }

        #endregion

        #region Methods - Public

        internal void DisableDiagnosticMode()
        {
            IsDiagnosticsEnabled = false;
        }

        internal void EnableDiagnosticMode()
        {
            IsDiagnosticsEnabled = true;
        }

        internal void TurnOff()
        {
            _BinaryOuts.IsIntakePumpOn = false;
        }

        internal void TurnOn()
        {
            _BinaryOuts.IsIntakePumpOn = true;
        }

        #endregion

        #region Methods - Event Handlers

        private void IntakePumpViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.RaisePropertyChanged(e.PropertyName);
        }

        #endregion
    }
}
