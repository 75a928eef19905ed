/*
 * Combines several board controllers behind one controller, so callers ask for a component by name
 * without knowing which board owns it. AddUnicard registers each board, records in a shared master
 * map which board number serves each component name, and merges the board's component lists into
 * flat dictionaries. It then opens the board's port and hands the board to the communication,
 * data-event, comport and safety-trip aggregates. Start runs a 400 ms timer whose callback reads
 * every board and then writes every board. The name-based getters and RefreshComponent route
 * through the master map, the board-wide commands loop over the registered boards, and Dispose
 * releases the boards along with the aggregates.
 */
using Belrador.Common.Communication;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Belrador.SL2.Models;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events.Handlers;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Belrador.SL2.Controllers
{
  /// <summary>
  /// Subclasses build their board controllers and call AddUnicard for each one before calling
  /// Start; calling Start with no boards added starts no timer.
  /// </summary>
  public abstract class MultiUnicardController
    : EventAggregatorBase
    , IDisposable
    , IUnicardController
{
    private AutoResetEvent _AutoEvent;

    private readonly MultiUnicardCommunication _MultiUnicardCommunication;
    private readonly MultiUnicardDataEvents _MultiUnicardDataEvents;
    private Timer _Tmr;
    /// <summary>
    /// Set only inside MainRunTime for the span of one Communicate cycle.
    /// </summary>
    private bool _Working;

    private readonly SafetyTrips _SafetyTrips;

    public MultiUnicardController(IEventAggregator eventAggregator) : base(eventAggregator)
    {
      // Safety trips are named after the runtime subclass type; AddUnicard later adds every
      // board's trips as listeners.
      _SafetyTrips = new SafetyTrips(GetType().Name);

      _MultiUnicardCommunication = new MultiUnicardCommunication(eventAggregator);
      _MultiUnicardDataEvents = new MultiUnicardDataEvents(eventAggregator);
    }

    #region events
    #region INotifyDataProcessed
    /// <summary>
    /// Subscribing through this protected event goes through the explicit interface implementation
    /// below, so handlers end up attached to the data-events aggregate rather than to this object.
    /// </summary>
    protected event DataProcessedEventHandler DataProcessed
    {
      add
      {
        ((INotifyDataProcessed)this).DataProcessed += value;
      }
      remove
      {
        ((INotifyDataProcessed)this).DataProcessed -= value;
      }
    }
    event DataProcessedEventHandler INotifyDataProcessed.DataProcessed
    {
      add
      {
        if (_MultiUnicardDataEvents != null)
        {
          _MultiUnicardDataEvents.DataProcessed += value;
        }
      }
      remove
      {
        if (_MultiUnicardDataEvents != null)
        {
          _MultiUnicardDataEvents.DataProcessed -= value;
        }
      }
    }
    #endregion
    #region INotifyCommunicationChanged
    /// <summary>
    /// Same forwarding as DataProcessed, but to the communication aggregate; handlers receive the
    /// state flag and a timestamp.
    /// </summary>
    protected event Action<bool, DateTimeOffset> CommunicationChanged
    {
      add
      {
        ((INotifyCommunicationChanged)this).CommunicationChanged += value;
      }
      remove
      {
        ((INotifyCommunicationChanged)this).CommunicationChanged -= value;
      }
    }
    event Action<bool, DateTimeOffset> INotifyCommunicationChanged.CommunicationChanged
    {
      add
      {
        if (_MultiUnicardCommunication != null)
        {
          _MultiUnicardCommunication.CommunicationChanged += value;
        }
      }
      remove
      {
        if (_MultiUnicardCommunication != null)
        {
          _MultiUnicardCommunication.CommunicationChanged -= value;
        }
      }
    }
    #endregion
    #region INotifyDataReceived
    /// <summary>
    /// Same forwarding as DataProcessed, to the data-events aggregate.
    /// </summary>
    protected event DataReceivedEventHandler DataReceived
    {
      add
      {
        ((INotifyDataReceived)this).DataReceived += value;
      }
      remove
      {
        ((INotifyDataReceived)this).DataReceived -= value;
      }
    }
    event DataReceivedEventHandler INotifyDataReceived.DataReceived
    {
      add
      {
        if (_MultiUnicardDataEvents != null)
        {
          _MultiUnicardDataEvents.DataReceived += value;
        }
      }
      remove
      {
        if (_MultiUnicardDataEvents != null)
        {
          _MultiUnicardDataEvents.DataReceived -= value;
        }
      }
    }
    #endregion
    #endregion

    #region properties
    /// <summary>
    /// These read straight from the aggregates that AddUnicard feeds with each board.
    /// </summary>
    public bool IsCommunicating => _MultiUnicardCommunication.IsCommunicating;
    public bool IsDataProcessed => _MultiUnicardDataEvents.IsDataProcessed;
    public bool IsDataReceived => _MultiUnicardDataEvents.IsDataReceived;
    #endregion

    /// <summary>
    /// Flat views of every board's components, filled by the Initialize helpers in AddUnicard and
    /// keyed by each item's ToString(); a key repeated on two boards makes Dictionary.Add throw.
    /// </summary>
    private readonly Dictionary<string, ICalibration<double>> _AnalogIns = new Dictionary<string, ICalibration<double>>();
    /// <summary>
    /// Maps a component name to the board number that serves it. Only the first board that lists a
    /// name is recorded, so if board 3 is added before board 1 and both list the same name, lookups
    /// for it go to board 3.
    /// </summary>
    private readonly Dictionary<string, byte> _MasterMap = new Dictionary<string, byte>();
    private readonly Dictionary<string, ICalibration<double>> _PressureSensors = new Dictionary<string, ICalibration<double>>();
    private readonly Dictionary<string, IComponentSetValue<bool>> _Solenoids = new Dictionary<string, IComponentSetValue<bool>>();
    private readonly Dictionary<string, ITemperatureZone<double>> _TemperatureZones = new Dictionary<string, ITemperatureZone<double>>();
    private readonly Dictionary<string, IComponentSetValue<bool>> _TwoPosValves = new Dictionary<string, IComponentSetValue<bool>>();
    /// <summary>
    /// Keyed by BoardNumber; adding a second controller with the same number throws.
    /// </summary>
    private readonly Dictionary<byte, UnicardController> _Unicards = new Dictionary<byte, UnicardController>();

    /// <summary>
    /// Every name-based getter follows this pattern: find the owning board in _MasterMap, then call
    /// that board's getter with the same name; a name that no board listed raises
    /// NotImplementedException. Because of CallerMemberName, a property that calls GetAnalogIn()
    /// with no argument looks itself up by its own property name.
    /// </summary>
    public ICalibration<double> GetAnalogIn([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetAnalogIn(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    /// <summary>
    /// ValueCollection is a live view of the merged dictionary, so boards added later appear in it.
    /// </summary>
    public Dictionary<string, ICalibration<double>>.ValueCollection GetAnalogIns() { return _AnalogIns.Values; }

    public IComponentSetValue<bool> GetAnalogOut(bool isValve, [CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetAnalogOut(isValve, name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    public IComponentSetValue<byte> GetAnalogOut([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetAnalogOut(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }

    public IComponentValue<bool> GetGCIn([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetGCIn(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    public IComponentSetValue<bool> GetGCOut([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetGCOut(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }

    public IComponentSetValue<bool> GetMPOSBit([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetMPOSBit(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }

    public IComponentSetValue<bool> GetLED([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetLED(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }

    /// <summary>
    /// Unlike the other getters this has no CallerMemberName, so the caller must pass the name; a
    /// null name makes ContainsKey throw ArgumentNullException.
    /// </summary>
    public IComponentSetValue<int> GetMultiPositionValve(string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetMultiPositionValve(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }

    public ICalibration<double> GetPressureSensor([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetPressureSensor(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    public Dictionary<string, ICalibration<double>>.ValueCollection GetPressureSensors() { return _PressureSensors.Values; }

    public IComponentSetValue<bool> GetSolenoid([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetSolenoid(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    public Dictionary<string, IComponentSetValue<bool>>.ValueCollection GetSolenoids() { return _Solenoids.Values; }

    public ITemperatureZone<bool> GetTemperatureZone(bool isValve, [CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetTemperatureZone(isValve, name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    public ITemperatureZone<double> GetTemperatureZone([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetTemperatureZone(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    public Dictionary<string, ITemperatureZone<double>>.ValueCollection GetTemperatureZones() { return _TemperatureZones.Values; }

    public IComponentSetValue<bool> GetTwoPosValve([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetTwoPosValve(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    public Dictionary<string, IComponentSetValue<bool>>.ValueCollection GetTwoPosValves() { return _TwoPosValves.Values; }

    public ICalibration<double> GetVoltageSensor([CallerMemberName] string name = null)
    {
      if (_MasterMap.ContainsKey(name))
      {
        return _Unicards[_MasterMap[name]].GetVoltageSensor(name);
      }
      throw new NotImplementedException($"Component {name} Not Found.");
    }
    
    /// <summary>
    /// Virtual so subclasses can add their own refresh work; boards are refreshed before the
    /// communication and data aggregates.
    /// </summary>
    public virtual void Refresh()
    {
      foreach (var unicard in _Unicards.Values)
      {
        unicard.Refresh();
      }
      _MultiUnicardCommunication.Refresh();
      _MultiUnicardDataEvents.Refresh();
    }
    /// <summary>
    /// Takes no CallerMemberName, so the name must be given; unknown names throw the same
    /// NotImplementedException as the getters.
    /// </summary>
    public void RefreshComponent(string name)
    {
      if (_MasterMap.ContainsKey(name))
      {
        _Unicards[_MasterMap[name]].RefreshComponent(name);
      }
      else
      {
        throw new NotImplementedException($"Component {name} Not Found.");
      }
    }
    /// <summary>
    /// Saving, link-active signalling and shutdown are fanned out to each board in the dictionary's
    /// enumeration order; an exception from one board ends the loop before the remaining boards.
    /// </summary>
    public void SaveCalibrationData()
    {
      foreach (var unicard in _Unicards)
      {
        unicard.Value.SaveCalibrationData();
      }
    }
    public void SendLinkActive()
    {
      foreach (var unicard in _Unicards)
      {
        unicard.Value.SendLinkActive();
      }
    }
    public void ShutDown()
    {
      foreach (var unicard in _Unicards)
      {
        unicard.Value.ShutDown();
      }
    }

    #region private fields
    /// <summary>
    /// Holds one entry per board, added near the end of AddUnicard with a label built from the
    /// board number.
    /// </summary>
    private readonly Comports _Comports = new Comports();
    #endregion

    #region properties
    public IComports Comports => _Comports;
    public ISafetyTrips SafetyTrips => _SafetyTrips;
    #endregion

    /// <summary>
    /// Call once per board before Start. In order, it registers the board, claims its unclaimed
    /// component names, merges its component lists, opens its serial port and switches off the
    /// board's own data event publishing. It then runs one initial processing pass, hands the board
    /// to the communication and data aggregates, records its comport and listens to its safety
    /// trips. A duplicate board number throws at the first step, before any other state is touched.
    /// </summary>
    protected void AddUnicard(UnicardController unicardController)
    {
      _Unicards.Add(unicardController.BoardNumber, unicardController);
      foreach(var name in unicardController.MapBase.GetMapItemValues())
      {
        if(!_MasterMap.ContainsKey(name))
        {
          _MasterMap.Add(name, unicardController.BoardNumber);
        }
      }

      InitializeSolenoids(unicardController);
      InitializeTwoPosValves(unicardController);
      InitializeTemperatureZones(unicardController);
      InitializePressureSensors(unicardController);
      InitializeAnalogIns(unicardController);

      unicardController.OpenRS232Comport();
      unicardController.DisableDataEventBroadcasts();
      unicardController.InitialProcess();

      _MultiUnicardCommunication.Add(unicardController);
      _MultiUnicardDataEvents.Add(unicardController);

      _Comports.AddComportItem(new ComportItem($"Unicard{unicardController.BoardNumber}", unicardController.BoardNumber, unicardController.Comport));

      _SafetyTrips.AddListeners(unicardController.SafetyTrips);
    }
    /// <summary>
    /// Reads run for all boards before any write, so each board's input for the cycle is processed
    /// before any output goes out; virtual so subclasses can wrap the cycle.
    /// </summary>
    protected virtual void Communicate()
    {
      foreach (var unicard in _Unicards.Values)
      {
        unicard.Read();
      }

      foreach (var unicard in _Unicards.Values)
      {
        unicard.Write();
      }
    }

    /// <summary>
    /// These switch the aggregate's publishing, not the boards'; each board's own data publishing
    /// was already turned off in AddUnicard.
    /// </summary>
    protected void DisableDataEventBroadcasts()
    {
      if (_MultiUnicardDataEvents != null)
      {
        _MultiUnicardDataEvents.DisableDataEventBroadcasts();
      }
    }
    protected void EnableDataEventBroadcasts()
    {
      if (_MultiUnicardDataEvents != null)
      {
        _MultiUnicardDataEvents.EnableDataEventBroadcasts();
      }
    }

    protected virtual void Start()
    {
      // Returns without a timer when every registered board has comport 0, which includes the case
      // of no boards at all, since All is true on an empty set. For example, boards on ports 0 and
      // 3 start the timer, while boards on ports 0 and 0 do not.
      if (_Unicards.All(q => q.Value != null && q.Value.Comport == 0)) { return; }

      _AutoEvent = new AutoResetEvent(false);
      // A due time of 0 runs the first cycle at once; after that a cycle is attempted every 400 ms
      // on a thread-pool thread.
      _Tmr = new Timer(MainRunTime, _AutoEvent, 0, 400);
    }

    /// <summary>
    /// These helpers copy one board's components into the merged dictionaries, keyed by each item's
    /// ToString().
    /// </summary>
    private void InitializeAnalogIns(UnicardController unicardController)
    {
      foreach (var item in unicardController.GetAnalogIns())
      {
        _AnalogIns.Add(item.ToString(), item);
      }
    }
    private void InitializePressureSensors(UnicardController unicardController)
    {
      foreach (var item in unicardController.GetPressureSensors())
      {
        _PressureSensors.Add(item.ToString(), item);
      }
    }
    private void InitializeSolenoids(UnicardController unicardController)
    {
      foreach(var item in unicardController.GetSolenoids())
      {
        _Solenoids.Add(item.ToString(), item);
      }
    }
    private void InitializeTemperatureZones(UnicardController unicardController)
    {
      foreach (var item in unicardController.GetTemperatureZones())
      {
        _TemperatureZones.Add(item.ToString(), item);
      }
    }
    private void InitializeTwoPosValves(UnicardController unicardController)
    {
      foreach (var item in unicardController.GetTwoPosValves())
      {
        _TwoPosValves.Add(item.ToString(), item);
      }
    }
    /// <summary>
    /// Timer callbacks run on thread pool threads; a tick that arrives while the last Communicate
    /// is still running is skipped rather than queued. The flag is an unlocked bool, so two ticks
    /// that start together can still both pass the check. If Communicate throws, the exception is
    /// dropped, the flag is cleared and the next tick runs again.
    /// </summary>
    private void MainRunTime(object state)
    {
      var autoEvent = (AutoResetEvent)state;
      if (_Working) { return; }

      _Working = true;
      try
      {
        Communicate();
      }
      catch (Exception)
      {
      }
      finally
      {
        _Working = false;
      }
    }

    #region idisposable

    /// <summary>
    /// The finalizer path passes false, so no managed member is touched; it only marks the object
    /// disposed.
    /// </summary>
    ~MultiUnicardController() { Dispose(false); }

    #region wiki
    // Wikipedia (confirmed at https://msdn.microsoft.com/en-us/library/b1yfkh5e%28v=vs.110%29.aspx?f=255&MSPPError=-2147217396 )
    // says that the GC will call the finalizer of a class, even if Dispose() was called (FF-004). Consequently, we
    // must use the Dispose() pattern to prevent Dispose from being called twice (which triggers an exception) (FF-005)
    // Wikipedia starkly warns that when using the pattern, Dispose(false) should ONLY release unmanaged resources
    // because the managed resources are out of scope (and do NOT remind us about the GC also calling the finalizer -
    // confirmed above).
    #endregion wiki

    #region private fields
    private bool _Disposed;
    #endregion

    #region protected methods
    /// <summary>
    /// Managed members are released only when disposing is true; the flag makes repeated calls do
    /// nothing. The timer is disposed first, so no new ticks start after disposal.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (_Disposed)
      {
        return;
      }

      if (disposing)
      {
        _Tmr?.Dispose();
        _AutoEvent?.Dispose();
        _MultiUnicardCommunication?.Dispose();
        _MultiUnicardDataEvents?.Dispose();
        _SafetyTrips?.Dispose();

        // Board controllers are owned here: each is disposed along with the aggregates, so none
        // should be used after this controller is disposed.
        foreach (var unicardController in _Unicards)
        {
          unicardController.Value.Dispose();
        }
      }

      _Disposed = true;
    }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// SuppressFinalize after Dispose(true) keeps the finalizer from running later.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
    #endregion
  }
}
