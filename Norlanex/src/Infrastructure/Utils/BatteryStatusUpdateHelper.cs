/*
 * Throttles battery status refreshes so that Update can be called as often as the caller likes
 * while Battery.UpdateBatteryStatus runs no more than once per interval.
 */
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Models;

namespace Norlanex.Infrastructure.Utils
{

    internal sealed class BatteryStatusUpdateHelper
    {
        #region Fields

        /// <summary>
        /// A refresh happens only when at least this many seconds have passed on the timer.
        /// </summary>
        private const double UPDATE_INTERVAL_SECS = 1D;

        private readonly BelradorStopwatch _UpdateTimer = new BelradorStopwatch();
        private readonly Battery _Battery;
        #endregion Fields

        #region Constructors

        internal BatteryStatusUpdateHelper(Battery battery)
        {
            _Battery = battery;
            // The timer starts at construction, so the first refresh comes only after one
            // interval. For example, calls at 0.4 s and 0.9 s do nothing, and a call at 1.2 s
            // refreshes.
            _UpdateTimer.Start();
        }

        #endregion Constructors

        #region Methods

        internal void Update()
        {
            if (_UpdateTimer.Elapsed.TotalSeconds < UPDATE_INTERVAL_SECS) { return; }

            _Battery.UpdateBatteryStatus();
            // Restarting after the refresh makes the next interval count from this call, not from
            // the last threshold.
            _UpdateTimer.Restart();
        }

        #endregion Methods
    }
}
