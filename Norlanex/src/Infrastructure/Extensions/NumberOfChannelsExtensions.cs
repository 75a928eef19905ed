using Norlanex.Infrastructure.Enums;
using System;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Display text for the channel-count setting.
    /// </summary>
    public static class NumberOfChannelsExtensions
    {
        /// <summary>
        /// Get the display name of the number of channels enum
        /// </summary>
        /// <param name="numberOfChannels"></param>
        /// <returns></returns>
        public static string GetDisplayName(this NumberOfChannels numberOfChannels)
        {
            switch (numberOfChannels)
            {
                case NumberOfChannels.One:
                    return "Single Channel";
                case NumberOfChannels.Two:
                    return "Dual Channel";
                default:
                    // Any value other than One or Two shows as "None".
                    return "None";
            }
        }
    }
}
