using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using System.Runtime.InteropServices;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Models;
using ZenoLogger.NativeMethods;

namespace ZenoLogger.Utils
{
  /// <summary>
  /// Handles 352 by setting the local system clock from the command's time and date parameters. No
  /// reply is raised.
  /// </summary>
  public sealed class DataLoggerSetTimeHelper : EventAggregatorBindableBase
  {
    #region Public Constructors

    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="eventAggregator"></param>
    public DataLoggerSetTimeHelper( IEventAggregator eventAggregator )
      : base( eventAggregator )
    {
      _DiagnosticsPublisher = new RemoteSerialCommandDiagnosticsPublisher( EventAggregator );
      _DiagnosticsPublisher.StartPublishing( _DiagnosticsData );

      SubscribeToDataLoggerCommandReceived();
    }//DataLoggerSetTimeHelper
    #endregion Public Constructors

    #region Private Methods

    /// <summary>
    /// Wire up incoming event handler.
    /// </summary>
    /// <param name="e"></param>
    private void OnDataLoggerCommandReceivedCallBack( DataLoggerCommandReceivedEventArgs e )
    {
      if ( e.Value != ZenoLoggerCommand.SetTime )
        return;

      if ( e.Parameters == null )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request to change time received at {0}", DateTime.Now.ToString() );
        _DiagnosticsData.ErrorMessage = "No command parameters provided, ignoring command";

        // Parameters must be aviailable
        return;
      }

      //  All parameters must be converted to date and time, otherwise return.
      if ( !ParseCommandParameterIntoSystemTime( e.Parameters ) )
      {
        // Set status in diagnostics publishing
        _DiagnosticsData.StatusMessage = string.Format( "Request to change time received at {0}", DateTime.Now.ToString() );
        // The parameters are shown as sent; a missing time or date is shown empty.
        _DiagnosticsData.ErrorMessage = string.Format( "Attempt to Set Time to {0} {1} has failed", e.Parameters.Length > TIME_INDEX ? e.Parameters[ TIME_INDEX ] : string.Empty, e.Parameters.Length > DATE_INDEX ? e.Parameters[ DATE_INDEX ] : string.Empty );

        // Invalid command
        return;
      }

      // Set status in diagnostics publishing
      _DiagnosticsData.StatusMessage = string.Format( "Time and Date set to {0} {1}", e.Parameters[ 0 ], e.Parameters[ 1 ] );
      _DiagnosticsData.ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Parse ZenoLoggerCommand SetTime parameters into two string arrays.
    /// 
    /// Expecting only to parameters: Time and Date
    /// Time should in format:     hh:mm:ss (24 hour)
    /// Date should in format:     mm/dd/YY
    /// 
    /// Valid Command would be:
    /// .352 05:30:00 11/01/16!
    /// </summary>
    /// <param name="commandParameters"></param>
    /// <returns></returns>
    private bool ParseCommandParameterIntoSystemTime( string[] commandParameters )
    {
      try
      {
        // The protocol's date and time have a fixed form, so they are parsed with the invariant
        // culture.
        System.Globalization.CultureInfo protocolCultureInfo = System.Globalization.CultureInfo.InvariantCulture;

        DateTime dateTime = DateTime.MinValue;
        // This uses a 24-hour clock and two-digit year. Example: "05:30:00 11/01/16" gives 5:30 on
        // 1 November 2016, in every locale.
        if ( !DateTime.TryParseExact( string.Format( "{0} {1}", commandParameters[ TIME_INDEX ], commandParameters[ DATE_INDEX ] ), "HH:mm:ss MM/dd/yy", protocolCultureInfo, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out dateTime ) )
        {
          // Set status in diagnostics publishing
          _DiagnosticsData.ErrorMessage = "Could not convert date and time parameters into a valid date and time. Format must be: hh:mm:ss MM/DD/YY";
          return false;
        }

        // Set the system date and time using the command date and time
        if ( !SetSystemDateAndTime( dateTime ) )
        {
          // Set status in diagnostics publishing
          _DiagnosticsData.ErrorMessage = string.Format( "Set Time error, unable to set the system time" );
          return false;
        }
      }
      catch ( Exception /*exception*/ )
      {
        // A missing parameter throws IndexOutOfRange here, which is reported as a failure.
        return false;
      }
      return true;
    }//ParseCommandParameterIntoSystemTime

    /// <summary>
    /// Set System Date and Time using Date Time.
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    private bool SetSystemDateAndTime( System.DateTime dateTime )
    {
      try
      {
        var sys = new Win32APICalls.SYSTEMTIME();
        sys.wYear = ( Int16 )dateTime.Year;
        sys.wMonth = ( Int16 )dateTime.Month;
        // SetLocalTime ignores wDayOfWeek, and the 16-bit casts fit every DateTime field.
        sys.wDayOfWeek = ( Int16 )dateTime.DayOfWeek;
        sys.wDay = ( Int16 )dateTime.Day;
        sys.wHour = ( Int16 )dateTime.Hour;
        sys.wMinute = ( Int16 )dateTime.Minute;
        sys.wSecond = ( Int16 )dateTime.Second;
        sys.wMillisecond = ( Int16 )dateTime.Millisecond;

        // SetLocalTime usually needs the system-time privilege, and it fails without it.
        if ( !Win32APICalls.SetLocalTime( ref sys ) )
          throw new System.ComponentModel.Win32Exception( Marshal.GetLastWin32Error() );

        return true;
      }
      catch ( Exception /*exception*/ )
      {
      }

      return false;
    }//SetSystemDateAndTime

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

    /// <summary>
    /// TIME_INDEX
    /// </summary>
    private const System.Int32 TIME_INDEX = 0;

    /// <summary>
    /// DATE_INDEX
    /// </summary>
    private const System.Int32 DATE_INDEX = 1;

    #endregion Private Data
  }//DataLoggerSetTimeHelper
}//namespace ZenoLogger.Utils
