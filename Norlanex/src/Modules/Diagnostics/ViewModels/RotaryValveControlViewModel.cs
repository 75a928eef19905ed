/*
 * Drives one channel's rotary valve from the diagnostics page. It handles single moves, a sweep
 * through every position, fixed-step streaming either way, abort, error reset, and moves requested
 * by the data logger. UI moves run on a worker thread: TryStartRun claims the valve first and
 * EndRun releases it afterwards. Data-logger moves run inline on the thread that raises the
 * helper's property change, claimed and released the same way. The retry loop in
 * MoveToPositionExecute and the sweep loop both poll _IsAborted. The class also exposes the
 * channel pressure and eight per-position pressure readings, re-raising each reading's change as
 * its own property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using BelradorFP.Modules.Pressure.Models;
using BelradorFP.Modules.RX63N;
using Belrador.IMS.Enums;
using Belrador.IMS.RotaryValvePositions;
using Belrador.IMS.Valves.Exceptions;
using Belrador.IMS.Valves.Interfaces;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Models.Instruments;
using Prism.Events;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Utils;
using ProjProps = Norlanex.Properties.Settings;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
    public class RotaryValveControlViewModel : BelradorViewModelBase
    {
        #region Fields
        /// <summary>
        /// Wraps the channel configuration. Changes to its NumberOfPositions or IsEnabled refresh
        /// UsesRotaryValve and IsPositionPressureVisible.
        /// </summary>
        private ChannelConfigurationSub _ChannelConfiguration;
        /// <summary>
        /// Data-logger moves write their error and status messages here. The publisher started in
        /// Initialize is handed this same object.
        /// </summary>
        private readonly RemoteSerialCommandDiagnosticsData _DiagnosticsData = new RemoteSerialCommandDiagnosticsData();
        private RemoteSerialCommandDiagnosticsPublisher _DiagnosticsPublisher;
        private DataLoggerMoveToPositionHelper _DataLoggerMoveToPositionHelper;
        /// <summary>
        /// The channel's display name. It appears in every message, filters the data-logger helper,
        /// and tags the finished event.
        /// </summary>
        private readonly string _Filter;
        /// <summary>
        /// Set by AbortExecute only while a run is active. It is read by the sweep loop before each
        /// position and by the retry loop on every pass.
        /// </summary>
        private bool _IsAborted;
        /// <summary>
        /// Fixed at construction. Later configuration changes do not change which port validator
        /// applies.
        /// </summary>
        private readonly bool _IsEightPosition;
        /// <summary>
        /// True from a successful TryStartRun until EndRun. While true, CanRotaryValveExecute
        /// refuses Move and Go To All, and Abort sets _IsAborted.
        /// </summary>
        private bool _IsRunning;
        private readonly RotaryValvePositionCollectionBase _RotaryPositions;
        private IRotaryValvePosition _PositionToSet;
        private PressureSensorsViewModel _PressureSensors;
        private double _Psia;
        /// <summary>
        /// Guards only the test-and-set in TryStartRun, so two callers cannot both claim the valve.
        /// </summary>
        private readonly object _RunLock = new object();
        #endregion


        #region Constructors        
        /// <summary>
        /// Creates no commands, sensors or subscriptions.
        /// </summary>
        public RotaryValveControlViewModel() 
        {
            bool isDesignMode = IsDesignTime;
        }

        /// <summary>
        /// RotaryValve must be assigned before Initialize, because Initialize reads its
        /// CurrentPosition to seed PositionToSet.
        /// </summary>
        internal RotaryValveControlViewModel(IEventAggregator eventAggregator, Instrument instrument, IChannelConfiguration chConfiguration) : base(eventAggregator)
        {
            instrument.GetFlowProfessor(chConfiguration.Channel).PressureUpdated += RotaryValveControlViewModel_PressureUpdated;
            _Filter = chConfiguration.Channel.GetDisplayName();
            _IsEightPosition = chConfiguration.IsEightPosition();
            RotaryValve = instrument.GetRotaryValveController(chConfiguration.Channel);
            _RotaryPositions = RotaryValve.RotaryPositions;

            Initialize(chConfiguration);
        }


        /// <summary>
        /// Raised by the channel's flow controller. SetProperty notifies the view only when the
        /// value changes.
        /// </summary>
        private void RotaryValveControlViewModel_PressureUpdated(IFPPressureData pressureData)
        {
            Psia = pressureData.Psia;
        }
        #endregion

        #region Properties
        public double Psia
        {
            get => _Psia;
            private set => SetProperty(ref _Psia, value);
        }
        public BelradorCommand AbortCommand { get; private set; }
        public CHIsBusyViewModel CHIsBusyViewModel { get; private set; }

        public BelradorCommand GoToAllPositionsCommand { get; private set; }

        /// <summary>
        /// Recomputed on every read. It is re-announced when the channel's position count or
        /// enabled state changes.
        /// </summary>
        public bool IsPositionPressureVisible => _ChannelConfiguration.IsEightPosition();

        public BelradorCommand MoveToPositionCommand { get; private set; }

        /// <summary>
        /// "N2" gives two decimals with the current culture's group separator. For example,
        /// 1234.567 reads as "1,234.57" under en-US.
        /// </summary>
        public string Position1Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.One).ToString("N2");

        public string Position2Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.Two).ToString("N2");

        public string Position3Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.Three).ToString("N2");

        public string Position4Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.Four).ToString("N2");

        public string Position5Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.Five).ToString("N2");

        public string Position6Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.Six).ToString("N2");

        public string Position7Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.Seven).ToString("N2");

        public string Position8Pressure
            => _PressureSensors.GetPositionPressureReading(ChannelPosition.Eight).ToString("N2");

        /// <summary>
        /// Also the order in which Go To All visits the positions.
        /// </summary>
        public IEnumerable<IRotaryValvePosition> PositionOptions => _RotaryPositions.Positions;

        /// <summary>
        /// Go To All overwrites this with each position from the worker thread, so the selection
        /// follows the sweep.
        /// </summary>
        public IRotaryValvePosition PositionToSet
        {
            get => _PositionToSet;
            set => SetProperty(ref _PositionToSet, value);
        }

        public BelradorCommand ResetErrorCommand { get; private set; }
        public IRotaryValveController RotaryValve { get; private set; }

        public BelradorCommand StreamNegativeCommand { get; private set; }

        public BelradorCommand StreamPositiveCommand { get; private set; }

        public bool UsesRotaryValve => _ChannelConfiguration.UsesRotaryValve();
        #endregion

        #region Private Methods
        /// <summary>
        /// Only these two names affect the visibility flags. Other configuration changes are
        /// ignored.
        /// </summary>
        private void _ChannelConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NumberOfPositions" || e.PropertyName == "IsEnabled")
            {
                RaisePropertyChanged("UsesRotaryValve");
                RaisePropertyChanged("IsPositionPressureVisible");
            }
        }

        /// <summary>
        /// Runs the whole data-logger move synchronously on the thread that raised the helper's
        /// change.
        /// </summary>
        private void _DataLoggerMoveToPositionHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMoveToPostionRequested")
            {
                TryDataLoggerMoveToPosition();
            }
        }
        /// <summary>
        /// Abort has no CanExecute predicate. When nothing is running, it only clears any leftover
        /// abort request.
        /// </summary>
        private void AbortExecute(object obj)
        {
            if (_IsRunning)
            {
                _IsAborted = true;
                return;
            }

            _IsAborted = false;
        }
        /// <summary>
        /// Move and Go To All are also refused while a move of this page or of the data logger runs.
        /// </summary>
        private bool CanRotaryValveExecute(object arg)
        {
            return !_IsRunning && IsRotaryValveReady();
        }

        /// <summary>
        /// Frees the valve for the next move however the run ended, and drops an abort that came
        /// too late to be seen.
        /// </summary>
        private void EndRun()
        {
            _IsAborted = false;
            _IsRunning = false;
            RaiseRunCommandsCanExecuteChanged();
        }

        /// <summary>
        /// A position is valid only if it converts to a known eight-port position.
        /// </summary>
        private bool GetIsEightPortPositionValid(CommonValvePosition portPosition)
        {
            if (portPosition.ConvertToEightPortPosition() == EightPortValvePositions.Unknown)
            {
                return false;
            }
            return true;
        }
        private bool GetIsPositionValid(CommonValvePosition portPosition)
        {
            if (_IsEightPosition)
            {
                return GetIsEightPortPositionValid(portPosition);
            }
            return GetIsSixteenPortPositionValid(portPosition);
        }
        /// <summary>
        /// A position is valid only if it converts to a known sixteen-port position.
        /// </summary>
        private bool GetIsSixteenPortPositionValid(CommonValvePosition portPosition)
        {
            if (portPosition.ConvertToSixteenPortPosition() == SixteenPortValvePositions.Unknown)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only changes to the sensor's Value count. Null or blank names, which notify a change of
        /// all properties, are ignored.
        /// </summary>
        private bool GetIsValueProperty(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return false;
            }

            if (propertyName == "Value")
            {
                return true;
            }

            return false;
        }
        private void GoToAllPositionsCommandExecute(object obj)
        {
            RunOnWorkerThread(() => GoToAllPositionsExecute(obj));
        }

        /// <summary>
        /// Visits PositionOptions in order and passes "GoToAllPositions". It runs claimed by
        /// TryStartRun, and EndRun clears _IsRunning and _IsAborted after the last position or an
        /// abort.
        /// </summary>
        private void GoToAllPositionsExecute(object obj)
        {
            // An abort stops the sweep before the next position. A move already under way notices
            // the abort in its own retry loop.
            foreach (var position in PositionOptions)
            {
                if (_IsAborted)
                {
                    break;
                }
                PositionToSet = position;
                // This argument is not "DataLogger", so each step moves to PositionToSet as set on
                // the line above.
                MoveToPositionExecute("GoToAllPositions");
            }
        }

        /// <summary>
        /// Order matters here. CHIsBusyViewModel must exist before the commands that query it. Its
        /// PropertyChanged is subscribed last, because the handler dereferences four commands that
        /// must already exist.
        /// </summary>
        private void Initialize(IChannelConfiguration chConfiguration)
        {
            _PressureSensors = new PressureSensorsViewModel(EventAggregator);           
            SubscribeToPositionPressureSensorsPropertyChanged();

            _ChannelConfiguration = new ChannelConfigurationSub(EventAggregator, chConfiguration.Channel, chConfiguration);
            CHIsBusyViewModel = new CHIsBusyViewModel(EventAggregator, chConfiguration.Channel);
            MoveToPositionCommand = new BelradorCommand(MoveToPositionCommandExecute, CanRotaryValveExecute, false);
            GoToAllPositionsCommand = new BelradorCommand(GoToAllPositionsCommandExecute, CanRotaryValveExecute, false);
            // Stream, Abort and Reset have no CanExecute predicate. The stream commands check
            // readiness only when they execute.
            StreamPositiveCommand = new BelradorCommand(StreamPositiveCommandExecute, false);
            StreamNegativeCommand = new BelradorCommand(StreamNegativeCommandExecute, false);
            AbortCommand = new BelradorCommand(AbortExecute, false);
            ResetErrorCommand = new BelradorCommand(ResetErrorExecute, false);
            // Seeds the position picker with where the valve currently is.
            PositionToSet = RotaryValve.CurrentPosition;
            _DiagnosticsPublisher = new RemoteSerialCommandDiagnosticsPublisher(EventAggregator);
            _DiagnosticsPublisher.StartPublishing(_DiagnosticsData);
            _ChannelConfiguration.PropertyChanged += _ChannelConfiguration_PropertyChanged;
            _DataLoggerMoveToPositionHelper = new DataLoggerMoveToPositionHelper(EventAggregator, _Filter);
            _DataLoggerMoveToPositionHelper.PropertyChanged += _DataLoggerMoveToPositionHelper_PropertyChanged;
            SubscribeToChannelIsBusyViewModelPropertyChanged();
        }
        
        private void SubscribeToChannelIsBusyViewModelPropertyChanged()
        {
            if (CHIsBusyViewModel != null)
            {
                CHIsBusyViewModel.PropertyChanged += CHIsBusyViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Any property change on the busy view model re-queries the four movement commands.
        /// </summary>
        private void CHIsBusyViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MoveToPositionCommand.RaiseCanExecuteChanged();
            GoToAllPositionsCommand.RaiseCanExecuteChanged();
            StreamNegativeCommand.RaiseCanExecuteChanged();
            StreamPositiveCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Readiness depends only on the channel's busy flag, not on _IsRunning.
        /// </summary>
        private bool IsRotaryValveReady()
        {
            if (CHIsBusyViewModel.IsBusy)
            {
                return false;
            }

            return true;
        }
        private void MoveToPositionCommandExecute(object arg)
        {
            RunOnWorkerThread(() => MoveToPositionExecute(arg));
        }

        /// <summary>
        /// Runs claimed by TryStartRun. arg selects the caller. "GoToAllPositions" is one move of
        /// the outer loop. "DataLogger" uses the logger's requested port and records outcome
        /// messages. Anything else is a single UI move to PositionToSet.
        /// </summary>
        private void MoveToPositionExecute(object arg)
        {
            bool isDataLogger = false;
            // Only the exact string "DataLogger" selects the data-logger path. Null or any other
            // value is a UI move.
            isDataLogger = arg != null && arg.ToString() == "DataLogger";

            if (!IsRotaryValveReady())
            {
                // UI callers fail silently. Only the data logger records why nothing moved.
                if (isDataLogger)
                {
                    _DiagnosticsData.ErrorMessage = $"Rotary Valve not ready on channel {_Filter}";
                }
                return;
            }

            IRotaryValvePosition position = PositionToSet;
            if (isDataLogger)
            {
                // The logger's port is looked up in the valve's own position collection. A port
                // that the collection cannot map yields UnknownPosition.
                position = _RotaryPositions.GetPosition(_DataLoggerMoveToPositionHelper.PortPosition);
            }

            if (isDataLogger)
            {
                if (position == _RotaryPositions.UnknownPosition)
                {
                    _DiagnosticsData.ErrorMessage = $"Port position {_DataLoggerMoveToPositionHelper.PortPosition} is invalid for channel {_Filter}";
                    return;
                }
            }

            // Resetting first clears any earlier attempt count, delay timer or error, so each move
            // starts fresh.
            RotaryValve.Reset();
            // Because of this timestamp, the first attempt waits until 500 ms have passed. After a
            // failed attempt, the 500 ms delay below already covers the interval. From a start at
            // 0 ms, attempts therefore come at about 500, 1000 and 1500 ms until one succeeds or
            // an abort is seen.
            DateTimeOffset previousInterval = DateTimeOffset.Now;
            bool isSet = false;
            while (!isSet && !_IsAborted)
            {
                var total = DateTimeOffset.Now.Subtract(previousInterval).TotalMilliseconds;
                if (total < 500)
                {
                    // This spins without sleeping, keeping the thread busy for the first 500 ms.
                    continue;
                }

                previousInterval = DateTimeOffset.Now;
                try
                {
                    isSet = RotaryValve.SetPosition(position);
                }
                catch (RotaryValveException)
                {
                    if (isDataLogger)
                    {
                        _DiagnosticsData.ErrorMessage = $"Move to Position {_DataLoggerMoveToPositionHelper.PortPosition} on channel {_Filter} failed";
                    }
                    return;
                }
                
                // Blocks the worker thread, or the data logger's calling thread, between attempts.
                Task.Delay(500).Wait();
            }

            // An abort leaves isSet false, so the data logger gets neither a status message nor an
            // error message.
            if (isDataLogger && isSet)
            {
                _DiagnosticsData.StatusMessage = $"Move to Position {_DataLoggerMoveToPositionHelper.PortPosition} on channel {_Filter} was successful";
            }
        }

        private void Position1Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position1Pressure");
            }
        }

        private void Position2Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position2Pressure");
            }
        }

        private void Position3Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position3Pressure");
            }
        }

        private void Position4Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position4Pressure");
            }
        }

        private void Position5Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position5Pressure");
            }
        }

        private void Position6Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position6Pressure");
            }
        }

        private void Position7Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position7Pressure");
            }
        }

        private void Position8Pressure_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GetIsValueProperty(e.PropertyName))
            {
                RaisePropertyChanged("Position8Pressure");
            }
        }

        /// <summary>
        /// Published after every data-logger request, whether or not the valve moved, and tagged
        /// with this channel's filter.
        /// </summary>
        private void RaiseDataLoggerMoveToPositionCommandFinished()
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<DataLoggerCommandFinishedEvent>().Publish(new DataLoggerCommandFinishedEventArgs(ZenoLoggerCommand.MoveToPosition, _Filter));
            }
        }

        /// <summary>
        /// Move and Go To All are asked again whenever a run starts or ends.
        /// </summary>
        private void RaiseRunCommandsCanExecuteChanged()
        {
            MoveToPositionCommand.RaiseCanExecuteChanged();
            GoToAllPositionsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A move or Go To All from the UI runs on a worker thread, so the UI stays free to execute
        /// Abort while it retries. Nothing starts while another move runs.
        /// </summary>
        private void RunOnWorkerThread(Action run)
        {
            // The claim happens on the calling thread before Task.Run, so a second click cannot
            // start a run before the first has claimed the valve.
            if (!TryStartRun())
            {
                return;
            }

            Task.Run(() =>
            {
                try
                {
                    run();
                }
                finally
                {
                    // Runs even if the move throws, so an exception cannot leave the valve
                    // claimed.
                    EndRun();
                }
            });
        }

        /// <summary>
        /// Moves the valve a fixed +3000 steps only when the channel is not busy. It claims no run,
        /// so _IsRunning does not block it.
        /// </summary>
        private void StreamNegativeCommandExecute(object arg)
        {
            if (IsRotaryValveReady())
            {
                RotaryValve.MoveValveXSteps(3000);
            }
        }

        /// <summary>
        /// Clears the valve's attempt count, its delay timer and its error message.
        /// </summary>
        private void ResetErrorExecute(object arg)
        {
            RotaryValve.Reset();
        }

        /// <summary>
        /// Same as the negative stream, but with -3000 steps.
        /// </summary>
        private void StreamPositiveCommandExecute(object arg)
        {
            if (IsRotaryValveReady())
            {
                RotaryValve.MoveValveXSteps(-3000);
            }
        }

        /// <summary>
        /// Positions one and two come from the regular sensor set, and three to eight from the MFC
        /// set. Each handler re-raises only its own position property.
        /// </summary>
        private void SubscribeToPositionPressureSensorsPropertyChanged()
        {
            _PressureSensors.RegularPressureSensors.Position1Pressure.PropertyChanged += Position1Pressure_PropertyChanged;
            _PressureSensors.RegularPressureSensors.Position2Pressure.PropertyChanged += Position2Pressure_PropertyChanged;
            _PressureSensors.MFCPressureSensors.Position3Pressure.PropertyChanged += Position3Pressure_PropertyChanged;
            _PressureSensors.MFCPressureSensors.Position4Pressure.PropertyChanged += Position4Pressure_PropertyChanged;
            _PressureSensors.MFCPressureSensors.Position5Pressure.PropertyChanged += Position5Pressure_PropertyChanged;
            _PressureSensors.MFCPressureSensors.Position6Pressure.PropertyChanged += Position6Pressure_PropertyChanged;
            _PressureSensors.MFCPressureSensors.Position7Pressure.PropertyChanged += Position7Pressure_PropertyChanged;
            _PressureSensors.MFCPressureSensors.Position8Pressure.PropertyChanged += Position8Pressure_PropertyChanged;
        }
        /// <summary>
        /// Claims the valve for one run: false while a move, a Go To All or a data-logger move runs.
        /// </summary>
        private bool TryStartRun()
        {
            lock (_RunLock)
            {
                if (_IsRunning)
                {
                    return false;
                }

                _IsRunning = true;
            }

            // Raised outside the lock, after the flag is set, so Move and Go To All already read
            // as refused.
            RaiseRunCommandsCanExecuteChanged();
            return true;
        }

        /// <summary>
        /// Acts only on a pending request that is not already being handled. EnableIsSettingPort
        /// marks it in progress, so a repeated property change cannot start a second move. If the
        /// command is busy or disabled, or another move runs, nothing moves, but the finished event
        /// is still published.
        /// </summary>
        private void TryDataLoggerMoveToPosition()
        {
            if (!_DataLoggerMoveToPositionHelper.IsMoveToPostionRequested)
            {
                return;
            }

            if (_DataLoggerMoveToPositionHelper.IsSettingPort)
            {
                return;
            }

            _DataLoggerMoveToPositionHelper.EnableIsSettingPort();

            // A busy or disabled Move command skips the move. TryStartRun then keeps the move from
            // overlapping a UI run.
            if (!MoveToPositionCommand.IsBusy && MoveToPositionCommand.IsEnabled && TryStartRun())
            {
                try
                {
                    MoveToPositionExecute("DataLogger");
                }
                finally
                {
                    EndRun();
                }
            }

            // Published after EndRun, so a listener reacting to it finds the valve already
            // released.
            RaiseDataLoggerMoveToPositionCommandFinished();
        }
        #endregion
    }
}
