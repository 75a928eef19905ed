/*
 * Drives one board over a serial port: each cycle reads the port, passes the input through a
 * processing object that updates the board model, then writes the processed output back. The
 * constructors build the board model, the processor and the port, copy the board's components into
 * name-keyed dictionaries and create the communication, data-received and data-processed state
 * objects. Read tracks consecutive failed reads and derives from them the communicating flag,
 * throttled failure logging and, after the link has been down long enough, a port retry at most
 * every few seconds. Start runs this cycle on its own 400 ms timer, but a multi-board controller
 * can instead call OpenRS232Comport, InitialProcess, Read and Write itself. Getters, configuration
 * setters and ShutDown mostly pass straight through to the board model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

using Prism.Events;

using Belrador.Common.Communication;
using Belrador.Common.Enums;
using Belrador.Common.Extensions;
using Belrador.Common.Utils;

using Belrador.Logging;

using Belrador.SL2.Interfaces;
using Belrador.SL2.Lib;
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;
using Belrador.SL2.Protocols;

using Belrador.SLX;
using Belrador.SLX.Events.Handlers;

namespace Belrador.SL2.Controllers
{
    /// <summary>
    /// Base Class for all Unicard Controllers
    /// </summary>
    public abstract class UnicardController : IUnicardController, IUnicardCommunicationEvents, IUnicardDataEvents
    {
        /// <summary>
        /// Name-keyed copies of the board's component lists, built once in Initialize; the
        /// collection getters return live views of their values.
        /// </summary>
        private Dictionary<string, ICalibration<double>> _AnalogIns;
        private Dictionary<string, IComponentSetValue<byte>> _AnalogOuts;
        private AutoResetEvent _AutoEvent;
        private UnicardCommunication _Communication;
        private DataProcessed _DataProcessed;
        private DataReceived _DataReceived;
        private readonly Comports _Comports = new Comports();
        private Dictionary<string, ICalibration<double>> _PressureSensors;
        /// <summary>
        /// _ProcessUnicard turns port input into board state and board state into output bytes;
        /// _RS232 owns the serial link.
        /// </summary>
        private readonly ProcessUnicard _ProcessUnicard;
        private readonly RS232 _RS232;
        private Dictionary<string, IComponentSetValue<bool>> _Solenoids;
        private Dictionary<string, ITemperatureZone<double>> _TemperatureZones;
        private Dictionary<string, IComponentSetValue<bool>> _TwoPosValves;
        private Timer _Tmr;
        private readonly Unicard _Unicard;
        private bool _Working;
        private readonly SafetyTrips _SafetyTrips;
        /// <summary>
        /// In test mode, IsCommunicating reads as true and stores only true.
        /// </summary>
        private readonly bool _IsTestMode;
        /// <summary>
        /// Kept so SetGCConfiguration can unsubscribe from the previous configuration's
        /// PropertyChanged.
        /// </summary>
        private IGCConfiguration _GCConfiguration;

        #region Properties
        /// <summary>
        /// Destination for DebugLog entries; it comes from the parameters or, in the map
        /// constructor, from the map's calibration path.
        /// </summary>
        protected string LogDirectory { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public UnicardController(IUnicardControllerParameters parameters)
        {
            // LogDirectory and test mode are set before the try, so the catch below can log even
            // when building the board fails.
            LogDirectory = parameters.LogDirectory;
            _IsTestMode = parameters.IsTestMode;
            try
            {
                _Unicard = new Unicard(parameters);
                _ProcessUnicard = new ProcessUnicard(_Unicard);
                _RS232 = new RS232(parameters.BoardNumber, parameters.Comport, "C:\\SmartLabs\\Data\\ErrorLogs\\");

                // Initialize needs _Unicard to exist first, because the communication and data
                // components take BoardNumber from it.
                Initialize(parameters.EventAggregator);

                _Comports.AddComportItem(new ComportItem($"Unicard{BoardNumber}", BoardNumber, Comport));

                // Safety trips are named after the runtime subclass and listen to the board's
                // temperature zones.
                _SafetyTrips = new SafetyTrips(GetType().Name);
                _SafetyTrips.AddListeners(_Unicard.GetTemperatureZones());

                // The GC configuration is optional; without it the GC ready contact type stays as
                // the board model has it until a setter changes it.
                if(parameters.GCConfiguration != null)
                {
                    SetGCConfiguration(parameters.GCConfiguration);
                }
            }
            catch (Exception e)
            {
                // Any failure during setup is logged under the board tag instead of being thrown,
                // so the constructor returns with whatever fields were assigned before the
                // failure.
                DebugLog.WriteToLog(LogDirectory, e, $"Unicard{parameters.BoardNumber}");
            }
        }

        /// <summary>
        /// The port is opened separately from construction; the multi-board controller calls this
        /// from AddUnicard, and Start calls it for a single board.
        /// </summary>
        internal void OpenRS232Comport()
        {
            _RS232.Open();
        }

        /// <summary>
        /// Builds the board from an explicit map, board number and port; test mode is off and no GC
        /// configuration is applied.
        /// </summary>
        public UnicardController(IEventAggregator eventAggregator, MapBase map, byte boardNumber, byte comport)
        {
            LogDirectory = map.CalibrationPath;
            _IsTestMode = false;
            try
            {
                _Unicard = new Unicard(eventAggregator, map, boardNumber);
                _ProcessUnicard = new ProcessUnicard(_Unicard);
                _RS232 = new RS232(boardNumber, comport, "C:\\SmartLabs\\Data\\ErrorLogs\\");

                Initialize(eventAggregator);

                _Comports.AddComportItem(new ComportItem($"Unicard{BoardNumber}", BoardNumber, Comport));

                _SafetyTrips = new SafetyTrips(GetType().Name);
                _SafetyTrips.AddListeners(_Unicard.GetTemperatureZones());
            }
            catch (Exception e)
            {
                DebugLog.WriteToLog(LogDirectory, e, $"Unicard{boardNumber}");
            }
        }

        /// <summary>
        /// Order: the component dictionaries come first, then the communication state with
        /// broadcasts on, then the data state objects with broadcasts on.
        /// </summary>
        private void Initialize(IEventAggregator eventAggregator)
        {
            InitializeTemperatureZones();
            InitializeSolenoids();
            InitializeTwoPosValves();
            InitializeAnalogIns();
            InitializeAnalogOuts();
            InitializePressureSensors();

            InitializeCommunicationComponent(eventAggregator);
            EnableCommunicationEventBroadcasts();

            InitializeDataComponents(eventAggregator);
            EnableDataEventBroadcasts();
        }
        #endregion

        protected void SetIsVitualComponentsEnabled(bool value)
        {
            _Unicard.SetIsVitualComponentsEnabled(value);
        }

        protected void SetIsMPOSBitsEnabled(bool value)
        {
            _Unicard.SetIsMPOSBitsEnabled(value);
        }

        protected void AddLinkComponent(string componentName, string virtualComponentName)
        {
            _Unicard.AddLinkComponent(componentName, virtualComponentName);
        }

        /// <summary>
        /// Refreshes the three state objects without touching the port.
        /// </summary>
        public virtual void Refresh()
        {
            RefreshIsCommunicating();
            RefreshIsDataReceived();
            RefreshIsDataProcessed();
        }

        #region Public Properties
        public byte BoardNumber => _Unicard.BoardNumber;
        public byte Comport => _RS232.Comport;
        public bool IsCommunicating
        {
            get
            {
                if(_IsTestMode)
                {
                    return true;
                }
                return _Communication.Value;
            }
            private set
            {
                // The setter also forces true in test mode, and raises CommunicationChanged only
                // when SetValue returns true.
                var newValue = value;
                if(_IsTestMode)
                {
                    newValue = true;
                }

                if(_Communication.SetValue(newValue))
                {
                    RaiseCommunicationChanged();
                }
            }
        }
        public bool IsDataProcessed
        {
            get => _DataProcessed.Value;
            // Raises DataProcessed on every store, true or false, before the value is stored; when
            // SetValue returns false, Refresh is called on the state object instead.
            private set
            {
                RaiseDataProcessed();
                if (!_DataProcessed.SetValue(value))
                {
                    _DataProcessed.Refresh();
                }
            }
        }
        public bool IsDataReceived
        {
            get => _DataReceived.Value;
            // Unlike IsDataProcessed, DataReceived is raised only for true, so a cycle with no
            // data raises no DataReceived event; the SetValue and Refresh handling is the same.
            private set
            {
                if (value)
                {
                    RaiseDataReceived();
                }
                if (!_DataReceived.SetValue(value))
                {
                    _DataReceived.Refresh();
                }
            }
        }
        /// <summary>
        /// Exposed internally so the multi-board controller can read the board's component names
        /// and the generic subclass can cast it to its map type.
        /// </summary>
        internal MapBase MapBase => _Unicard.MapBase;

        /// <summary>
        /// Set this to make invert the GC state. When the unicard CAN_ECHO_GC_STATUS is echoing GC state,
        /// if the controller expects the state of the GC display to be the inverse, set this property to true
        /// </summary>
        /// <param name="value">Invert</param>
        protected void SetInverseGCReady(bool value)
        {
            _Unicard.InverseGCReady = value;
        }

        protected void SetIsSolenoidsInversed(bool value)
        {
            _Unicard.IsSolenoidsInversed = value;
        }

        protected void SetIsTwoPosValvesInversed(bool value)
        {
            _Unicard.IsTwoPosValvesInversed = value;
        }

        public IComports Comports => _Comports;

        public ISafetyTrips SafetyTrips => _SafetyTrips;
        #endregion

        /// <summary>
        /// Single-component getters ask the board model directly by name, with CallerMemberName
        /// supplying the calling property's name.
        /// </summary>
        public ICalibration<double> GetAnalogIn([CallerMemberName] string name = null)
        {
            return _Unicard.GetAnalogIn(name);
        }

        /// <summary>
        /// The collection getters return live views of the dictionaries built in Initialize.
        /// </summary>
        public Dictionary<string, ICalibration<double>>.ValueCollection GetAnalogIns()
        {
            return _AnalogIns.Values;
        }

        public IComponentSetValue<byte> GetAnalogOut([CallerMemberName] string name = null)
        {
            return _Unicard.GetAnalogOut(name);
        }

        public IComponentSetValue<bool> GetAnalogOut(bool isValve, [CallerMemberName] string name = null)
        {
            return _Unicard.GetAnalogOut(name);
        }

        public Dictionary<string, IComponentSetValue<byte>>.ValueCollection GetAnalogOuts()
        {
            return _AnalogOuts.Values;
        }

        public IComponentValue<bool> GetGCIn([CallerMemberName] string name = null)
        {
            return _Unicard.GetGCIn(name);
        }

        public IComponentSetValue<bool> GetGCOut([CallerMemberName] string name = null)
        {
            return _Unicard.GetGCOut(name);
        }

        public IComponentSetValue<bool> GetMPOSBit([CallerMemberName] string name = null)
        {
            return _Unicard.GetMPOSBit(name);
        }

        public IComponentSetValue<bool> GetLED([CallerMemberName] string name = null)
        {
            return _Unicard.GetLED(name);
        }

        public IComponentSetValue<int> GetMultiPositionValve([CallerMemberName] string name = null)
        {
            return _Unicard.GetMultiPositionValve(name);
        }

        public ICalibration<double> GetPressureSensor([CallerMemberName] string name = null)
        {
            return _Unicard.GetPressureSensor(name);
        }

        public Dictionary<string, ICalibration<double>>.ValueCollection GetPressureSensors()
        {
            return _PressureSensors.Values;
        }

        public IComponentSetValue<bool> GetSolenoid([CallerMemberName] string name = null)
        {
            return _Unicard.GetSolenoid(name);
        }

        public Dictionary<string, IComponentSetValue<bool>>.ValueCollection GetSolenoids()
        {
            return _Solenoids.Values;
        }

        public ITemperatureZone<double> GetTemperatureZone([CallerMemberName] string name = null)
        {
            return _Unicard.GetTemperatureZone(name);
        }

        public ITemperatureZone<bool> GetTemperatureZone(bool isValve, [CallerMemberName] string name = null)
        {
            return _Unicard.GetTemperatureZone(name);
        }

        public Dictionary<string, ITemperatureZone<double>>.ValueCollection GetTemperatureZones()
        {
            return _TemperatureZones.Values;
        }

        public IComponentSetValue<bool> GetTwoPosValve([CallerMemberName] string name = null)
        {
            return _Unicard.GetTwoPosValve(name);
        }

        public Dictionary<string, IComponentSetValue<bool>>.ValueCollection GetTwoPosValves()
        {
            return _TwoPosValves.Values;
        }

        public ICalibration<double> GetVoltageSensor([CallerMemberName] string name = null)
        {
            return _Unicard.GetVoltageSensor(name);
        }

        public void RefreshComponent(string name)
        {
            _Unicard.RefreshComponent(name);
        }

        public void RefreshIsCommunicating()
        {
            _Communication.Refresh();
        }

        public void RefreshIsDataProcessed()
        {
            _DataProcessed.Refresh();
        }

        public void RefreshIsDataReceived()
        {
            _DataReceived.Refresh();
        }

        public void SaveCalibrationData()
        {
            _Unicard.SaveCalibrationData();
        }

        public void SendLinkActive()
        {
            _Unicard.LinkActive = true;
        }

        [Obsolete("Deprecated - Use SetGCReadyContactType instead")]
        protected void SetIsGC6890or7890(bool value)
        {
            // Maps true to NormallyOpen and false to NormallyClosed.
            if (value)
            {
                SetGCReadyContactType(ContactType.NormallyOpen);
            }
            else
            {
                SetGCReadyContactType(ContactType.NormallyClosed);
            }
        }

        protected void SetGCReadyContactType(ContactType value)
        {
            _Unicard.GCReadyContactType = value;
        }

        protected void SetGCConfiguration(IGCConfiguration gcConfiguration)
        {
            // Unsubscribing from the old configuration first means only the current one can change
            // the contact type; the new one's contact type is applied at once. Passing null
            // detaches and leaves the last contact type in place.
            if(_GCConfiguration != null)
            {
                _GCConfiguration.PropertyChanged -= _GCConfiguration_PropertyChanged;
            }

            _GCConfiguration = gcConfiguration;
            if(_GCConfiguration != null)
            {
                _GCConfiguration.PropertyChanged += _GCConfiguration_PropertyChanged;
                SetGCReadyContactType(_GCConfiguration.GCType.GetContactType());
            }
        }

        private void _GCConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(_GCConfiguration == null)
            {
                return;
            }

            // Only a GCType change reapplies the contact type; other property changes are ignored.
            if (e.PropertyName == nameof(_GCConfiguration.GCType))
            {
                SetGCReadyContactType(_GCConfiguration.GCType.GetContactType());
            }
        }

        protected void SetCommFailCountThreshold(int value)
        {
            // Clamps the value to the range 2 to 100: for example, 0 becomes 2, 250 becomes 100
            // and 10 is kept.
            var commFailCountThreshold = value;

            if(commFailCountThreshold < COMS_FAILED_THRESHOLD)
            {
                commFailCountThreshold = COMS_FAILED_THRESHOLD;
            }

            if(commFailCountThreshold > 100)
            {
                commFailCountThreshold = 100;
            }

            _Unicard.CommFailCountThreshold = commFailCountThreshold;
        }

        protected void SetIgnoreGCOut1Shutdown(bool value)
        {
            _Unicard.IgnoreGCOut1Shutdown = value;
        }

        protected void SetIgnoreGCOut2Shutdown(bool value)
        {
            _Unicard.IgnoreGCOut2Shutdown = value;
        }

        public void ShutDown()
        {
            // Sets outputs to their off state on the board model: solenoids off, temperature zones
            // to heater max 0 and setpoint 0, analog outs 0, and both LEDs and both two-position
            // bits false.
            TurnOffSolenoids();
            TurnOffTemperatureZones();
            TurnOffAnalogOuts();

            _Unicard.LED1 = false;
            _Unicard.LED2 = false;
            _Unicard.TwoPosA = false;
            _Unicard.TwoPosB = false;
            // Each GC output is left unchanged when its matching ignore flag is set.
            if(!_Unicard.IgnoreGCOut1Shutdown)
            {
                _Unicard.GCOut1 = false;
            }
            if(!_Unicard.IgnoreGCOut2Shutdown)
            {
                _Unicard.GCOut2 = false;
            }
        }

        internal void TurnOffAnalogOuts()
        {
            foreach (var analogOut in GetAnalogOuts())
            {
                analogOut.SetValue(0);
            }
        }

        internal void TurnOffSolenoids()
        {
            foreach (var newvar in GetSolenoids())
            {
                newvar.SetValue(false);
            }
        }

        internal void TurnOffTemperatureZones()
        {
            foreach (var newvar in GetTemperatureZones())
            {
                newvar.Controller.SetHeaterMax(0);
                newvar.Controller.SetSetpoint(0);
            }
        }

        #region Overridden Methods
        /// <summary>
        /// Formatted Output of the  Communication status of all objects of the controller
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _Unicard.ToString();
        }
        #endregion

        #region Internal Methods
        internal void InitialProcess()
        {
            // Processes whatever input the port holds with the received flag false, so the
            // processor has run once before the first Write.
            _ProcessUnicard.Process(_RS232.GetInput(), false);
        }

        private bool _CommsDropped
        {
            get
            {
                // True after more than 10 consecutive failed reads (threshold 2 times 5), that is
                // from the 11th onward, about 4.4 s of 400 ms ticks with no data.
                return _ComsFailedCount > COMS_FAILED_THRESHOLD * 5; 
            }
        }

        internal void Read()
        {
            // One receive step. The failure count is updated before GetIsCommunicating reads it,
            // so the communicating flag reflects this read; processing runs even when nothing
            // arrived, and the flag tells the processor so.
            var dataReceived = _RS232.Read();
            IsDataReceived = dataReceived;

            _ProcessUnicard.Process(_RS232.GetInput(), dataReceived);
            IsDataProcessed = dataReceived;

            UpdateComsFailedCount(dataReceived);

            IsCommunicating = GetIsCommunicating();

            // The && short-circuits, so the retry stopwatch only starts once the link counts as
            // dropped.
            if (_CommsDropped && CanRetryConnection() )
            {
                _RS232.RetryConnection();
            }
        }

        private readonly BelradorStopwatch _RetryDelayTimer = new BelradorStopwatch();

        private bool CanRetryConnection()
        {
            // The first call starts the stopwatch and returns false, and calls keep returning
            // false until more than 5 s have passed; then the stopwatch stops and true is
            // returned, so the next call starts a new wait. With 400 ms ticks, a dropped link is
            // retried about once every 14 ticks, or 5.6 s.
            if(! _RetryDelayTimer.IsRunning)
            {
                _RetryDelayTimer.Restart();
            }

            if( _RetryDelayTimer.Elapsed.TotalSeconds > 5)
            {
                _RetryDelayTimer.Stop();
                return true;
            }
            return false;
        }

        internal void Write()
        {
            // Sends the output the processor builds from the current board state.
            _RS232.Write(_ProcessUnicard.GetOutput());
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Start Here
        /// </summary>
		protected virtual void Communicate()
        {
            // Read comes before Write, so each write carries state updated from this cycle's
            // input; subclasses can override to add work around the cycle.
            Read();
            Write();
        }

        protected IAnalogInConfig ConfigureAnalogIn([CallerMemberName]string name = null)
        {
            // The Configure methods return the same board objects as the getters, typed as their
            // configuration interfaces.
            return _Unicard.GetAnalogIn(name);
        }

        protected IPressureSensorConfig ConfigurePressureSensor([CallerMemberName]string name = null)
        {
            return _Unicard.GetPressureSensor(name);
        }

        protected ITemperatureZoneConfig ConfigureTemperatureZone([CallerMemberName]string name = null)
        {
            return _Unicard.GetTemperatureZone(name);
        }

        protected IVoltageSensorConfig ConfigureVoltageSensor([CallerMemberName]string name = null)
        {
            return _Unicard.GetVoltageSensor(name);
        }

        protected void Start()
        {
            // Comport 0 means no port: nothing is opened and no timer starts, so this controller
            // never polls the board.
            if (_RS232.Comport == 0)
            {
                return;
            }

            OpenRS232Comport();

            // One processing pass and one write happen before the timer starts; its due time of 0
            // then runs the first full cycle at once and repeats it every 400 ms.
            InitialProcess();
            Write();

            _AutoEvent = new AutoResetEvent(false);

            _Tmr = new Timer(MainRunTime, _AutoEvent, 0, 400);
        }

        protected void Stop()
        {
            // Stops further ticks but keeps the timer; a cycle already running finishes. Before
            // Start the timer is null and this does nothing.
            _Tmr?.Change(Timeout.Infinite, Timeout.Infinite);
        }
        #endregion

        #region Private Methods

        private void InitializeAnalogIns()
        {
            // Keyed by component Name; two components with the same name make Add throw during
            // construction, which the constructor's catch then logs.
            _AnalogIns = new Dictionary<string, ICalibration<double>>();
            foreach (var analogIn in _Unicard.GetAnalogIns())
            {
                _AnalogIns.Add(analogIn.Name, analogIn);
            }
        }

        private void InitializeAnalogOuts()
        {
            _AnalogOuts = new Dictionary<string, IComponentSetValue<byte>>();
            foreach (var analogOut in _Unicard.GetAnalogOuts())
            {
                _AnalogOuts.Add(analogOut.Name, analogOut);
            }
        }

        private void InitializeCommunicationComponent(IEventAggregator eventAggregator)
        {
            // The communication state object is tagged with the board number and named after the
            // IsCommunicating property.
            _Communication = new UnicardCommunication(eventAggregator, BoardNumber, nameof(UnicardCommunication.IsCommunicating), nameof(UnicardCommunication.IsCommunicating));
        }

        private void InitializeDataComponents(IEventAggregator eventAggregator)
        {
            _DataProcessed = new DataProcessed(eventAggregator, BoardNumber, "DataProcessed", "DataProcessed");
            _DataReceived = new DataReceived(eventAggregator, BoardNumber, "DataReceived", "DataReceived");
        }

        private void InitializePressureSensors()
        {
            _PressureSensors = new Dictionary<string, ICalibration<double>>();
            foreach (var pressureSensor in _Unicard.GetPressureSensors())
            {
                _PressureSensors.Add(pressureSensor.Name, pressureSensor);
            }
        }

        private void InitializeSolenoids()
        {
            _Solenoids = new Dictionary<string, IComponentSetValue<bool>>();
            foreach (var solenoid in _Unicard.GetSolenoids())
            {
                _Solenoids.Add(solenoid.Name, solenoid);
            }
        }

        private void InitializeTemperatureZones()
        {
            _TemperatureZones = new Dictionary<string, ITemperatureZone<double>>();
            foreach (var temperatureZone in _Unicard.GetTemperatureZones())
            {
                _TemperatureZones.Add(temperatureZone.Name, temperatureZone);
            }
        }

        private void InitializeTwoPosValves()
        {
            _TwoPosValves = new Dictionary<string, IComponentSetValue<bool>>();
            foreach (var twoPosValve in _Unicard.GetTwoPosValves())
            {
                _TwoPosValves.Add(twoPosValve.Name, twoPosValve);
            }
        }

        /// <summary>
        /// _Working skips a tick while the previous cycle is still running, so slow serial I/O does
        /// not stack up overlapping Read and Write calls. If Communicate throws, the exception is
        /// dropped, the flag is cleared and the next tick runs again.
        /// </summary>
        private void MainRunTime(object state)
        {
            var stateinfo = (AutoResetEvent)state;
            if (_Working)
            {
                return;
            }
            else
            {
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
        }

        private bool GetIsCommunicating()
        {
            // Stays true while consecutive failures are at or below the board model's threshold.
            // With a threshold of 3, failures 0 to 3 return true and the fourth in a row returns
            // false. Each false result also increments the total counter up to Int32.MaxValue, so
            // the total counts failing polls rather than separate outages.
            if(_ComsFailedCount <= _Unicard.CommFailCountThreshold)
            {
                return true;
            }
            if(_TotalComsFailCnt < Int32.MaxValue)
            {
                _TotalComsFailCnt++;
            }
            // Boards on comport 0 still report not communicating but write no log.
            if (Comport != 0)
            {
                LogCommFailure();
            }
            return false;
        }

        private void LogCommFailure()
        {
            // Throttles logging: the first failing poll writes a line and starts the stopwatch.
            // Later polls stay silent until one finds more than 30 s elapsed and stops the
            // stopwatch, so the poll after that logs again.
            if(!_LogDelayTimer.IsRunning)
            {
                DebugLog.WriteToLog(LogDirectory, $"Not communicating, no data received. Total Communication Failures[{_TotalComsFailCnt}] Consecutive Failures[{_ComsFailedCount}]", $"Unicard{BoardNumber}", false);
                _LogDelayTimer.Restart();
            }

            if( _LogDelayTimer.Elapsed.TotalSeconds > 30)
            {
                _LogDelayTimer.Stop();
            }
        }

        /// <summary>
        /// This is the lower clamp for SetCommFailCountThreshold and the base of the dropped-link
        /// limit (2 times 5).
        /// </summary>
        private const int COMS_FAILED_THRESHOLD = 2;
        private readonly BelradorStopwatch _LogDelayTimer = new BelradorStopwatch();
        private int _ComsFailedCount = 0;
        private int _TotalComsFailCnt;

        private void UpdateComsFailedCount(bool dataReceived)
        {
            // A successful read resets the count to 0; each failed read adds one, stopping at
            // Int32.MaxValue so the count cannot wrap negative.
            if (dataReceived)
            {
                _ComsFailedCount = 0;
            }
            else
            {
                if(_ComsFailedCount < Int32.MaxValue)
                {
                    _ComsFailedCount++;
                }
            }
        }
        #endregion

        #region INotifyCommunicationChanged Region
        /// <summary>
        /// Subscribe to receive CommunicationChanged events.
        /// </summary>
        protected event Action<bool, DateTimeOffset> CommunicationChanged;
        /// <summary>
        /// Explicit interface forwarding, so outside subscribers attach to the protected event.
        /// </summary>
        event Action<bool, DateTimeOffset> INotifyCommunicationChanged.CommunicationChanged
        {
            add { CommunicationChanged += value; }
            remove { CommunicationChanged -= value; }
        }

        /// <summary>
        /// Communicates to subscribers that the Communication state changed.
        /// </summary>
        private void RaiseCommunicationChanged()
        {
            // Passes the current IsCommunicating, which is true in test mode, with a UTC
            // timestamp.
            CommunicationChanged?.Invoke(IsCommunicating, DateTimeOffset.UtcNow);
        }

        /// <summary>
        /// Disables broadcasting of communication events.
        /// </summary>
        protected internal void DisableCommunicationEventBroadcasts()
        {
            _Communication.SetCanPublishEvents(false);
        }

        /// <summary>
        /// Enables broadcasting of communication events.
        /// </summary>
        protected internal void EnableCommunicationEventBroadcasts()
        {
            _Communication.SetCanPublishEvents(true);
        }
        #endregion

        #region INotifyDataProcessed Region
        /// <summary>
        /// Subscribe to receive DataProcessed events.
        /// </summary>
        protected event DataProcessedEventHandler DataProcessed;
        event DataProcessedEventHandler INotifyDataProcessed.DataProcessed
        {
            add { DataProcessed += value; }
            remove { DataProcessed -= value; }
        }

        /// <summary>
        /// Subscribe to receive DataReceived events.
        /// </summary>
        protected event DataReceivedEventHandler DataReceived;
        event DataReceivedEventHandler INotifyDataReceived.DataReceived
        {
            add { DataReceived += value; }
            remove { DataReceived -= value; }
        }

        /// <summary>
        /// Disables broadcasting of data events.
        /// </summary>
        protected internal void DisableDataEventBroadcasts()
        {
            // The multi-board controller turns these off for each board after Initialize has
            // turned them on.
            _DataReceived.SetCanPublishEvents(false);
            _DataProcessed.SetCanPublishEvents(false);
        }

        /// <summary>
        /// Enables broadcasting of data events.
        /// </summary>
        protected internal void EnableDataEventBroadcasts()
        {
            _DataReceived.SetCanPublishEvents(true);
            _DataProcessed.SetCanPublishEvents(true);
        }

        private void RaiseDataProcessed()
        {
            // Data events carry local DateTime.Now, unlike the UTC DateTimeOffset of
            // CommunicationChanged.
            DataProcessed?.Invoke(this, DateTime.Now);
        }

        private void RaiseDataReceived()
        {
            DataReceived?.Invoke(this, DateTime.Now);
        }
        #endregion

        #region IDisposable Support

        ~UnicardController()
        {
            // The finalizer path skips the managed members but still disposes the serial port.
            Dispose(false);
        }

        private bool _Disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Stop runs before the timer is disposed so no new tick starts; the safety trips
                // and board model are released after that.
                Stop();
                _Tmr?.Dispose();
                _SafetyTrips?.Dispose();
                _Unicard?.Dispose();
            }

            // The port is released on both the Dispose and finalizer paths.
            _RS232?.Dispose();

            _Disposed = true;
        }
        #endregion
    }
}
