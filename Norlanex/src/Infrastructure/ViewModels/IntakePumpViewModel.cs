/*
 * Gives one view of the intake pump, built from three sources. The pump's on/off output comes from
 * a private BinaryOutsViewModel. Its flow voltage comes from the IntakePumpFlow sensor of a
 * VoltageSensorsViewModel. The no-flow ambient temperature voltage comes from
 * IntakePumpAmbientVoltageChangedEvent. IsOn and PumpFlowVoltage read through to the child
 * objects, so their change events are relayed under this class's names; NoFlowAmbientTempVoltage
 * is stored here.
 */
using System.ComponentModel;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.Events;
using Belrador.MVVM.ViewModels.Base;
using Belrador.MVVM.Models;
using Prism.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    /// <summary>
    /// This viewModel aggregates sensor information from the hardware to be viewModel friendly, for an intake pump.
    /// </summary>
    public sealed class IntakePumpViewModel : BelradorViewModelBase, IIntakePump
    {
        #region PrivateFields
        private readonly BinaryOutsViewModel _BinaryOuts;

        private double _NoFlowAmbientTempVoltage;

        private readonly VoltageSensorsViewModel _VoltageSensors;
        #endregion PrivateFields

        #region Ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="IntakePumpViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        internal IntakePumpViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            // The children are created per instance from the same aggregator. Attaching the
            // handlers is what lets IsOn and PumpFlowVoltage bindings update.
            _BinaryOuts = new BinaryOutsViewModel(eventAggregator);
            _BinaryOuts.PropertyChanged += BinaryOuts_PropertyChanged;
            _VoltageSensors = new VoltageSensorsViewModel(eventAggregator);
            // Only the IntakePumpFlow sensor is observed, so changes on other voltage sensors
            // raise nothing here.
            _VoltageSensors.IntakePumpFlow.PropertyChanged += VoltageSensors_PropertyChanged;
            SubscribeToAmbientTempVoltageChanged();
        }
        #endregion Ctors

        #region Properties
        public bool IsOn
        {
            get { return _BinaryOuts.IsIntakePumpOn; }
        }

        public double NoFlowAmbientTempVoltage
        {
            get { return _NoFlowAmbientTempVoltage; }
            private set { SetProperty(ref _NoFlowAmbientTempVoltage, value); }
        }

        public double PumpFlowVoltage
        {
            get { return _VoltageSensors.IntakePumpFlow.Value; }
        }
        #endregion Properties

        #region Methods
        #region publicMethods
        #endregion publicMethods

        #region privateMethods
        private void BinaryOuts_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other binary output changes, such as a channel's active output, are ignored.
            if (e.PropertyName == "IsIntakePumpOn")
            {
                RaisePropertyChanged("IsOn");
            }
        }

        private void OnIntakePumpAmbientVoltageChangedCallBack(IntakePumpAmbientVoltageChangedEventArgs e)
        {
            NoFlowAmbientTempVoltage = e.Value;
        }

        private void SubscribeToAmbientTempVoltageChanged()
        {
            // With no aggregator the ambient voltage is never subscribed, and
            // NoFlowAmbientTempVoltage stays 0.
            if(EventAggregator != null)
            {
                // Prism's Subscribe overload that takes only an action delivers on the publisher's
                // thread and holds the subscriber weakly.
                EventAggregator.GetEvent<IntakePumpAmbientVoltageChangedEvent>().Subscribe(OnIntakePumpAmbientVoltageChangedCallBack);
            }
        }

        private void VoltageSensors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sensor's "Value" change is re-raised here as PumpFlowVoltage.
            if (e.PropertyName == "Value")
            {
                RaisePropertyChanged("PumpFlowVoltage");
            }
        }
        #endregion privateMethods
        #endregion Methods
    }
}
