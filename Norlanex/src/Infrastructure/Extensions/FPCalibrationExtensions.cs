using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.FPCalibration.Models;

namespace Norlanex.Infrastructure.Extensions
{
    internal static class FPCalibrationExtensions
    {
        /// <summary>
        /// Gets channel's calibration information.
        /// </summary>
        /// <param name="fpCalibration">The FP calibration.</param>
        /// <param name="channel">The channel.</param>
        internal static IFPCalibrationItem GetFPCalibrationItem(this IFPCalibration fpCalibration, 
            Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return fpCalibration.FP1Calibration;
                case Channel.Two:
                    return fpCalibration.FP2Calibration;
                default:
                    // Any channel other than One or Two falls back to channel one's calibration
                    // rather than returning null.
                    return fpCalibration.FP1Calibration; // base calibration on Ch1
            }
        }
    }
}
