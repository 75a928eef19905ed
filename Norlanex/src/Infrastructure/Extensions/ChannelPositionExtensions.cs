using System;
using System.Globalization;
using Belrador.IMS.Enums;
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Conversions between ChannelPosition, the rotary valve's position strings and the IMS valve
    /// positions.
    /// </summary>
    public static class ChannelPositionExtensions
    {
        /// <summary>
        /// The position number as the rotary valve names it: "1" to "16", "0" for None.
        /// </summary>
        public static string GetDisplayName(this ChannelPosition position)
        {
            return ((int)position).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A valve position string ("3", "3.5") to the channel position at or below it, so an off
        /// position between two ports gives the port it follows. Anything else gives None.
        /// </summary>
        public static ChannelPosition ConvertToNearestChannelPosition(this string position)
        {
            if (!double.TryParse(position, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                return ChannelPosition.None;
            }

            var number = (int)Math.Floor(value);

            return number >= (int)ChannelPosition.One && number <= (int)ChannelPosition.Sixteen
                ? (ChannelPosition)number
                : ChannelPosition.None;
        }

        /// <summary>
        /// Same-named IMS position; None gives CommonValvePosition.Zero.
        /// </summary>
        public static CommonValvePosition ConvertToCommonValvePosition(this ChannelPosition position)
        {
            if (position == ChannelPosition.None)
            {
                return CommonValvePosition.Zero;
            }

            return Enum.TryParse(position.ToString(), out CommonValvePosition result) ? result : CommonValvePosition.Unknown;
        }
    }
}
