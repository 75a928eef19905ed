/*
 * Declares three Prism events: communication, data processed and data received. Each args class
 * pairs one flag for all boards with the per-board component args. They derive from plain
 * EventArgs, so there is no BoardNumber or PropertyName at the top level.
 */
using System;
using System.Collections.Generic;

using Prism.Events;

namespace Belrador.SLX.Events
{
    // Published by the MultiUnicard aggregates: Value holds for all boards, Items per board.

    public class MultiUnicardCommunicationEvent : PubSubEvent<MultiUnicardCommunicationEventArgs>
    { }

    public class MultiUnicardCommunicationEventArgs : EventArgs
    {
        /// <summary>
        /// The caller's list is stored by reference, so later changes to it show through Items, and
        /// null is accepted.
        /// </summary>
        public MultiUnicardCommunicationEventArgs(bool isCommunicating, List<UnicardCommunicationEventArgs> items)
        {
            Value = isCommunicating;
            Items = items;
        }

        /// <summary>
        /// Taken as given, since nothing here derives it from Items, so the two can disagree.
        /// </summary>
        public bool Value { get; }

        public List<UnicardCommunicationEventArgs> Items { get; }
    }

    public class MultiUnicardDataProcessedEvent : PubSubEvent<MultiUnicardDataProcessedEventArgs>
    { }

    public class MultiUnicardDataProcessedEventArgs : EventArgs
    {
        public MultiUnicardDataProcessedEventArgs(bool isDataProcessed, List<DataProcessedEventArgs> items)
        {
            Value = isDataProcessed;
            Items = items;
        }

        public bool Value { get; }

        public List<DataProcessedEventArgs> Items { get; }
    }

    public class MultiUnicardDataReceivedEvent : PubSubEvent<MultiUnicardDataReceivedEventArgs>
    { }

    public class MultiUnicardDataReceivedEventArgs : EventArgs
    {
        public MultiUnicardDataReceivedEventArgs(bool isDataReceived, List<DataReceivedEventArgs> items)
        {
            Value = isDataReceived;
            Items = items;
        }

        public bool Value { get; }

        public List<DataReceivedEventArgs> Items { get; }
    }
}
