using Prism.Events;
using Belrador.Common.Functions.Converters;

namespace Belrador.SL2.Models
{
    using Base;
    using Interfaces;
    using SLX.Events;

    /// <summary>
    /// An Electronic circuit that switches a boolean reading to a coil solenoid
    /// </summary>
    internal class GCOut : UnicardComponent<GCOutEvent, GCOutEventArgs, bool>
    {
        /// <summary>
        /// Adds no behaviour beyond UnicardComponent; the bool value is published as GCOutEvent.
        /// </summary>
        public GCOut(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
        }
    }
}
