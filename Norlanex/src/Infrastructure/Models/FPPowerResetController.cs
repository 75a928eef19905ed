/*
 * Power-cycles the Flow Professor when it stops communicating while powered.
 * MonitorFPCommunicationsAndPower does one check per call, so it must be called again and again to
 * drive the cycle. Each check runs ResetFPPowerIfNecessary, which asks CommunicationViewModel
 * whether the unit is communicating and reads the power state from FlowProfessorPower. One
 * stopwatch is restarted at each power-off and times both the 30 second wait before a power-off
 * and the 1 second off time before power returns. A second stopwatch holds the monitor back for
 * two seconds after StopMonitor, and each power-off publishes an FPPowerResetEvent.
 */
using System;
using Belrador.Common.Utils;
using Belrador.Logging;
using Belrador.MVVM.Models.Base;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Properties;

namespace Norlanex.Infrastructure.Models
{
    /// <summary>
    /// Flow Professor 1.1 sometimes loses its internal 'head-unit' communication. 
    /// To resolve this issue the FP must be powered off then on again after a minimum wait time.  
    /// </summary>
    internal class FPPowerResetController : EventAggregatorBindableBase
    {
        #region Constructors

        internal FPPowerResetController(Prism.Events.IEventAggregator eventAggregator, FlowProfessorPower flowProfessorPower, IConfiguration configuration) : base(eventAggregator)
        {
            _Communication = new CommunicationViewModel(eventAggregator, configuration, Settings.Default.IsTestMode);

            _FlowProfessorPower = flowProfessorPower;

            // Starting the stopwatch here means no power-off can happen until 30 seconds after
            // construction, because RunFPPowerReset compares against this same stopwatch.
            _FPPowerResetStopwatch.Start();
            // Pauses the monitor for two seconds, unless StartMonitor enables it sooner.
            StopMonitor();
        }

        #endregion

        #region Methods - Private

        /// <summary>
        /// Publishes the current time, with both other arguments null. EventAggregator is
        /// null-checked, so without an aggregator the power-off still takes place but nothing is
        /// announced.
        /// </summary>
        void RaiseFPPowerReset()
        {
            EventAggregator?.GetEvent<FPPowerResetEvent>().Publish(new FPPowerResetEventArgs(DateTime.Now, null, null));
        }

        /// <summary>
        /// A reset is wanted only when the unit is silent and powered. A silent unit that is
        /// already off returns false, so the caller turns to powering it back up instead.
        /// </summary>
        bool IsFPPowerResetNeeded()
        {
            if (_Communication.GetIsFPCommunicating())
                return false;

            if (_FlowProfessorPower.IsOn)
                return true;

            return false;
        }

        bool IsMinimumPowerOffTimeElapsed()
        {
            if (_FPPowerResetStopwatch.Elapsed.TotalSeconds >= MIN_POWER_OFF_TIME_SECS)
                return true;

            return false;
        }

        /// <summary>
        /// Drives the cycle one step per call. Example: a power-off at t=0 restarts the stopwatch.
        /// A call at t=1.2 s finds the unit off, so no reset is wanted and the else branch turns it
        /// on. If the unit is still silent, the next power-off waits until the stopwatch passes 30
        /// s.
        /// </summary>
        void ResetFPPowerIfNecessary()
        {
            if (IsFPPowerResetNeeded())
            {
                RunFPPowerReset();
            }
            else
            {
                if (!_FlowProfessorPower.IsOn &&
                    IsMinimumPowerOffTimeElapsed())
                {
                    _FlowProfessorPower.TurnOn();
                }
            }
        }

        void RunFPPowerReset()
        {
            if (_FlowProfessorPower.IsOn)
            {
                // reset wait time has elapsed so powerdown FP.
                if (_FPPowerResetStopwatch.Elapsed.TotalSeconds > MIN_RESET_WAIT_TIME_SECS)
                {
                    _FlowProfessorPower.TurnOff();
                    // Restarting at power-off makes this one stopwatch measure both the off time
                    // and the gap before the next reset is allowed.
                    _FPPowerResetStopwatch.Restart();
                    RaiseFPPowerReset();
                }
            }
            else
            {
                // power back up FP after power off time has elapsed
                if (_FPPowerResetStopwatch.Elapsed.TotalSeconds >= MIN_POWER_OFF_TIME_SECS)
                    _FlowProfessorPower.TurnOn();
            }
        }

        #endregion

        #region Methods - Internal

        internal void MonitorFPCommunicationsAndPower()
        {
            // While disabled, calls are ignored only for the first two seconds after StopMonitor.
            // After that, monitoring runs even though _IsMonitorEnabled is still false.
            if (!_IsMonitorEnabled && 
                _MonitorEnabledDelay.Elapsed.TotalSeconds < 2)
                return;

            // Skips a call that arrives while an earlier one is still inside
            // ResetFPPowerIfNecessary.
            if (_IsWorking)
                return;

            _IsWorking = true;

            try
            {
                ResetFPPowerIfNecessary();
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so execution reaches the line that
                // clears _IsWorking and later calls can run.
                DebugLog.WriteToLog(Paths.Current.Logs, e, "");
            }

            _IsWorking = false;
        }

        internal void StartMonitor()
        {
            _IsMonitorEnabled = true;
        }

        internal void StopMonitor()
        {
            _IsMonitorEnabled = false;

            _MonitorEnabledDelay.Restart();
        }

        #endregion

        #region Fields

        private const double MIN_POWER_OFF_TIME_SECS = 1;
        private const double MIN_RESET_WAIT_TIME_SECS = 30;

        private readonly BelradorStopwatch _FPPowerResetStopwatch = new BelradorStopwatch();

        private readonly FlowProfessorPower _FlowProfessorPower;

        private readonly CommunicationViewModel _Communication;
        private readonly BelradorStopwatch _MonitorEnabledDelay = new BelradorStopwatch();

        private bool _IsMonitorEnabled;

        private bool _IsWorking;

        #endregion
    }
}
