/*
 * Holds gain and zero values for FP1 and FP2, each tagged with its channel, plus an AtmospherePsia
 * value.
 */
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Modules.FPCalibration.Models;
internal interface IFPCalibration
{
    IFPCalibrationItem FP1Calibration { get; }
    IFPCalibrationItem FP2Calibration { get; }
    double AtmospherePsia { get; }
}

public interface IFPCalibrationItem
{
    Channel Channel { get; }
    int Gain { get; }
    int Zero { get;}
    
}
