/*
 * Prism event published when a command's handling ends, carrying the command and a text result.
 */
using Prism.Events;

namespace ZenoLogger.Events
{
    public class DataLoggerCommandFinishedEvent : PubSubEvent<DataLoggerCommandFinishedEventArgs>
    {
    }
}
