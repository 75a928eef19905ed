/*
 * Exposes one IsSafetyTripped flag for a component, set from SafetyEvent notifications whose
 * PropertyName equals the component name given at construction; board numbers are not checked. At
 * design time the constructor stores no name and does not subscribe. Dispose(true) detaches
 * through the base's UnsubscribeFromEvents once, then calls the base's parameterless Dispose.
 */
using System;
using Belrador.MVVM.ViewModels.Base;
using Belrador.SLX.Events;
using Prism.Events;

namespace Belrador.SL2.ViewModels.Base
{
  public abstract partial class SafetyViewModelBase : SubViewModelBase<SafetyEvent, SafetyEventArgs>, IDisposable
  {
    private readonly string _ComponentName;
    private bool _IsSafetyTripped;

    private bool _Disposed;

    public SafetyViewModelBase(IEventAggregator eventAggregator, string componentName)
     : base(eventAggregator, true)
    {
      if (IsDesignTime)
      {
        return;
      }
      _ComponentName = componentName;
      SubscribeToEvents();
    }

    public bool IsSafetyTripped
    {
      get => _IsSafetyTripped;
      private set => SetProperty(ref _IsSafetyTripped, value);
    }

    protected override void OnChangeCallBack(SafetyEventArgs e)
    {
      if (_ComponentName != e.PropertyName)
      {
        return;
      }
      IsSafetyTripped = e.Value;
    }

    protected override void Dispose(bool disposing)
    {
      if (_Disposed)
      {
        return;
      }

      if (disposing)
      {
        UnsubscribeFromEvents();
      }
      _Disposed = true;

      base.Dispose();
    }
  }
}
