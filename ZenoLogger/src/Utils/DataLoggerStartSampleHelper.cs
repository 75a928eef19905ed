using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Models;

namespace ZenoLogger.Utils
{
  /// <summary>
  /// Holds a pending remote start for one channel. The parameter order is flush, channel, duration.
  /// </summary>
  public sealed class DataLoggerStartSampleHelper : EventAggregatorBindableBase
  {
    #region Public Constructors

    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="eventAggregator"></param>
    public DataLoggerStartSampleHelper( IEventAggregator eventAggregator, string filter )
      : base( eventAggregator )
    {
      _Filter = filter;

      // Ensure Diagnostics publishing has started
      _DiagnosticsPublisher = new RemoteSerialCommandDiagnosticsPublisher( EventAggregator );
      _DiagnosticsPublisher.StartPublishing( _DiagnosticsData );

      SubscribeToDataLoggerCommandReceived();
      SubscribeToDataLoggerCommandFinished();
    }//DataLoggerStartSampleHelper
    #endregion Public Constructors

    #region Public Methods

    public double FlushDurationMinutes { get; private set; }

    /// <summary>
    /// RemoteStart
    /// </summary>
    public bool IsRemoteStartRequested { get; private set; }

    /// <summary>
    /// SampleDurationMinutes
    /// </summary>
    public double SampleDurationMinutes { get; private set; }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Get Flush Duration Minutes form parameters
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    private double GetFlushDurationMinutes( string[] parameters )
    {
      double value;
      // A missing index throws. Unparsable values become 0 minutes.
      if ( double.TryParse( parameters[ FLUSH_INDEX ], out value ) )
        return value;

      return 0;
    }//GetFlushDurationMinutes

    /// <summary>
    /// Get Sample Duration from parameters
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    private double GetSampleDurationMinutes( string[] parameters )
    {
      double value;
      // A missing duration reads as 0 minutes, like an unparsable one.
      if ( parameters.Length > DURATION_INDEX && double.TryParse( parameters[ DURATION_INDEX ], out value ) )
        return value;

      return 0;
    }//GetSampleDurationMinutes

    /// <summary>
    /// Wire up incoming event handler.
    /// </summary>
    /// <param name="e"></param>
    private void OnDataLoggerCommandFinishedCallBack( DataLoggerCommandFinishedEventArgs e )
    {
      if ( e.Value != ZenoLoggerCommand.StartSample )
        return;

      // Finished events for this command carry only the filter text, which must match the filter
      // to clear the request.
      if ( string.IsNullOrWhiteSpace( e.Parameters ) )
        return;

      // We only support the ability for queues to send back their filter value
      string filter = ( string ) e.Parameters;

      if ( string.IsNullOrWhiteSpace( filter ) )
        return;

      // Does the filter match
      if ( filter != _Filter )
        return;

      FlushDurationMinutes = 0;
      SampleDurationMinutes = 0;
      IsRemoteStartRequested = false;
    }//OnDataLoggerCommandFinishedCallBack

    /// <summary>
    /// Wire up incoming event handler.
    /// </summary>
    /// <param name="e"></param>
    private void OnDataLoggerCommandReceivedCallBack( DataLoggerCommandReceivedEventArgs e )
    {
      if ( e.Value != ZenoLoggerCommand.StartSample )
        return;

      if ( e.Parameters == null )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request to start sample received at {0}", DateTime.Now.ToString() );
        _DiagnosticsData.ErrorMessage = "No command parameters provided, ignoring command";

        // Parameters must be aviailable
        return;
      }

      // A command carrying only one parameter has no channel.
      bool hasChannelParameter = e.Parameters.Length > CHANNEL_INDEX;
      string channelParameter = hasChannelParameter ? DataLoggerCommandParser.GetChannelParameter( e.Parameters, CHANNEL_INDEX ) : string.Empty;
      // Unlike the other helpers, the channel is at index 1 here, after the flush duration.
      if ( !( channelParameter == "1" || channelParameter == "2" ) )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request to start sample received at {0}", DateTime.Now.ToString() );
        // The channel as sent is reported, empty if only one parameter was sent. A first-position
        // channel would be read as the flush time.
        _DiagnosticsData.ErrorMessage = string.Format( "Invalid channel parameter value of {0}.  Channel value must be 1 or 2.", hasChannelParameter ? e.Parameters[ CHANNEL_INDEX ] : string.Empty );

        // Invalid command
        return;
      }

      // Does the channel number match the filter
      if ( channelParameter != _Filter )
        return;

      // Set status in diagnostics publishing; a missing duration is shown empty and sampling then
      // uses the channel's default duration.
      _DiagnosticsData.StatusMessage = string.Format( "Request to start sample channel {0}, Duration {1} mins, Flush for {2} mins received at {3}", channelParameter, e.Parameters.Length > DURATION_INDEX ? e.Parameters[ DURATION_INDEX ] : string.Empty, e.Parameters[ FLUSH_INDEX ], DateTime.Now.ToString() );
      _DiagnosticsData.ErrorMessage = string.Empty;

      // Set sample parameters
      SetSampleParameters( e.Parameters );

      // Ready to start sampling, set info for data logger service
      IsRemoteStartRequested = true;
    }//OnDataLoggerCommandReceivedCallBack

    /// <summary>
    /// Set Sample Parameters
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    private void SetSampleParameters( string[] parameters )
    {
      // Parameters should be obtained from events
      FlushDurationMinutes = GetFlushDurationMinutes( parameters );
      SampleDurationMinutes = GetSampleDurationMinutes( parameters );
    }//SetSampleParameters

    /// <summary>
    /// Wire up for finishing commands.
    /// </summary>
    private void SubscribeToDataLoggerCommandFinished()
    {
      if ( EventAggregator != null )
      {
        // Subscribe to DataLoggerCommandFinished event
        EventAggregator
          .GetEvent<DataLoggerCommandFinishedEvent>()
          .Subscribe( OnDataLoggerCommandFinishedCallBack );
      }
    }//SubscribeToDataLoggerCommandFinished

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
    /// DiagnosticsData
    /// </summary>
    private RemoteSerialCommandDiagnosticsData _DiagnosticsData = new RemoteSerialCommandDiagnosticsData();

    /// <summary>
    /// DiagnosticsPublisher
    /// </summary>
    private RemoteSerialCommandDiagnosticsPublisher _DiagnosticsPublisher;

    ///<summary>
    ///Filter
    ///</summary>
    private string _Filter = null;

    /// <summary>
    /// CHANNEL_INDEX
    /// </summary>
    private const System.Int32 CHANNEL_INDEX = 1;

    /// <summary>
    /// FLUSH_INDEX
    /// </summary>
    private const System.Int32 FLUSH_INDEX = 0;

    /// <summary>
    /// DURATION_INDEX
    /// </summary>
    private const System.Int32 DURATION_INDEX = 2;

    #endregion Private Data
  }//DataLoggerStartSampleHelper
}//ZenoLogger.Utils
