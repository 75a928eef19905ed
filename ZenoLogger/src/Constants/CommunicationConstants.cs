/*
 * Framing and timing values for the serial link. A received frame is START_BYTE, then text opening
 * with '.' and a three-digit code, then '!', two checksum bytes and TERM_BYTE.
 */
namespace ZenoLogger.Constants
{
    internal static class CommunicationConstants
    {
        #region Fields

        internal const int COMMUNICATION_INTERVAL_MS = 4000;
        internal const int DOT_COMMAND_LENGTH = 3;
        /// <summary>
        /// Must stay the byte value of END_OF_MESSAGE_CHAR.
        /// </summary>
        internal const byte END_OF_MESSAGE_BYTE = 33;
        internal const char END_OF_MESSAGE_CHAR = '!';
        internal const char INVALID_CHECKSUM_CHAR = '?';
        internal const int MAX_STATUS_REPLY_WAIT_ATTEMPTS = 5;
        internal const int MINIMUM_BYTES_TO_READ = 6;
        internal const byte START_BYTE = 1;
        internal const byte SPACE_BYTE = 32;
        internal const byte START_OF_MESSAGE_BYTE = 46;
        internal const char START_OF_MESSAGE_CHAR = '.';
        internal const byte TERM_BYTE = 13;

        #endregion Fields
    }
}
