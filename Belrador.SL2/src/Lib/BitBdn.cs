/*
 * Computes a heater power byte for a temperature zone, choosing the rule by zone type: Cryo and
 * Pid zones pass heaterMax straight through, Valve zones are either fully on or off, and every
 * other zone type runs a formula on values scaled by ten. The IBitBdn overload only unpacks the
 * interface's fields and forwards them to the detailed overload, which builds a BitBdnResult in
 * every branch.
 */
using Belrador.Common.Functions.Formats.Numerics;
using Belrador.SL2.Enums;

namespace Belrador.SL2.Lib
{
    internal static class BitBdn
    {
        internal static BitBdnResult Generate(TemperatureZoneTypes zoneType, Interfaces.IBitBdn bitbdn)
        {
            return Generate(zoneType, bitbdn.HeaterMax, bitbdn.Actual, bitbdn.Setpoint, bitbdn.VT1, bitbdn.VT2, bitbdn.C1, bitbdn.C2, bitbdn.C3);
        }

        internal static BitBdnResult Generate(TemperatureZoneTypes zoneType, byte heaterMax, double actual, double setpoint, double vt1, double vt2, double c1, double c2, double c3)
        {
            if (zoneType == TemperatureZoneTypes.Cryo)
            {
                return new BitBdnResult(heaterMax);
            }
            if (zoneType == TemperatureZoneTypes.Pid)
            {
                return new BitBdnResult(heaterMax);
            }
            if (zoneType == TemperatureZoneTypes.Valve)
            {
                // A setpoint of exactly double.MaxValue opens the valve fully with 255, and any
                // other setpoint gives 0.
                if (setpoint == double.MaxValue)
                {
                    return new BitBdnResult(255);
                }
                return new BitBdnResult(0);
            }
            else
            {
                double tDiff = 0;
                double x1 = 10; // Multiplier
                double x2 = vt2 * x1;
                double x3 = actual * x1;
                double x4 = setpoint * x1;
                tDiff = x4 - x3;

                // When actual equals setpoint, tDiff would be zero and the division in the power
                // formula would divide by zero, so it is forced to 1.
                if (tDiff == 0)
                {
                    tDiff = 1;
                }

                // Only the c3 term is divided by tDiff, and then the whole sum is divided by x1;
                // e.g. actual 20, setpoint 25, vt2 18, c1 0, c2 2, c3 1 gives x3 200, x4 250, x2
                // 180, tDiff 50 and power (640 + 100 - 20/50) / 10 = 73.96.
                var power = (640 + c1 + c2 * (x4 - x3) - c3 * (x3 - x2) / tDiff) / x1;
                
                // The double is brought into byte range by LimitToByte and then capped at
                // heaterMax, so the result never exceeds the configured maximum.
                var heaterPower = Bytes.LimitToByte(power);
                if (heaterPower > heaterMax )
                {
                    heaterPower = heaterMax;
                }
                // Here actual becomes the result's VT1 and vt1 becomes its VT2, and the scaled
                // intermediates are kept on the result for inspection.
                return new BitBdnResult(heaterPower, actual, vt1)
                {
                    tDiff = tDiff,
                    multiplier = x1,
                    priorActual = x2,
                    bitBdnActual = x3,
                    bitBdnSetpoint = x4,
                    powerAsDouble = power
                };
            }
        }
    }
}
