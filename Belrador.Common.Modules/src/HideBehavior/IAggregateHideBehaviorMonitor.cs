namespace Belrador.Common.Modules.HideBehavior
{
    /// <summary>
    /// Combines several monitors into one hidden flag.
    /// </summary>
    public interface IAggregateHideBehaviorMonitor : IHideBehaviorMonitor
    {
        void AddHideBehaviorMonitor(IHideBehaviorMonitor hideBehaviorMonitor);

        void SetAggregateHideBehavior(AggregateHideBehavior value);
    }
}
