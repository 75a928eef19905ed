/*
 * Carries the outcome of BitBdn.Generate: the heater power byte, two temperature values and the
 * intermediate numbers of the scaled formula. The one-argument constructor sets IgnoreVT, telling
 * callers that VT1 and VT2 were never set and stay 0.
 */
namespace Belrador.SL2.Lib
{
    internal sealed class BitBdnResult
    {
        #region Constructors

        /// <summary>
        /// Used only by the formula path, which passes the actual temperature as vt1 and the zone's
        /// vt1 as vt2.
        /// </summary>
        internal BitBdnResult(byte heaterPower, double vt1, double vt2)
        {
            IgnoreVT = false;
            HeaterPower = heaterPower;
            VT1 = vt1;
            VT2 = vt2;
        }

        internal BitBdnResult(byte heaterPower)
        {
            IgnoreVT = true;
            HeaterPower = heaterPower;
        }

        #endregion

        #region Properties

        internal byte HeaterPower { get; }

        internal double VT1 { get; }

        internal double VT2 { get; }

        internal bool IgnoreVT { get; }

        /// <summary>
        /// These intermediates are set through an object initializer on the formula path only, so
        /// they stay 0 on results for Cryo, Pid and Valve zones.
        /// </summary>
        internal double tDiff
        {
            get;
            set;
        }

        internal double multiplier
        {
            get;
            set;
        }

        internal double priorActual
        {
            get;
            set;
        }

        internal double bitBdnActual
        {
            get;
            set;
        }

        internal double bitBdnSetpoint
        {
            get;
            set;
        }

        internal double powerAsDouble
        {
            get;
            set;
        }

        #endregion
    }
}
