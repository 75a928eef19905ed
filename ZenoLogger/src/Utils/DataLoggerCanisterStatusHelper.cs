using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Extensions;
using ZenoLogger.Models;

namespace ZenoLogger.Utils
{
  /// <summary>
  /// This is a filtered classed, therefore it parses the filter string to see if
  /// either channel 1 or channel 2 were requested.  This helper class returns a 
  /// compiled canister status string based upon the requested channel.
  /// 
  /// This command is considered asynchronous, since a status request cannot be 
  /// injected into the command stream once a sample run has started. This means we 
  /// cannot wait for the command to finish in order to return a successful string.  
  /// The action to retrieve the status must be delayed until the next minute cycle 
  /// in the data logger.
  /// </summary>
  public sealed class DataLoggerCanisterStatusHelper : EventAggregatorBindableBase
  {
    #region Public Constructors

    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="eventAggregator"></param>
    public DataLoggerCanisterStatusHelper( IEventAggregator eventAggregator, string filter )
      : base( eventAggregator )
    {
      // The filter is a channel number as text, "1" or "2", and is compared with the channel
      // parameter of incoming commands.
      _Filter = filter;

      // Ensure Diagnostics publishing has started
      _DiagnosticsPublisher = new RemoteSerialCommandDiagnosticsPublisher( EventAggregator );
      // Each helper owns its own diagnostics data object, and the publisher is started on that
      // object.
      _DiagnosticsPublisher.StartPublishing( _DiagnosticsData );

      // Subscribing in the constructor means the helper reacts to commands for as long as the
      // event aggregator holds the subscription.
      SubscribeToDataLoggerCommandReceived();
    }//DataLoggerCanisterStatusHelper

    #endregion Public Constructors

    #region Public Methods

    /// <summary>
    /// Set by a matching 402 request and cleared only after SendCanisterStatus has published a
    /// reply.
    /// </summary>
    public bool IsCanisterStatusRequested
    {
      get { return _IsCanisterStatusRequested; }
      private set { SetProperty<bool>( ref _IsCanisterStatusRequested, value, nameof( IsCanisterStatusRequested ) ); }
    }

    /// <summary>
    /// Return a canister status string based upon requested filter.
    /// 
    ///  
    /// Retrieves the start time date/time if set (HH:mm:ss MM/dd/yy)
    /// Retrieves the position number in the field format "NV" or 02)
    /// Retrieves the pressure in the format (00.0) or BLNK
    /// Retrieves the flow rate in the format (XXXX, XX.X, X.XX) or BLNK
    /// Retrieves the duration in minutes (0000) or BLNK
    /// Retrieves the time remaining in minutes (0000) or BLNK
    /// 
    /// Examples:
    /// 
    /// No Sample Running:
    /// .402 1 No Running Sample 02 BLNK BLNK BLNK BLNK !
    /// 
    /// Sampling
    /// .402 1 03:53:00 02/02/17 02 05.0 10.0 0030 0025 !
    /// 
    /// </summary>
    /// <param name="parameters"></param>
    public void SendCanisterStatus( CanisterStatusParameters parameters )
    {
      // This guards re-entry from the same thread only. It is a plain bool and gives no locking
      // between threads.
      if ( _IsWorking )
        return;

      // Stash flag indicated that we are working
      _IsWorking = true;

      // The reply echoes this helper's filter as the channel, not the channel value the request
      // carried.
      string channelNumber = _Filter;

      string startTime = string.Empty;
      string position = string.Empty;
      string pressure = string.Empty;
      string flowRate = string.Empty;
      string duration = string.Empty;
      string timeRemaining = string.Empty;

      startTime = GetStartTimeString( parameters.StartTime );
      position = GetPositionString( parameters.UsesRotaryValve, parameters.Position );
      pressure = GetPressureString( parameters.Pressure );
      flowRate = FormatFlowRateString( parameters.FlowRate );
      duration = GetDurationString( parameters.DurationMinutes );
      // Each field falls back to BLNK or NV on its own, so a reply always has eight fields.
      timeRemaining = GetTimeRemainingStatusString( parameters.EndTime );
      // Example: ".402 1 03:53:00 02/02/17 02 05.0 10.0 0030 0025 !".
      string canisterStatus = string.Format( ".{0} {1} {2} {3} {4} {5} {6} {7} !",
        ZenoLoggerCommand.CanisterStatus.ConvertCommandCodeToString(),
        channelNumber,
        startTime,
        position,
        pressure,
        flowRate,
        duration,
        timeRemaining );

      // Set finished status in diagnostics publishing
      _DiagnosticsData.StatusMessage = string.Format( "Channel {0} status sent", _Filter );

      // Raise command finished event
      RaiseCanisterStatusCommandFinished( canisterStatus );

      // Reset canister status requested flag
      IsCanisterStatusRequested = false;

      // Flag that we are no longer working
      _IsWorking = false;
    }//SendCanisterStatus

