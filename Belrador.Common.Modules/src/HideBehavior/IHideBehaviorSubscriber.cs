using System;
using System.ComponentModel;

namespace Belrador.Common.Modules.HideBehavior
{
    /// <summary>
    /// Holds the last published value of the monitored identifier.
    /// </summary>
    public interface IHideBehaviorSubscriber<TValue> : INotifyPropertyChanged, IDisposable
    {
        TValue Value { get; }
    }
}
