/*
 * Reports the intake pump's on state, its flow voltage and its no-flow ambient temperature
 * voltage.
 */
namespace Norlanex.Infrastructure.Interfaces;
internal interface IIntakePump
{
    bool IsOn { get; }
    double PumpFlowVoltage { get; }
    double NoFlowAmbientTempVoltage { get; }
}
