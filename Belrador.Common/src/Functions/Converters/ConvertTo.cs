namespace Belrador.Common.Functions.Converters
{
    /// <summary>
    /// On/off kept in a numeric output: on is the type's maximum, off is 0 for a byte and
    /// double.MinValue for a double. Only the maximum reads back as on.
    /// </summary>
    public static class ConvertTo
    {
        public static byte BoolToByte(bool value) => value ? byte.MaxValue : byte.MinValue;

        public static bool ByteToBool(byte value) => value == byte.MaxValue;

        public static double BoolToDouble(bool value) => value ? double.MaxValue : double.MinValue;

        public static bool DoubleToBool(double value) => value == double.MaxValue;
    }
}
