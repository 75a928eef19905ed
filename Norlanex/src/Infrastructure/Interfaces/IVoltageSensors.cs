/*
 * Exposes ICalibration<double> entries for both rotary valves and the intake pump flow.
 */
using Belrador.SL2.Models.Base;
namespace Norlanex.Infrastructure.Interfaces;
internal interface IVoltageSensors
{
    ICalibration<double> CH1RotaryValve { get; }
    ICalibration<double> CH2RotaryValve {  get; }
    ICalibration<double> IntakePumpFlow { get; }
}
