/*
 * Receive payload: the base keeps the decoded command, and Parameters keeps the space-split tokens
 * after the code, or null when the frame had none.
 */
using Belrador.MVVM.Events;
using ZenoLogger.Enums;

namespace ZenoLogger.Events
{
    public class DataLoggerCommandReceivedEventArgs : GenericChangedEventArgs<ZenoLoggerCommand>
    {
        #region Constructors

        public DataLoggerCommandReceivedEventArgs()
            : base()
        {
        }

        public DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand value, string[] parameters, string propertyName = null, object sender = null)
            : base(value, propertyName, sender)
        {
            Parameters = parameters;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Order follows the frame, so index 0 is the first parameter; DataLoggerStopSampleHelper
        /// reads the channel there.
        /// </summary>
        public string[] Parameters { get; private set; }

        #endregion Properties
    }
}
