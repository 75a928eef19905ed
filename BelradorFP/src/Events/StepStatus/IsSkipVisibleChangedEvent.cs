using Belrador.MVVM.Events;
using Prism.Events;

namespace BelradorFP.Events.StepStatus
{
    public class IsSkipVisibleChangedEvent : PubSubEvent<IsSkipVisibleChangedEventArgs>
    {
        public IsSkipVisibleChangedEvent() { }
    }

    /// <summary>
    /// Whether the running step can be skipped; the filter is the channel id.
    /// </summary>
    public class IsSkipVisibleChangedEventArgs : GenericChangedEventArgs<bool, byte>
    {
        public IsSkipVisibleChangedEventArgs() { }

        public IsSkipVisibleChangedEventArgs(bool value, byte filter) : base(value, filter, null, null)
        {
        }
    }
}
