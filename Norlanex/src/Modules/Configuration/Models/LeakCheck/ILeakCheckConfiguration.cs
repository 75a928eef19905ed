/*
 * Holds the leak check settings: duration, maximum leak rate, maximum start pressure, retry
 * behaviour and guided mode.
 */
namespace Norlanex.Modules.Configuration.Models.LeakCheck;
public interface ILeakCheckConfiguration
{
    double LeakCheckDurationMinutes { get; }

    double MaxLeakRatePsidPerMinute { get; }

    double MaxLeakStartPsia { get; }

    bool RetryFailedLeakChecks { get; }

    bool UseStepByStepGuide { get; }
}
