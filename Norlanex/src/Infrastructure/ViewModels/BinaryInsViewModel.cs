/*
 * Exposes the closed state of each channel's contact as bools, read by name through the base
 * GetComponent lookup, plus a lookup by Channel.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;
using Belrador.SL2.ViewModels.Base;
using Prism.Events;
using Belrador.SLX.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class BinaryInsViewModel : ComponentsViewModelBase<GCInEvent, GCInEventArgs, bool>, IBinaryIns
    {
        #region Ctors
        public BinaryInsViewModel()
        {
            bool temp = IsDesignTime;
        }

        internal BinaryInsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, typeof(IBinaryIns), false, 0)
        {
            bool temp = IsDesignTime;
        }        
        #endregion Ctors

        #region Properties

        /// <summary>
        /// The component name string must equal the property name, so keep the two in step when
        /// renaming.
        /// </summary>
        public bool IsCH1ContactClosed
        {
            get { return GetComponent("IsCH1ContactClosed").Value; }
        }

        public bool IsCH2ContactClosed
        {
            get { return GetComponent("IsCH2ContactClosed").Value; }
        }

        /// <summary>
        /// Gets whether the contact of the channel is closed.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        public bool GetIsCHContactClosed(Channel channel)
        {
            // Channel.One and Channel.Two map to their own contacts. Any other Channel value falls
            // back to channel 1 rather than failing, so callers get a reading even for an
            // unexpected channel.
            switch (channel)
            {
                case Channel.One: return IsCH1ContactClosed;
                case Channel.Two: return IsCH2ContactClosed;
                default: return IsCH1ContactClosed;
            }
        }
        #endregion Properties
    }
}
