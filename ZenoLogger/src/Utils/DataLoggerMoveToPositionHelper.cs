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
  /// Holds a pending rotary valve move for one channel until a finished event carrying this filter
  /// clears it.
  /// </summary>
  public sealed class DataLoggerMoveToPositionHelper : EventAggregatorBindableBase
  {
    #region Public Constructors

    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="eventAggregator"></param>
    public DataLoggerMoveToPositionHelper( IEventAggregator eventAggregator, string filter )
      : base( eventAggregator )
    {
      _Filter = filter;

      // Ensure Diagnostics publishing has started
      _DiagnosticsPublisher = new RemoteSerialCommandDiagnosticsPublisher( EventAggregator );
      _DiagnosticsPublisher.StartPublishing( _DiagnosticsData );

      SubscribeToDataLoggerCommandReceived();
      SubscribeToDataLoggerCommandFinished();
    }//DataLoggerMoveToPositionHelper
    #endregion Public Constructors

    #region Public Methods

    /// <summary>
    /// The property name is spelled "Postion", and that spelling is what change notifications
    /// report.
    /// </summary>
    public bool IsMoveToPostionRequested
    {
      get
      {
        return _IsMoveToPositionRequested;
      }
      private set
      {
        SetProperty<bool>( ref _IsMoveToPositionRequested, value, nameof( IsMoveToPostionRequested ) );
      }
    }

    /// <summary>
    /// Is Setting Port (used for RotaryValve internal use)
    /// 
    /// If the thread main thread, or some other, determines it would like to set the
    /// current port position (typically the case when the system is initializing) it can
    /// do so by overriding this setting with the Set Port command.
    /// 
    /// Rollback to "normal" operation is accomplished by reseting it back to the 
    /// raw command of IsMoveToPostionRequested. Setting IsSettingPort back to false will
    /// reset this maintenance type function.
    /// </summary>
    public bool IsSettingPort { get; private set; }

    /// <summary>
    /// Port Position
    /// </summary>
    public string PortPosition { get; private set; }

    /// <summary>
    /// There is no public way to clear this. Only a MoveToPosition finished event carrying this
    /// filter resets it.
    /// </summary>
    public void EnableIsSettingPort()
    {
      IsSettingPort = true;
    }//EnableIsSettingPort
    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Wire up incoming event handler.
    /// </summary>
    /// <param name="e"></param>
    private void OnDataLoggerCommandFinishedCallBack( DataLoggerCommandFinishedEventArgs e )
    {
      if ( e.Value != ZenoLoggerCommand.MoveToPosition )
        return;

      // The finished parameters carry only the filter text, so a finished event for the other
      // channel leaves this request pending.
      if ( string.IsNullOrWhiteSpace( e.Parameters ) )
        return;

      // We only support the ability for queues to send back their filter value
      string filter = ( string )e.Parameters;

      if ( string.IsNullOrWhiteSpace( filter ) )
        return;

      // Does the filter match
      if ( filter != _Filter )
        return;

      // Both flags are cleared together, so a finished move also ends a port-setting override.
      IsMoveToPostionRequested = false;
      IsSettingPort = false;
    }//OnDataLoggerCommandFinishedCallBack

    /// <summary>
    /// Wire up incoming event handler.
    /// </summary>
    /// <param name="e"></param>
    private void OnDataLoggerCommandReceivedCallBack( DataLoggerCommandReceivedEventArgs e )
    {
      if ( e.Value != ZenoLoggerCommand.MoveToPosition )
        return;

      if ( e.Parameters == null )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request to move rotary valve position received at {0}", DateTime.Now.ToString() );
        _DiagnosticsData.ErrorMessage = "No command parameters provided, ignoring command";

        // Parameters must be aviailable
        return;
      }

      // Channel is always first parameter,  supposed to have a value of either 1 or 2.
      string channelParameter = DataLoggerCommandParser.GetChannelParameter( e.Parameters, 0 );
      // The channel is read from index 0 directly, while POSITION_INDEX names index 1.
      if ( !( channelParameter == "1" || channelParameter == "2" ) )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request to move rotary valve position received at {0}", DateTime.Now.ToString() );
        _DiagnosticsData.ErrorMessage = string.Format( "Invalid channel parameter value of {0}.  Channel value must be 1 or 2.", e.Parameters[ 0 ] );

        // Invalid command
        return;
      }

      // Only process our channel filtered commands
      if ( channelParameter != _Filter )
        return;

      // Get port position parameter; a command carrying only the channel has none and is refused below.
      bool hasPortPosParameter = e.Parameters.Length > POSITION_INDEX;
      string portPosParameter = hasPortPosParameter ? DataLoggerCommandParser.GetPortPositionParameter( e.Parameters, POSITION_INDEX ) : string.Empty;

      // Validate parameter
      bool isPortPosParameterValid = false;
      int portPos;
      isPortPosParameterValid = Int32.TryParse( portPosParameter, out portPos );

      if ( isPortPosParameterValid )
      {
        // Ports 0 through 16 inclusive are accepted.
        if ( portPos < 0 )
          isPortPosParameterValid = false;

        if ( portPos > 16 )
          isPortPosParameterValid = false;
      }

      if ( !isPortPosParameterValid )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request for channel {0} to move rotary valve received at {1}", channelParameter, DateTime.Now.ToString() );
        // The position as sent is reported, empty if only the channel was sent.
        _DiagnosticsData.ErrorMessage = string.Format( "Invalid position parameter value of {0}.  Port position must have a value from 0 to 16.", hasPortPosParameter ? e.Parameters[ POSITION_INDEX ] : string.Empty );

        // Invalid command
        return;
      }

      // Set status in diagnostics publishing
      _DiagnosticsData.StatusMessage = string.Format( "Request for channel {0} move to position {1} received at {2}", channelParameter, portPosParameter, DateTime.Now.ToString() );
      _DiagnosticsData.ErrorMessage = string.Empty;

      // Set port position string
      PortPosition = portPosParameter;

      // Set move to position requested flag
      IsMoveToPostionRequested = true;
    }//OnDataLoggerCommandReceivedCallBack

    /// <summary>
    /// Wire up for finish commands.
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
    /// IsMoveToPositionRequested
    /// </summary>
    private bool _IsMoveToPositionRequested = false;

    /// <summary>
    /// CHANNEL_PARAMETER_POSITION
    /// </summary>
    private const System.Int32 CHANNEL_INDEX = 0;

    /// <summary>
    /// PORT_POSITION_PARAMETER_POSITION
    /// </summary>
    private const System.Int32 POSITION_INDEX = 1;

    #endregion Private Data
  }//DataLoggerMoveToPositionHelper
}//ZenoLogger.Utils
