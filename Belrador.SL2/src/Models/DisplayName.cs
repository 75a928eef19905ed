/*
 * String component holding a display name. The constructor seeds the value with the given name and
 * only then turns event publishing on, so the initial value is set before publishing is enabled.
 */
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;

namespace Belrador.SL2.Models
{
    internal class DisplayName
        : ComponentValue<DisplayNameEvent, DisplayNameEventArgs, string>, IComponentSetValue<string>
    {
        public DisplayName(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
            SetValue(name);
            SetCanPublishEvents(true);
        }
    }
}
