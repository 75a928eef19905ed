/*
 * Keeps one TemperatureZoneItem per temperature-zone property of the given interfaces and updates
 * it from ten aggregator events. The constructor scans each interface by reflection and registers
 * items for properties typed ITemperatureZone<double> or ITemperatureZoneReadOnly<double>, then
 * subscribes the handlers. Each handler applies the optional board filter, looks up the item by
 * the event's PropertyName and writes one aspect: reading, setpoint, gain, zero, heater maximum
 * and power, safety trip, setpoint alias and its enable flag, or display name. Derived views read
 * items through GetComponent or GetComponents, and Dispose clears the items and detaches every
 * handler.
 */
using Belrador.MVVM.ViewModels.Base;
using Belrador.SL2.Interfaces;
using System;
using Belrador.MVVM.Utils.Reflection;
using Belrador.SL2.Models;
using Prism.Events;
using System.Collections.Generic;
using Belrador.SLX.Events;
using System.ComponentModel;
using Belrador.MVVM.Events;
using Belrador.Common.Functions;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Belrador.SL2.ViewModels.Base
{
  public abstract class TemperatureZoneViewModelBase : BelradorViewModelBase, IDisposable
  {
    private readonly byte _BoardNumber;
    private readonly List<Type> _InterfaceTypes = new List<Type>();
    /// <summary>
    /// Created only by the full constructor and keyed by interface property name.
    /// </summary>
    private readonly Dictionary<string, TemperatureZoneItem> _Dictionary;
    private readonly bool _FilterByBoardNumber;
    private bool _Disposed;

    #region Constructors

    /// <summary>
    /// Leaves the dictionary unassigned and subscribes to nothing, whether or not it is design
    /// time.
    /// </summary>
    public TemperatureZoneViewModelBase()
    {
      if(IsDesignTime)
      {
        return;
      }
    }

    public TemperatureZoneViewModelBase(IEventAggregator eventAggregator, Type interfaceType, bool filterByBoardNumber = false, byte boardNumber = 0)
      : this(eventAggregator, new List<Type> { interfaceType }, filterByBoardNumber, boardNumber)
    {
    }

    /// <summary>
    /// Design time returns before validation and before the dictionary exists; the filter settings
    /// are stored before SubscribeToEvents, which both fills the dictionary and attaches the
    /// handlers.
    /// </summary>
    public TemperatureZoneViewModelBase(IEventAggregator eventAggregator, IEnumerable<Type> interfaceTypes, bool filterByBoardNumber = false, byte boardNumber = 0)
      : base(eventAggregator)
    {
      if (IsDesignTime)
      {
        return;
      }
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
      _Dictionary = new Dictionary<string, TemperatureZoneItem>();
      SubscribeToEvents();
    }

    #endregion Constructors

    /// <summary>
    /// Returns the dictionary's live value collection, not a copy, so enumerating it after Dispose
    /// yields nothing.
    /// </summary>
    protected IEnumerable<ITemperatureZone<double>> GetComponents()
    {
      return _Dictionary.Values;
    }

    /// <summary>
    /// Called from a derived property with no argument, the caller's name becomes the key, so a
    /// property Zone3 returns the item registered for Zone3; design time gets a fresh item, and an
    /// unknown key at run time throws KeyNotFoundException naming the key.
    /// </summary>
    protected ITemperatureZone<double> GetComponent([CallerMemberName]string name = "")
    {
      var key = name;
      if (IsDesignTime)
      {
        return new TemperatureZoneItem(EventAggregator, key, 1);
      }
      if (_Dictionary.ContainsKey(key))
      {
        return _Dictionary[key];
      }
      throw new KeyNotFoundException($"Key {key} was not found in the dictionary");
    }

    // this method exits so the view can change the display name of the temperature zone on the fly
    public void SetDisplayName(string propertyName, string displayName)
    {
      // Does nothing at design time; at run time a name with no registered item throws
      // KeyNotFoundException rather than being ignored as the event handlers do.
      var key = propertyName;
      if (IsDesignTime)
      {
        return;
      }
      if (_Dictionary.ContainsKey(key))
      {
        _Dictionary[key].DisplayName.SetValue(displayName);
      }
      else
      {
        throw new KeyNotFoundException($"Key {key} was not found in the dictionary");
      }

    }

    /// <summary>
    /// Overridable; the base version applies the board filter, ignores unknown names and assigns
    /// the heater value to Setpoint.
    /// </summary>
    protected virtual void OnHeaterChangeCallBack(HeaterEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].Setpoint = e.Value;  // i want two way binding but I don't trust it yet
      }
    }

    /// <summary>
    /// A name already registered is skipped rather than throwing, so each property name maps to one
    /// item even when several interfaces expose it; properties are sorted by the full name of their
    /// declaring type, which fixes insertion order within each scanned interface.
    /// </summary>
    private void GenerateDictionary()
    {
      foreach (var temperatureViewType in _InterfaceTypes)
      {
        var props = ReflectionHelper.GetPublicProperties(temperatureViewType);
        var orderProps = props.OrderBy(x => x.DeclaringType.FullName);
        foreach (var prop in orderProps)
        {
          if (prop.PropertyType == typeof (ITemperatureZone<double>) || prop.PropertyType == typeof(ITemperatureZoneReadOnly<double>))
          {
            var temperatureZone = new TemperatureZoneItem(EventAggregator, prop.Name, 1);

            if (!_Dictionary.ContainsKey(prop.Name))
              _Dictionary.Add(prop.Name, temperatureZone);
          }
        }
      }
    }

    /// <summary>
    /// Gain, Zero and DisplayName are updated through SetValue on a sub-object, whereas the heater,
    /// safety and alias handlers assign item properties directly.
    /// </summary>
    private void OnGainChangeCallBack(GainEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].Gain.SetValue(e.Value);
      }
    }

    /// <summary>
    /// Same filter and lookup, assigning HeaterMax.
    /// </summary>
    private void OnHeaterMaxChangeCallBack(HeaterMaxEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].HeaterMax = e.Value;
      }
    }

    /// <summary>
    /// Same filter and lookup, assigning HeaterPower.
    /// </summary>
    private void OnHeaterPowerChangeCallBack(HeaterPowerEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].HeaterPower = e.Value;
      }
    }

    /// <summary>
    /// Applies the board filter like the other handlers, unlike SafetyViewModelBase, which matches
    /// by name only.
    /// </summary>
    private void OnSafetyCallBack(SafetyEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].IsSafetyTripped = e.Value;
      }
    }

    /// <summary>
    /// Same filter and lookup, assigning SetpointAlias.
    /// </summary>
    private void OnSetpointAliasChangeCallBack(SetpointAliasEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].SetpointAlias = e.Value;
      }
    }

    /// <summary>
    /// Same filter and lookup, assigning IsSetpointAliasEnabled.
    /// </summary>
    private void OnSetpointAliasEnableChangeCallBack(SetpointAliasEnabledEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].IsSetpointAliasEnabled = e.Value;
      }
    }

    /// <summary>
    /// Thermocouple events feed the item's Value, while heater events feed Setpoint.
    /// </summary>
    private void OnThermoCoupleChangeCallBack(ThermoCoupleEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].Value = e.Value;
      }
    }

    /// <summary>
    /// Same filter and lookup, writing to the item's Zero.
    /// </summary>
    private void OnZeroChangeCallBack(ZeroEventArgs e)
    {
      if (_FilterByBoardNumber && _BoardNumber != e.BoardNumber)
      {
        return;
      }
      if (_Dictionary.ContainsKey(e.PropertyName))
      {
        _Dictionary[e.PropertyName].Zero.SetValue(e.Value);
      }
    }


    /// <summary>
    /// Same filter and lookup, writing to the item's DisplayName.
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


    #region Subscriptions

    /// <summary>
    /// Unlike CalibrationItemViewModelBase, the dictionary is filled before any handler attaches,
    /// so no early event is dropped for a missing key.
    /// </summary>
    private void SubscribeToEvents()
    {
      GenerateDictionary();

      EventAggregator?.GetEvent<ThermoCoupleEvent>().Subscribe(OnThermoCoupleChangeCallBack);
      EventAggregator?.GetEvent<HeaterEvent>().Subscribe(OnHeaterChangeCallBack);
      EventAggregator?.GetEvent<GainEvent>().Subscribe(OnGainChangeCallBack);
      EventAggregator?.GetEvent<ZeroEvent>().Subscribe(OnZeroChangeCallBack);
      EventAggregator?.GetEvent<HeaterMaxEvent>().Subscribe(OnHeaterMaxChangeCallBack);
      EventAggregator?.GetEvent<HeaterPowerEvent>().Subscribe(OnHeaterPowerChangeCallBack);
      EventAggregator?.GetEvent<SafetyEvent>().Subscribe(OnSafetyCallBack);
      EventAggregator?.GetEvent<SetpointAliasEvent>().Subscribe(OnSetpointAliasChangeCallBack);
      EventAggregator?.GetEvent<SetpointAliasEnabledEvent>().Subscribe(OnSetpointAliasEnableChangeCallBack);
      EventAggregator?.GetEvent<DisplayNameEvent>().Subscribe(OnDisplayNameChangeCallBack);
    }

    /// <summary>
    /// Clears the items before detaching, so any event delivered while detaching finds no key and
    /// is ignored.
    /// </summary>
    private void UnsubscribeFromEvents()
    {
      _Dictionary.Clear();

      EventAggregator?.GetEvent<ThermoCoupleEvent>().Unsubscribe(OnThermoCoupleChangeCallBack);
      EventAggregator?.GetEvent<HeaterEvent>().Unsubscribe(OnHeaterChangeCallBack);
      EventAggregator?.GetEvent<GainEvent>().Unsubscribe(OnGainChangeCallBack);
      EventAggregator?.GetEvent<ZeroEvent>().Unsubscribe(OnZeroChangeCallBack);
      EventAggregator?.GetEvent<HeaterMaxEvent>().Unsubscribe(OnHeaterMaxChangeCallBack);
      EventAggregator?.GetEvent<HeaterPowerEvent>().Unsubscribe(OnHeaterPowerChangeCallBack);
      EventAggregator?.GetEvent<SafetyEvent>().Unsubscribe(OnSafetyCallBack);
      EventAggregator?.GetEvent<SetpointAliasEvent>().Unsubscribe(OnSetpointAliasChangeCallBack);
      EventAggregator?.GetEvent<SetpointAliasEnabledEvent>().Unsubscribe(OnSetpointAliasEnableChangeCallBack);
      EventAggregator?.GetEvent<DisplayNameEvent>().Unsubscribe(OnDisplayNameChangeCallBack);
    }

    /// <summary>
    /// Passes false, so handlers are never detached from the finalizer; only an explicit Dispose
    /// unsubscribes.
    /// </summary>
    ~TemperatureZoneViewModelBase()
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
    #endregion

  }
}
