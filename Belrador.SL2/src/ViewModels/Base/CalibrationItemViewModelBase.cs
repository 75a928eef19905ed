/*
 * Mirrors calibration values published on an event aggregator into one bindable item per
 * calibration property. At construction the given interfaces are scanned by reflection, and each
 * public property typed exactly ICalibration<TValue> gets a BindableCalibrationItem keyed by the
 * property name. Value events of type TEvent, plus gain, zero and display-name events, are routed
 * by PropertyName to the matching item. Events can be dropped when their board number differs from
 * this instance's. Derived properties read their item through GetComponent, and an explicit
 * Dispose detaches all four handlers and empties the dictionary.
 */
using Belrador.MVVM.ViewModels.Base;
using System;
using Prism.Events;
using Belrador.MVVM.Utils.Reflection;
using Belrador.SL2.Models.Base;
using System.ComponentModel;
using System.Collections.Generic;
using Belrador.Common.Functions;
using Belrador.MVVM.Events;
using Belrador.SL2.Models;
using Belrador.SLX.Events;
using Belrador.SLX.Events.Base;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Belrador.SL2.ViewModels.Base
{
  public abstract class CalibrationItemViewModelBase<TEvent, TEventArgs, TValue> : BelradorViewModelBase, IDisposable 
     where TEvent : PubSubEvent<TEventArgs>, new()
     where TEventArgs : MVVM.Events.PropertyChangedEventArgs, IGenericChangedEventArgs<TValue>, IComponentEventArgs<TValue>, new()
  {
    #region Class Members and Properties

    /// <summary>
    /// When false, events from any board are accepted; when true, only events whose BoardNumber
    /// equals _BoardNumber get through.
    /// </summary>
    private readonly bool _FilterByBoardNumber;
    private readonly List<Type> _InterfaceTypes = new List<Type>();
    private readonly byte _BoardNumber;
    /// <summary>
    /// Keyed by interface property name; filled once during construction and emptied on Dispose,
    /// and every callback and GetComponent look items up here.
    /// </summary>
    private readonly Dictionary<string, BindableCalibrationItem<TValue>> _Dictionary = new Dictionary<string, BindableCalibrationItem<TValue>>();
    /// <summary>
    /// Stays null when no id is passed or when constructed at design time.
    /// </summary>
    protected string ID { get; private set; }
    private bool _Disposed;

    /// <summary>
    /// Passes everything while filtering is off; with filtering on and _BoardNumber 2, an event
    /// from board 3 returns false.
    /// </summary>
    protected bool MatchesFilter<TOfEventArgs>(TOfEventArgs obj)
      where TOfEventArgs : MVVM.Events.PropertyChangedEventArgs, IGenericChangedEventArgs<TValue>, IComponentEventArgs<TValue>, new()
    {
      if (_FilterByBoardNumber && _BoardNumber != obj.BoardNumber)
      {
        return false;
      }

      return true;
    }

    protected bool ContainsKey(string key)
    {
      return _Dictionary.Keys.Contains(key);
    }

    #endregion

    #region Constructors
    /// <summary>
    /// Builds no dictionary and subscribes to nothing, so at run time any GetComponent lookup finds
    /// no key.
    /// </summary>
    public CalibrationItemViewModelBase() : base()
    {
    }

    public CalibrationItemViewModelBase(IEventAggregator eventAggregator, Type interfaceType, string id = null, bool filterByBoardNumber = false, byte boardNumber = 0)
      : this(eventAggregator, new List<Type> { interfaceType }, id, filterByBoardNumber, boardNumber)
    {
    }

    /// <summary>
    /// Design time returns before validation, leaving ID unset and nothing subscribed; otherwise a
    /// null or empty list throws before any state is stored, and the filter settings are stored
    /// before subscribing so the first callback already sees them.
    /// </summary>
    public CalibrationItemViewModelBase(IEventAggregator eventAggregator, IEnumerable<Type> interfaceTypes, string id = null, bool filterByBoardNumber = false, byte boardNumber = 0)
      : base(eventAggregator)
    {
      if (IsDesignTime)
      {
        return;
      }
      ID = id;
      if (interfaceTypes == null || !interfaceTypes.Any())
      {
        throw new ArgumentException("interfaceTypes cannot be null or empty");
      }

      foreach (var type in interfaceTypes)
      {
        Information.IsTypeInterface(type);
      }
      _InterfaceTypes.AddRange(interfaceTypes);
      _FilterByBoardNumber = filterByBoardNumber;
      _BoardNumber = boardNumber;
      SubscribeToEvents();
    }
    #endregion Constructors

    /// <summary>
    /// With no argument the compiler passes the calling member's name, so a property getter named
    /// Offset looks up key "Offset"; design time gets a fresh unregistered item, and at run time an
    /// unknown key throws KeyNotFoundException from the dictionary indexer.
    /// </summary>
    protected virtual ICalibration<TValue> GetComponent([CallerMemberName] string name = "")
    {
      // for a lot of these we could use caller membername, but for labels
      // it will not be the same name all the time
      var key = name;
      if (IsDesignTime)
      {
        return new BindableCalibrationItem<TValue>(EventAggregator, key);
      }
      return _Dictionary[key];
    }

    /// <summary>
    /// An unknown key throws KeyNotFoundException, unlike the event callbacks, which ignore names
    /// they do not know.
    /// </summary>
    protected void SetPropertyValue(string key, TValue value)
    {
      _Dictionary[key].Value = value;
    }

    #region Subscriptions
    /// <summary>
    /// Only exact type matches count, so a property typed as any other interface or type argument
    /// is skipped; Dictionary.Add throws ArgumentException if two scanned interfaces expose the
    /// same property name.
    /// </summary>
    private void GenerateDictionary()
    {
      foreach (var temperatureViewType in _InterfaceTypes)
      {
        var props = ReflectionHelper.GetPublicProperties(temperatureViewType);
        foreach (var prop in props)
        {
          if (prop.PropertyType == typeof(ICalibration<TValue>))
          {
            var calibrationItem = new BindableCalibrationItem<TValue>(EventAggregator, prop.Name);
            _Dictionary.Add(prop.Name, calibrationItem);
          }
        }
      }
    }

    /// <summary>
    /// Events that pass the board filter but name no registered property are ignored, which also
    /// covers events arriving before GenerateDictionary has run.
    /// </summary>
    protected virtual void OnChangeCallBack(TEventArgs obj)
    {
      if (!MatchesFilter(obj))
      {
        return;
      }

      if (_Dictionary.ContainsKey(obj.PropertyName))
      {
        _Dictionary[obj.PropertyName].Value = obj.Value;
      }
    }

    /// <summary>
    /// Same filter and lookup as OnChangeCallBack, but writes to the item's Gain instead of its
    /// Value.
    /// </summary>
    private void OnGainChangeCallBack(GainEventArgs obj)
    {
      if (_FilterByBoardNumber && _BoardNumber != obj.BoardNumber)
      {
        return;
      }

      if (_Dictionary.ContainsKey(obj.PropertyName))
      {
        _Dictionary[obj.PropertyName].Gain.SetValue(obj.Value);
      }
    }

    /// <summary>
    /// Same pattern, writing to the item's Zero.
    /// </summary>
    private void OnZeroChangeCallBack(ZeroEventArgs obj)
    {
      if (_FilterByBoardNumber && _BoardNumber != obj.BoardNumber)
      {
        return;
      }

      if (_Dictionary.ContainsKey(obj.PropertyName))
      {
        _Dictionary[obj.PropertyName].Zero.SetValue(obj.Value);
      }
    }
    
    /// <summary>
    /// Handlers are attached before the dictionary is filled, so an event published in between
    /// finds no key and is dropped.
    /// </summary>
    private void SubscribeToEvents()
    {
      EventAggregator?.GetEvent<TEvent>().Subscribe(OnChangeCallBack);
      EventAggregator?.GetEvent<GainEvent>().Subscribe(OnGainChangeCallBack);
      EventAggregator?.GetEvent<ZeroEvent>().Subscribe(OnZeroChangeCallBack);
      EventAggregator?.GetEvent<DisplayNameEvent>().Subscribe(OnDisplayNameChangeCallBack);
      GenerateDictionary();
    }

    /// <summary>
    /// Same pattern, writing to the item's DisplayName.
    /// </summary>
    private void OnDisplayNameChangeCallBack(DisplayNameEventArgs obj)
    {
      if (_FilterByBoardNumber && _BoardNumber != obj.BoardNumber)
      {
        return;
      }

      if (_Dictionary.ContainsKey(obj.PropertyName))
      {
        _Dictionary[obj.PropertyName].DisplayName.SetValue(obj.Value);
      }
    }

    /// <summary>
    /// Detaches the same four handlers attached in SubscribeToEvents, then clears the items so
    /// later GetComponent lookups throw.
    /// </summary>
    private void UnsubscribeFromEvents()
    {
      EventAggregator?.GetEvent<TEvent>().Unsubscribe(OnChangeCallBack);
      EventAggregator?.GetEvent<GainEvent>().Unsubscribe(OnGainChangeCallBack);
      EventAggregator?.GetEvent<ZeroEvent>().Unsubscribe(OnZeroChangeCallBack);
      EventAggregator?.GetEvent<DisplayNameEvent>().Unsubscribe(OnDisplayNameChangeCallBack);
      _Dictionary.Clear();
    }
    #endregion

    #region IDisposable

    /// <summary>
    /// Passes false, so handlers are never detached from the finalizer; only an explicit Dispose
    /// unsubscribes.
    /// </summary>
    ~CalibrationItemViewModelBase()
    {
      // make sure the ca-finalization-dataflow rule
      // is not violated by this implicit call to Dispose
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The _Disposed flag turns every call after the first into a no-op, whether it comes from
    /// Dispose or from the finalizer.
    /// </summary>
    protected virtual void Dispose(bool disposing)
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
    }
    #endregion IDisposable

  }
}
