/*
 * Reply kind for a received frame; GetResponseType chooses one of the last three.
 */
namespace ZenoLogger.Enums
{
    internal enum ResponseType
    {
        None,
        InvalidCheckSum,
        InvalidCommand,
        Normal
    }
}
