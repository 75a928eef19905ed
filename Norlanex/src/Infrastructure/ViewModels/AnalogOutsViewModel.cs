/*
 * Exposes byte-valued analog outputs for each channel's flow and pressure and for the intake pump
 * flow. Each value is read by name through the base class's GetComponent lookup. The getters hold
 * no state of their own; the base is given the IAnalogOuts type with false and 0.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;
using Belrador.SL2.ViewModels.Base;
using Prism.Events;
using Belrador.SLX.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    /// <summary>
    /// Contains analog related hardware sensor data.
    /// </summary>
    public sealed class AnalogOutsViewModel : ComponentsViewModelBase<AnalogOutEvent, AnalogOutEventArgs, byte>, IAnalogOuts
    {        
        #region Ctors
        public AnalogOutsViewModel()
        {

        }

        /// <summary>
        /// Used when an event aggregator is available; the public parameterless constructor calls
        /// the base's parameterless constructor instead.
        /// </summary>
        internal AnalogOutsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, typeof(IAnalogOuts),false, 0)
        {           
        }
        #endregion Ctors

        #region Properties
               
        /// <summary>
        /// Each getter passes a string equal to its own property name, so renaming a property means
        /// changing this string as well.
        /// </summary>
        public byte CH1FlowOut
        {
            get
            {
                return GetComponent("CH1FlowOut").Value;
            }          
        }

        public byte CH1PressureOut
        {
            get
            {
                return GetComponent("CH1PressureOut").Value;
            }
        }

        public byte CH2FlowOut
        {
            get { return GetComponent("CH2FlowOut").Value; }
        }

        public byte CH2PressureOut
        {
            get { return GetComponent("CH2PressureOut").Value; }
        }

        /// <summary>
        /// Gets the intake pump out.
        /// </summary>
        /// <value>The intake pump.</value>
        public byte IntakePumpFlowOut
        {
            get { return GetComponent("IntakePumpFlowOut").Value; }
        }
        #endregion Properties

    }
}
