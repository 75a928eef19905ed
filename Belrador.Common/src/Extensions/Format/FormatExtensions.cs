/*
 * Extension-method forms of Bytes.LimitToByte for int, double and byte, each passing the value
 * straight to that helper.
 */
using Belrador.Common.Functions.Formats.Numerics;

namespace Belrador.Common.Extensions.Format
{
    public static class FormatExtensions
    {
        public static byte LimitToByte(this int value) => Bytes.LimitToByte(value);
        public static byte LimitToByte(this double value) => Bytes.LimitToByte(value);
        public static byte LimitToByte(this byte value) => Bytes.LimitToByte(value);
    }
}
