/*
 * Tracks whether one board is communicating, using UnicardCommunicationEvent notifications
 * received on a background thread. OnChangeCallBack accepts only events for its own board.
 * IsCommunicating then raises CommunicationChanged with a UTC timestamp, but only when SetProperty
 * reports a real change, so repeated identical reports fire nothing.
 */
using System;
using Belrador.Common.Communication;
using Belrador.MVVM.ViewModels.Base;
using Belrador.SLX.Events;
using Prism.Events;

namespace Belrador.SL2.ViewModels
{
  public class UnicardCommunicationViewModel : SubViewModelBase<UnicardCommunicationEvent, UnicardCommunicationEventArgs>, ICommunication, INotifyCommunicationChanged
  {
    private readonly byte _BoardNumber;
    private bool _IsCommunicating;

    /// <summary>
    /// Passes a null aggregator and does not call SubscribeToEventAggregator, so no events arrive
    /// and IsCommunicating stays false.
    /// </summary>
    public UnicardCommunicationViewModel()
      : base(null, false)
    {
      if (IsDesignTime)
      {
        return;
      }
      _BoardNumber = 0;
    }
    public UnicardCommunicationViewModel(IEventAggregator eventAggregator, byte boardNumber)
      : base(eventAggregator, false)
    {
      if (IsDesignTime)
      {
        return;
      }
      _BoardNumber = boardNumber;
      // Prism delivers these events on a background thread, so CommunicationChanged handlers also
      // run off the UI thread.
      SubscribeToEventAggregator(ThreadOption.BackgroundThread);
    }

    public bool IsCommunicating
    {
      get => _IsCommunicating;
      private set
      {
        if (SetProperty(ref _IsCommunicating, value))
        {
          RaiseCommunicationChanged(value, DateTimeOffset.UtcNow);
        }
      }
    }

    private void RaiseCommunicationChanged(bool value, DateTimeOffset timeStamp)
    {
      CommunicationChanged?.Invoke(value, timeStamp);
    }

    public event Action<bool, DateTimeOffset> CommunicationChanged;

    protected override void OnChangeCallBack(UnicardCommunicationEventArgs e)
    {
      if (e.BoardNumber == _BoardNumber)
        IsCommunicating = e.Value;
    }
  }
}
