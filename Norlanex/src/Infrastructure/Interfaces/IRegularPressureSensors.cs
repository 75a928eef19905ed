/*
 * Exposes ICalibration<double> pressure entries for positions 1 and 2 only.
 */
using Belrador.SL2.Models.Base;
namespace Norlanex.Infrastructure.Interfaces;
internal interface IRegularPressureSensors
{
    ICalibration<double> Position1Pressure { get; }
    ICalibration<double> Position2Pressure { get; }
}
