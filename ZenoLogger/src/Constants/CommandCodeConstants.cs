/*
 * Pairs each remote command code in string and integer form. The three-digit strings match the
 * three characters that follow the start marker of a received message, and each string must stay
 * equal to its integer twin.
 */
namespace ZenoLogger.Constants
{
    internal static class CommandCodeConstants
    {
        #region Fields

        internal const string MOVE_TO_POSITION_STRING = "403";
        internal const string SET_TIME_STRING = "352";
        internal const string START_SAMPLE_STRING = "400";
        internal const string STATUS_STRING = "402";
        internal const string STOP_SAMPLE_STRING = "401";
        internal const string DATA_DUMP_STRING = "500";
        internal const int MOVE_TO_POSITION_INT = 403;
        internal const int SET_TIME_INT = 352;
        internal const int START_SAMPLE_INT = 400;
        internal const int STATUS_INT = 402;
        internal const int STOP_SAMPLE_INT = 401;
        internal const int DATA_DUMP_INT = 500;

        #endregion Fields
    }
}
