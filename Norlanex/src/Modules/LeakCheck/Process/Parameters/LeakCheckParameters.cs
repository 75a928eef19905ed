/*
 * Holds what one leak-check item's sub-processes and steps share: the item being checked, the
 * settings copied from configuration, and the pass, fail and retry flags. RunLeakCheck writes
 * those flags and the calling loops read them.
 */
using Belrador.Common.Modules.Process;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.LeakCheck.Models;

namespace Norlanex.Modules.LeakCheck.Process.Parameters
{
    internal sealed class LeakCheckParameters : CS1200CalibrationParameters
    {
        #region Internal Constructors

        internal LeakCheckParameters(IConfiguration configuration, Channel channel, IProcessStatusPublisher processStatusPublisher) : base(configuration, channel, processStatusPublisher, null) { }
        #endregion Internal Constructors

        #region Internal Properties

        internal bool IsLeakCheckRetry { get; set; }

        internal bool RetryFailedLeakChecks { get; set; }

        internal LeakCheckItem LeakCheckItem { get; set; }

        internal bool IsStartPsiaAboveMax { get; set; }

        internal bool IsLeakAboveMaxLeakRate { get; set; }

        internal bool UseStepByStepGuide { get; set; }

        /// <summary>
        /// True when either failure was recorded. SetLeakCheckItemAborted uses it to keep a
        /// failure's Detail instead of overwriting it with "Aborted".
        /// </summary>
        internal bool IsFailedLeakCheck => IsStartPsiaAboveMax || IsLeakAboveMaxLeakRate;

        #endregion Internal Properties
    }
}
