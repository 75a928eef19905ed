/*
 * Delegates for board data events, passing a sender and a timestamp.
 */
using System;

namespace Belrador.SLX.Events.Handlers
{
    public delegate void DataProcessedEventHandler(object sender, DateTime timeStamp);

    public delegate void DataReceivedEventHandler(object sender, DateTime timeStamp);
}