    /// <summary>
    /// Send Not Sampling Status
    /// </summary>
    /// <param name="pressure"></param>
    /// <param name="usesRotaryValve"></param>
    /// <param name="position"></param>
    public void SendNotSamplingCanisterStatus( double pressure, bool usesRotaryValve, string position = null )
    {
      // Null start and end times give "No Running Sample" and BLNK, and a duration of 0 gives
      // BLNK.
      CanisterStatusParameters parameters = new CanisterStatusParameters()
      {
        DurationMinutes = 0,
        EndTime = null,
        FlowRate = null,
        Position = position,
        Pressure = pressure,
        StartTime = null,
        UsesRotaryValve = usesRotaryValve
      };

      SendCanisterStatus( parameters );
    }//SendNotSamplingCanisterStatus

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Format Flow Rate String
    /// 
    /// Flow Rate String may be empty if a Sample is not finished, or not started at all.
    /// Therefore, we need to test for these cases and return to the caller a BLNK string
    /// in these cases.
    /// </summary>
    /// <param name="flowRate"></param>
    /// <returns></returns>
    private string FormatFlowRateString( string flowRate )
    {
      // Width depends on magnitude: 5 gives "5.00", 12.34 gives "12.3", 250 gives "0250", and 9999
      // or more gives "9999".
      if ( string.IsNullOrWhiteSpace( flowRate ) )
        return "BLNK";

      double value = 0;

      // Parsing uses the current culture, so the decimal separator must match the system locale.
      if ( !double.TryParse( flowRate, out value ) )
        return "BLNK";

      // Zero, negative and non-numeric values all report BLNK, so they cannot be told apart in the
      // reply.
      if ( value <= 0 )
        return "BLNK";

      // Values just under a threshold can round up to a wider text, for example 9.999 gives
      // "10.00".
      if ( value < 10.0 )
        return value.ToString( "0.00" );

      if ( value < 100.0 )
        return value.ToString( "00.0" );

      if ( value < 9999 )
        return Math.Round( value ).ToString( "0000" );

      return "9999";
    }//FormatFlowRateString

    /// <summary>
    /// Get Duration String
    /// 
    /// Returns the duration in minutes as a string in the format (0000),
    /// or BLNK if the duration is not positive.
    /// </summary>
    /// <param name="durationMinutes"></param>
    /// <returns></returns>
    private string GetDurationString( double durationMinutes )
    {
      try
      {
        // Convert.ToInt32 rounds to even, so 0.5 becomes 0 and gives BLNK. NaN or out-of-range
        // values throw and give BLNK.
        int duration = Convert.ToInt32( durationMinutes );

        if ( duration <= 0 )
          return "BLNK";

        // Example: 30 gives "0030". Values of 10000 or more give five digits.
        return duration.ToString( "D4" );
      }
      catch { }

      // Not Known Condition
      return "BLNK";
    }//GetDurationString

    /// <summary>
    /// Get position string.
    /// </summary>
    /// <param name="usesRotaryValve"></param>
    /// <param name="positionAsString"></param>
    /// <returns></returns>
    private string GetPositionString( bool usesRotaryValve, string positionAsString = null )
    {
      // Not using rotary valve, return NV
      if ( !usesRotaryValve || string.IsNullOrWhiteSpace( positionAsString ) )
        return "NV";

      try
      {
        int position = 0;
        // Example: "2" gives "02". A non-numeric position gives NV, the same as having no rotary
        // valve.
        if ( int.TryParse( positionAsString, out position ) )
        {
          return position.ToString( "D2" );
        }
      }
      catch { }

      // Not Known Condition
      return "NV";
    }//GetPositionString

    /// <summary>
    /// Get Pressure String
    /// 
    /// </summary>
    /// <param name="pressure"></param>
    /// <returns></returns>
    private string GetPressureString( double pressure )
    {
      // Example: 5 gives "05.0". Zero or negative pressure reports BLNK.
      if ( pressure <= 0 )
        return "BLNK";

      return pressure.ToString( "00.0" );
    }//GetPressureString

