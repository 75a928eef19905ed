/*
 * Finish payload: the base keeps the command and Parameters keeps the result text.
 * ZenoLoggerCommunication sends that text as the reply for asynchronous commands, while
 * DataLoggerStopSampleHelper compares it with its channel filter.
 */
using Belrador.MVVM.Events;
using ZenoLogger.Enums;

namespace ZenoLogger.Events
{
    /// <summary>
    /// Class to manage the event arguments for the RemoteFinishCommand
    /// </summary>
    public class DataLoggerCommandFinishedEventArgs : GenericChangedEventArgs<ZenoLoggerCommand>
    {
        #region Constructors

        public DataLoggerCommandFinishedEventArgs()
            : base()
        {
        }

        public DataLoggerCommandFinishedEventArgs(ZenoLoggerCommand value, string parameters, string propertyName = null, object sender = null)
            : base(value, propertyName, sender)
        {
            Parameters = parameters;
        }

        #endregion Constructors

        #region Properties

        public string Parameters { get; private set; }

        #endregion Properties
    }
}
