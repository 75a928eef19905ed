/*
 * Exposes a single read-only flow rate setpoint value.
 */
namespace Norlanex.Infrastructure.Interfaces;
internal interface IFlowRateSetpoint
{
    double FlowRateSetpoint { get; }
}