    /// <summary>
    /// Get Start Time String
    /// 
    /// If the start date/time within a list of running samples is not set, we assume
    /// we are not currently sampling, and we therefore return the text "No Running Sample" 
    /// as the start string.
    /// </summary>
    /// <param name="startTime"></param>
    /// <returns></returns>
    private string GetStartTimeString( DateTime? startTime )
    {
      if ( !startTime.HasValue )
        return "No Running Sample";

      // The format matches the one SetTime accepts, but it uses current-culture separators.
      return startTime.Value.ToString( "HH:mm:ss MM/dd/yy" );
    }//GetStartTimeString

    /// <summary>
    /// Get Time Remaining String
    /// 
    /// If the end date/time within a list of running samples is not set, we assume
    /// we are not currently sampling, and we therefore return BLNK as the remaining time string
    /// otherwise, return the remaining time as a string in the format (0000)
    /// </summary>
    /// <param name="endTime"></param>
    /// <returns></returns>
    private string GetTimeRemainingStatusString( DateTime? endTime )
    {
      if ( !endTime.HasValue )
        return "BLNK";

      try
      {
        DateTime end = endTime.Value;
        // This uses local time. A past end time gives a negative count, for example "-005".
        TimeSpan timeRemaining = end.Subtract( DateTime.Now );

        double minutes = Math.Round( timeRemaining.TotalMinutes );

        return Convert.ToInt32( minutes ).ToString( "D4" );
      }
      catch { }

      // Not Known Condition
      return "BLNK";
    }//GetTimeRemainingStatusString

    /// <summary>
    /// Wire up incoming event handler.
    /// </summary>
    /// <param name="e"></param>
    private void OnDataLoggerCommandReceivedCallBack( DataLoggerCommandReceivedEventArgs e )
    {
      // Every helper receives every command, so each one filters by its own command code first.
      if ( e.Value != ZenoLoggerCommand.CanisterStatus )
        return;

      if ( e.Parameters == null )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request for channel status received at {0}", DateTime.Now.ToString() );
        _DiagnosticsData.ErrorMessage = "No command parameters provided, ignoring command";

        // Parameters must be aviailable
        return;
      }

      // Channel is always first parameter, supposed to have a value of either 1 or 2.
      string channelParameter = DataLoggerCommandParser.GetChannelParameter( e.Parameters, 0 );
      // Anything but "1" or "2" is rejected with a diagnostic, even before the filter check.
      if ( !( channelParameter == "1" || channelParameter == "2" ) )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request for channel status received at {0}", DateTime.Now.ToString() );
        _DiagnosticsData.ErrorMessage = string.Format( "Invalid channel parameter value of {0}.  Channel value must be 1 or 2.", e.Parameters[ 0 ] );

        // Invalid command
        return;
      }

      // Does the channel number match the filter
      if ( channelParameter != _Filter )
        return;

      // Set status in diagnostics publishing
      _DiagnosticsData.StatusMessage = string.Format( "Request for channel {0} status received at {1}", channelParameter, DateTime.Now.ToString() );
      _DiagnosticsData.ErrorMessage = string.Empty;

      // Set flag to true, data Logger Service will process status request the 
      // next time its cycle runs through the pass tick method.
      IsCanisterStatusRequested = true;
    }//OnDataLoggerCommandReceivedCallBack

    /// <summary>
    /// Not used as a real subscribed callback, however we do use events to tell the
    /// data logger service that an external request has finished.
    /// </summary>
    /// <param name="canisterStatus"></param>
    private void RaiseCanisterStatusCommandFinished( string canisterStatus )
    {
      if ( EventAggregator != null )
      {
        // Raise service command finished event
        EventAggregator
          .GetEvent<DataLoggerCommandFinishedEvent>()
          .Publish( new DataLoggerCommandFinishedEventArgs(
            ZenoLoggerCommand.CanisterStatus,
            canisterStatus ) );
      }
    }//RaiseCanisterStatusCommandFinished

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

    ///<summary>
    ///Filter
    ///</summary>
    private string _Filter = null;

    /// <summary>
    /// DiagnosticsData
    /// </summary>
    private RemoteSerialCommandDiagnosticsData _DiagnosticsData = new RemoteSerialCommandDiagnosticsData();

    /// <summary>
    /// DiagnosticsPublisher
    /// </summary>
    private RemoteSerialCommandDiagnosticsPublisher _DiagnosticsPublisher;

    /// <summary>
    /// CanisterStatus
    /// </summary>
    private bool _IsCanisterStatusRequested = false;

    /// <summary>
    /// IsWorking
    /// </summary>
    private bool _IsWorking = false;

    /// <summary>
    /// Filter Index
    /// </summary>
    private const int CHANNEL_INDEX = 0;
    #endregion Private Data
  }//DataLoggerCanisterStatusHelper
}//namespace ZenoLogger.Utils
