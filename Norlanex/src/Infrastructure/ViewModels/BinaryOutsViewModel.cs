/*
 * Exposes the on/off state of binary outputs as bools read by name through the base GetComponent
 * lookup, with no state of its own. The outputs are each channel's active output, power reset and
 * the intake pump.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;
using Belrador.SL2.ViewModels.Base;
using Prism.Events;
using Belrador.SLX.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class BinaryOutsViewModel : ComponentsViewModelBase<SolenoidEvent, SolenoidEventArgs, bool>, IBinaryOuts
    {
        #region Ctors
        public BinaryOutsViewModel()
        {
            bool temp = IsDesignTime;
        }
        /// <summary>
        /// Passes IBinaryOuts, false and 0 to the base, matching the other component view models
        /// here.
        /// </summary>
        internal BinaryOutsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, typeof(IBinaryOuts), false, 0)
        { }
        #endregion Ctors

        #region Properties

        public bool CH1ActiveOut
        {
            get { return GetComponent("CH1ActiveOut").Value; }
        }

        public bool CH2ActiveOut
        {
            get { return GetComponent("CH2ActiveOut").Value; }
        }

        public bool IsPowerResetOn
        {
            get { return GetComponent("IsPowerResetOn").Value; }
        }

        public bool IsIntakePumpOn
        {
            get { return GetComponent("IsIntakePumpOn").Value; }
        }
        #endregion Properties
    }
}
