/*
 * Exposes byte-valued analog outputs for each channel's flow and pressure, and for the intake pump
 * flow.
 */
namespace Norlanex.Infrastructure.Interfaces;
internal interface IAnalogOuts
{
    byte CH1FlowOut { get; }
    byte CH1PressureOut { get; }
    byte CH2FlowOut { get; }
    byte CH2PressureOut { get; }
    byte IntakePumpFlowOut { get; }
}
