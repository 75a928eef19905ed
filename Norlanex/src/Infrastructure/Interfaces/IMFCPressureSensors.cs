/*
 * Exposes an ICalibration<double> for each of positions 3 through 8, while IRegularPressureSensors
 * covers positions 1 and 2.
 */
using Belrador.SL2.Models.Base;
namespace Norlanex.Infrastructure.Interfaces;
internal interface IMFCPressureSensors
{
    ICalibration<double> Position3Pressure { get; }
    ICalibration<double> Position4Pressure { get; }
    ICalibration<double> Position5Pressure { get; }
    ICalibration<double> Position6Pressure { get; }
    ICalibration<double> Position7Pressure { get; }
    ICalibration<double> Position8Pressure { get; }
}
