using System;
using ZenoLogger.Enums;

namespace ZenoLogger.Extensions
{
  /// <summary>
  /// Maps command codes between the enum, the three-digit wire text and its integer value. The
  /// three switches below must list the same six pairs, or a code will not round-trip.
  /// </summary>
  static public class ZenoLoggerCommandExtensions
  {
    #region Internal Methods

    #region Extension Methods

    /// <summary>
    /// Convert a ZenoLoggerCommand to a string.
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    static internal String ConvertCommandCodeToString( this ZenoLogger.Enums.ZenoLoggerCommand command )
    {
      // Any command not listed, including Unknown, falls through to "0", which no parser below
      // maps back to a command.
      switch ( command )
      {
        case ZenoLoggerCommand.SetTime:
          return "352";

        case ZenoLoggerCommand.StartSample:
          return "400";

        case ZenoLoggerCommand.StopSample:
          return "401";

        case ZenoLoggerCommand.CanisterStatus:
          return "402";

        case ZenoLoggerCommand.MoveToPosition:
          return "403";

        case ZenoLoggerCommand.DataDump:
          return "500";
      }

      // Not Known Command
      return "0";
    }//ConvertCommandCodeToString

    /// <summary>
    /// Convert an int to a ZenoLoggerCommand.
    /// </summary>
    /// <param name="intValue"></param>
    /// <returns></returns>
    static internal ZenoLoggerCommand GetCommandFromInt( this int intValue )
    {
      // Negative values can never match a code, so they are rejected before the switch.
      if ( intValue < 0 )
        return ZenoLoggerCommand.Unknown; // No match

      switch ( intValue )
      {
        case 352:
          return ZenoLoggerCommand.SetTime;

        case 400:
          return ZenoLoggerCommand.StartSample;

        case 401:
          return ZenoLoggerCommand.StopSample;

        case 402:
          return ZenoLoggerCommand.CanisterStatus;

        case 403:
          return ZenoLoggerCommand.MoveToPosition;

        case 500:
          return ZenoLoggerCommand.DataDump;
      }//switch

      return ZenoLoggerCommand.Unknown; // No match
    }//GetCommandFromInt

    /// <summary>
    /// Convert an string to a ZenoLoggerCommand.
    /// </summary>
    /// <param name="stringValue"></param>
    /// <returns></returns>
    static internal ZenoLoggerCommand GetCommandFromString( this string stringValue )
    {
      // Surrounding whitespace is not trimmed, so " 400" does not match and yields Unknown.
      if ( string.IsNullOrEmpty( stringValue ) )
        return ZenoLoggerCommand.Unknown; // No match

      switch ( stringValue )
      {
        case "352":
          return ZenoLoggerCommand.SetTime;

        case "400":
          return ZenoLoggerCommand.StartSample;

        case "401":
          return ZenoLoggerCommand.StopSample;

        case "402":
          return ZenoLoggerCommand.CanisterStatus;

        case "403":
          return ZenoLoggerCommand.MoveToPosition;

        case "500":
          return ZenoLoggerCommand.DataDump;
      }//switch

      return ZenoLoggerCommand.Unknown; // No match
    }//GetCommandFromString

    /// <summary>
    /// Returns whether a ZenoLoggerCommand requires an asynchronous response.
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    static internal bool GetRequiresAsyncResponse( this ZenoLoggerCommand command )
    {
      // Only these two commands reply on a later logger cycle, through their helpers' finished
      // events, instead of at once.
      if ( command == ZenoLoggerCommand.CanisterStatus || command == ZenoLoggerCommand.DataDump )
        return true;

      return false;
    }//GetRequiresAsyncResponse

    /// <summary>
    /// Convert a ZenoLoggerCommand to int.
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    static internal Int32 ToInt32( this ZenoLoggerCommand command )
    {
      switch ( command )
      {
        case ZenoLoggerCommand.SetTime:
          return 352;

        case ZenoLoggerCommand.StartSample:
          return 400;

        case ZenoLoggerCommand.StopSample:
          return 401;

        case ZenoLoggerCommand.CanisterStatus:
          return 402;

        case ZenoLoggerCommand.MoveToPosition:
          return 403;

        case ZenoLoggerCommand.DataDump:
          return 500;

      }//switch

      // Unlisted commands give 0, the same value that ConvertCommandCodeToString returns as "0".
      return 0;
    }//ToInt32

    #endregion Extension Methods

    #endregion Internal Methods
  }//ZenoLoggerCommandExtensions
}//namespace ZenoLogger.Extensions
