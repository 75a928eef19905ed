/*
 * Prism event published for each received frame with a valid checksum, carrying the decoded
 * command and its parameters.
 */
using Prism.Events;

namespace ZenoLogger.Events
{
    public class DataLoggerCommandReceivedEvent : PubSubEvent<DataLoggerCommandReceivedEventArgs>
    {
    }
}
