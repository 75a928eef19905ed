/*
 * Static helpers that split a command's parameter text into space-separated tokens and validate
 * single tokens. A blank, non-numeric or out-of-range token gives an empty string instead of an
 * exception.
 */
using System.Collections.Generic;

namespace ZenoLogger.Models
{
    public static class DataLoggerCommandParser
    {
        #region Methods

        /// <summary>
        /// Null or empty text yields null, which is how a frame without parameters reaches
        /// subscribers. Text of only spaces trims to an empty string and yields one empty token.
        /// </summary>
        public static string[] SplitCommandParametersBySpace(string commandString)
        {
            if (string.IsNullOrEmpty(commandString))
                return null;
            return commandString.Trim().Split(new char[] { ' ' });
        }

        /// <summary>
        /// The index must lie inside the array. Leading zeros are trimmed, so "02" gives "2", while
        /// "0" and "00" fail; only 1 and 2 pass.
        /// </summary>
        public static string GetChannelParameter(string[] parameters, int index)
        {
            var rawChannel = parameters[index];
            var channel = string.Empty;
            if (string.IsNullOrWhiteSpace(rawChannel))
                return channel;
            if (rawChannel.Length > 1)
                channel = rawChannel.TrimStart(new char[] { '0' });
            else
                channel = rawChannel;
            var chInt = 0;
            if (!int.TryParse(channel, out chInt))
                return string.Empty;
            if (chInt < 1 || chInt > 2)
                return string.Empty;
            return channel;
        }

        /// <summary>
        /// Only the first leading zero is removed, so "07" gives "7" and "007" gives "07". The
        /// value must parse to 0 through 16.
        /// </summary>
        public static string GetPortPositionParameter(string[] parameters, int index)
        {
            var rawPosition = parameters[index];
            var outputValue = string.Empty;
            if (string.IsNullOrWhiteSpace(rawPosition))
                return outputValue;
            if (rawPosition.Length > 1 && rawPosition.StartsWith("0"))
                outputValue = rawPosition.Remove(0, 1);
            else
                outputValue = rawPosition;
            int chInt;
            if (!int.TryParse(outputValue, out chInt))
                return string.Empty;
            if (chInt < 0 || chInt > 16)
                return string.Empty;
            return outputValue;
        }

        #endregion Methods
    }
}
