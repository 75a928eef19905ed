/*
 * Labels written into diagnostic strings in place of frame bytes and checksum bytes that have no
 * printable form.
 */
namespace ZenoLogger.Constants
{
    internal static class StringConstants
    {
        #region Fields

        internal const string CARRIAGE_RETURN = "CR";
        internal const string CHECK_SUM = "CS";
        internal const string SPACE = "SP";
        internal const string START_OF_HEADER = "SH";

        #endregion Fields
    }
}
