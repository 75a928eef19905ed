/*
 * Tracks one value for a single named component: the base's TEvent subscription delivers events,
 * and OnChangeCallBack copies Value only when the event's PropertyName equals Name. Key and
 * BoardNumber are stored but not used for matching here, so events with that name from any board
 * update Value.
 */
using System;
using Belrador.MVVM.ViewModels.Base;
using Belrador.MVVM.Events;
using Belrador.SLX.Events.Base;
using Prism.Events;

namespace Belrador.SL2.ViewModels.Base
{
  public class ComponentViewModelBase<TEvent, TEventArgs, TValue> : SubViewModelBase<TEvent, TEventArgs>
    where TEvent : PubSubEvent<TEventArgs>, new()
    where TEventArgs : EventArgs, IGenericChangedEventArgs<TValue>, IComponentEventArgs<TValue>, new()
  {
    private TValue _Value;

    public ComponentViewModelBase(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
      : base(eventAggregator, true)
    {
      Key = key;
      Name = name;
      BoardNumber = boardNumber;
    }

    public byte BoardNumber { get; private set; }
    public string Key { get; private set; }
    public string Name { get; private set; }
    protected TValue Value
    {
      get => _Value;
      private set => SetProperty(ref _Value, value);
    }

    protected override void OnChangeCallBack(TEventArgs e)
    {
      if (Name == e.PropertyName)
      {
        Value = e.Value;
      }
    }
  }
}
