using System;

namespace Belrador.Common.Functions.Formats.Numerics
{
    public static class Bytes
    {
        /// <summary>
        /// Clamps to 0..255.
        /// </summary>
        public static byte LimitToByte(int value) => (byte)Math.Max(byte.MinValue, Math.Min(byte.MaxValue, value));

        /// <summary>
        /// Clamps to 0..255 and rounds to the nearest whole number; NaN gives 0.
        /// </summary>
        public static byte LimitToByte(double value)
        {
            if (double.IsNaN(value) || value <= byte.MinValue)
                return byte.MinValue;

            if (value >= byte.MaxValue)
                return byte.MaxValue;

            return Convert.ToByte(value);
        }

        public static byte LimitToByte(byte value) => value;

        /// <summary>
        /// Returns with when value equals find, else value unchanged.
        /// </summary>
        public static byte Replace(byte value, byte find, byte with) => value == find ? with : value;
    }
}
