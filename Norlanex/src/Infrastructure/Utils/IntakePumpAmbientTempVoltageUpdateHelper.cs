/*
 * Copies the intake pump's flow voltage into the system log view model as its ambient voltage. The
 * copy happens only once the pump has been off for more than 60 seconds, and no more than once
 * every 120 seconds. Two stopwatches hold the timing: the off-delay one restarts when an IsOn
 * change is reported with the pump off, and the interval one restarts after each copy. Callers
 * must poll UpdateNoFlowAmbientTempVoltage; nothing is copied otherwise.
 */
using Belrador.Common.Utils;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.SystemLog.ViewModels;
using Prism.Events;

namespace Norlanex.Infrastructure.Utils
{
    internal sealed class IntakePumpAmbientTempVoltageUpdateHelper
    {
        private const double OFF_DELAY_SECS = 60.0;
        private const double UPDATE_INTERVAL_SECS = 120.0;

        private readonly IntakePumpViewModel _IntakePump;
        private readonly BelradorStopwatch _OffDelayTimer = new BelradorStopwatch();
        private readonly BelradorStopwatch _UpdateTimer = new BelradorStopwatch();
        private readonly SystemLogViewModel _SystemLogViewModel;

        #region Constructors

        internal IntakePumpAmbientTempVoltageUpdateHelper(IEventAggregator eventAggregator, SystemLogViewModel systemLogViewModel)
        {
            _SystemLogViewModel = systemLogViewModel;
            _IntakePump = new IntakePumpViewModel(eventAggregator);
            _IntakePump.PropertyChanged += _IntakePump_PropertyChanged;
            // Both stopwatches start here, so the first copy can come no sooner than 120 seconds
            // after construction, and a pump that is already off counts its 60 seconds from this
            // point.
            _OffDelayTimer.Restart();
            _UpdateTimer.Restart();
        }

        #endregion Constructors

        #region Private Methods

        private void _IntakePump_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOn")
                SetDelayTimer();
        }

        private bool GetIsOffDelayElapsed()
        {
            if (_IntakePump.IsOn)
                return false;
            if (_OffDelayTimer.Elapsed.TotalSeconds > OFF_DELAY_SECS)
                return true;
            return false;
        }

        private bool GetIsUpdateIntervalElapsed()
        {
            if (_UpdateTimer.Elapsed.TotalSeconds < UPDATE_INTERVAL_SECS)
                return false;
            return true;
        }

        private void SetDelayTimer()
        {
            // Turning on does not restart the stopwatch; while the pump runs, GetIsOffDelayElapsed
            // returns false anyway.
            if (!_IntakePump.IsOn)
                _OffDelayTimer.Restart();
        }

        private void UpdateSystemLogNoFlowAmbientTemp()
        {
            _SystemLogViewModel.IntakePumpAmbientVoltage = _IntakePump.PumpFlowVoltage;
        }

        #endregion Private Methods

        #region Internal Methods

        internal void UpdateNoFlowAmbientTempVoltage()
        {
            if (!GetIsUpdateIntervalElapsed())
                return;
            if (!GetIsOffDelayElapsed())
                return;

            UpdateSystemLogNoFlowAmbientTemp();
            // The interval restarts only after a copy. A call at 130 seconds with the pump running
            // copies nothing, and the first later call with the pump off long enough copies at
            // once.
            _UpdateTimer.Restart();
        }

        #endregion Internal Methods
    }
}
