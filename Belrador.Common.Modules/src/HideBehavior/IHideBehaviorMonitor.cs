using System;
using System.ComponentModel;
using Prism.Events;

namespace Belrador.Common.Modules.HideBehavior
{
    /// <summary>
    /// Turns published values into a hidden flag for a navigation item.
    /// </summary>
    public interface IHideBehaviorMonitor : INotifyPropertyChanged, IDisposable
    {
        event EventHandler<bool> IsHiddenChanged;

        bool IsHidden { get; }

        string Name { get; }

        /// <summary>
        /// Starts listening on the given event aggregator.
        /// </summary>
        void SetEventAggregator(IEventAggregator eventAggregator);
    }
}
