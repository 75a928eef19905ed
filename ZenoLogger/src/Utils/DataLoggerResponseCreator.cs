using System;
using System.Text.RegularExpressions;
using ZenoLogger.Enums;

namespace ZenoLogger.Utils
{
  /// <summary>
  /// Helper class to deal with incoming serial data.
  /// The command is passed into the string, including the checksum, as well as the
  /// response.  The standard response is echo of incoming command, invalid checksum
  /// causes a question mark to replace the first character.
  /// </summary>
  static internal class DataLoggerResponseCreator
  {
    #region Internal Methods

    /// <summary>
    /// CreateResponse
    /// 
    /// CreateInvalidCheckSumResponse
    /// 1) Replaces the first character in string with '?'
    /// 
    /// CreateInvalidCommandResponse
    /// 1) Reports the command code as an invalid command
    /// 
    /// CreateNormal Response
    /// </summary>
    /// <param name="responseType"></param>
    /// <param name="inputString"></param>
    /// <param name="commandString"></param>
    /// <returns></returns>
    static internal string CreateResponse( ResponseType responseType, string inputString, string commandString = null )
    {
      // An unlisted response type returns null.
      switch ( responseType )
      {
        case ResponseType.InvalidCheckSum:
          return CreateInvalidCheckSumResponse( inputString );

        case ResponseType.InvalidCommand:
          return CreateInvalidCommandResponse( commandString );

        case ResponseType.Normal:
          return CreateNormalResponse( inputString );
      }//switch

      return null;
    }//CreateResponse
    #endregion Internal Methods

    #region Private Methods

    /// <summary>
    /// Create an invalid checksum response.
    /// </summary>
    /// <param name="inputString"></param>
    /// <returns></returns>
    private static string CreateInvalidCheckSumResponse( string inputString )
    {
      try
      {
        // The pattern "." matches any character except a newline, so this replaces the first
        // non-newline character. Example: ".402 1 !" gives "?402 1 !".
        Regex regex = new Regex( @".", RegexOptions.None );
        // A null input throws here and the method returns null.
        return regex.Replace( inputString, "?", 1 );
      }
      catch ( Exception /*exception*/ )
      {
        return null;
      }
    }//CreateInvalidCheckSumResponse

    /// <summary>
    /// Create an invalid command response.
    /// </summary>
    /// <param name="commandCode"></param>
    /// <returns></returns>
    private static string CreateInvalidCommandResponse( string commandCode )
    {
      try
      {
        // A null command code leaves an empty field: ". Invalid Command !".
        return string.Format( ".{0} Invalid Command !", commandCode );
      }
      catch ( Exception /*exception*/ )
      {
        return null;
      }
    }//CreateInvalidCommandResponse

    /// <summary>
    /// Create a normal response for incoming data.
    /// </summary>
    /// <param name="commandString"></param>
    /// <returns></returns>
    private static string CreateNormalResponse( string commandString )
    {
      return commandString;
    }//CreateNormalResponse

    #endregion Private Methods
  }//DataLoggerResponseCreator
}//namespace ZenoLogger.Utils
