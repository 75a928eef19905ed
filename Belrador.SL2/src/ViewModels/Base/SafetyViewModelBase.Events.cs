namespace Belrador.SL2.ViewModels.Base
{
    public abstract partial class SafetyViewModelBase
    {
        /// <summary>
        /// The base constructor has already subscribed to SafetyEvent (auto-subscribe).
        /// </summary>
        private void SubscribeToEvents()
        {
        }

        private void UnsubscribeFromEvents() => UnsubscribeFromEventAggregator();
    }
}
