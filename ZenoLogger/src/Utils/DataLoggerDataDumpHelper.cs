using System;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Extensions;

namespace ZenoLogger.Utils
{
  /// <summary>
  /// Marks a 500 request so that the logger service can later supply the payload to SendDataDump.
  /// Requests carry no channel, so no filtering is done.
  /// </summary>
  public sealed class DataLoggerDataDumpHelper : EventAggregatorBindableBase
  {
    #region Public Constructors

    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="eventAggregator"></param>
    public DataLoggerDataDumpHelper( IEventAggregator eventAggregator )
      : base( eventAggregator )
    {
      SubscribeToDataLoggerCommandReceived();
    }//DataLoggerDataDumpHelper

    #endregion Public Constructors

    #region Public Methods

    public bool IsDataDumpRequested
    {
      get { return _IsDataDumpRequested; }
      private set { SetProperty<bool>( ref _IsDataDumpRequested, value, nameof( IsDataDumpRequested ) ); }
    }

    /// <summary>
    /// Send DataDump
    /// </summary>
    /// <param name="payload"></param>
    public void SendDataDump( string payload )
    {
      // Re-entry guard only, with no locking between threads.
      if ( _IsWorking )
        return;

      // Stash flag indicated that we are working
      _IsWorking = true;

      // Example: payload "abc" gives ".500 abc !". A null payload leaves an empty field.
      string dataDump = string.Format( ".{0} {1} !", ZenoLoggerCommand.DataDump.ConvertCommandCodeToString(), payload );

      // Raise command finished event
      RaiseDataDumpCommandFinished( dataDump );

      // Reset data dump requested flag
      IsDataDumpRequested = false;

      // Flag that we are no longer working
      _IsWorking = false;
    }//SendDataDump

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Wire up incoming event handler.
    /// </summary>
    /// <param name="e"></param>
    private void OnDataLoggerCommandReceivedCallBack( DataLoggerCommandReceivedEventArgs e )
    {
      if ( e.Value != ZenoLoggerCommand.DataDump )
        return;

      // Parameters are ignored, and repeated requests before the reply collapse into a single
      // dump.
      IsDataDumpRequested = true;
    }//OnDataLoggerCommandReceivedCallBack

    /// <summary>
    /// Not used as a real subscribed callback, however we do use events to tell the
    /// data logger service that an external request has finished.
    /// </summary>
    /// <param name="payLoad"></param>
    private void RaiseDataDumpCommandFinished( string payLoad )
    {
      if ( EventAggregator != null )
      {
        // Raise service command finished event
        EventAggregator
          .GetEvent<DataLoggerCommandFinishedEvent>()
          .Publish( new DataLoggerCommandFinishedEventArgs(
            ZenoLoggerCommand.DataDump,
            payLoad ) );
      }
    }//RaiseDataDumpCommandFinished

    /// <summary>
    /// Wire up for incoming command requests.
    /// </summary>
    private void SubscribeToDataLoggerCommandReceived()
    {
      if ( EventAggregator != null )
      {
        // Subscribe to DataLoggerCommandReceived event
        EventAggregator
          .GetEvent<DataLoggerCommandReceivedEvent>()
          .Subscribe( OnDataLoggerCommandReceivedCallBack );
      }
    }//SubscribeToDataLoggerCommandReceived

    #endregion Private Methods

    #region Private Data

    /// <summary>
    /// IsDataDumpRequested
    /// </summary>
    private bool _IsDataDumpRequested = false;

    /// <summary>
    /// IsWorking
    /// </summary>
    private bool _IsWorking = false;

    #endregion Private Data
  }//DataLoggerDataDumpHelper
}//namespace ZenoLogger.Utils
