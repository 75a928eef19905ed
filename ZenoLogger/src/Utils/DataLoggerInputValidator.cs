using System;
using System.Linq;
using System.Collections.Generic;

namespace ZenoLogger.Utils
{
  /// <summary>
  /// Checks for the presence of frame markers only. Their order and position are never checked.
  /// </summary>
  static internal class DataLoggerInputValidator
  {
    #region Internal Methods

    /// <summary>
    /// Is Input Buffer Valid
    /// 
    /// 1) Buffer must contain the start character (0x01)
    /// 2) Buffer must contain the carriage return (0x0D) terminator
    /// 3) Buffer would contain '.' command delimiter character
    /// 4) Buffer would contain '!' checksum command delimiter character
    /// </summary>
    /// <param name="inputBuffer"></param>
    /// <returns></returns>
    static internal bool IsInputBufferValid( List<Byte> inputBuffer )
    {
      if ( inputBuffer == null )
        return false;

      // 1) Buffer must contain the start character
      if ( !inputBuffer.Any() )
        return false;

      // 0x01 is the start byte, 0x0D the terminator, 0x2E '.' and 0x21 '!'. Each may appear
      // anywhere in the buffer.
      if ( !inputBuffer.Contains( 0x01 ) )
        return false;

      // 2) Buffer must contain the carriage return terminator
      if ( !inputBuffer.Contains( 0x0D ) )
        return false;

      // 3) Must contain '.'
      if ( !inputBuffer.Contains( 0x2E ) )
        return false;

      // 4) Must contain '!'
      if ( !inputBuffer.Contains( 0x21 ) )
        return false;

      return true;
    }//IsInputBufferValid

    /// <summary>
    /// IsInputStringValid
    /// 
    /// 1) Test if string value is non null or empty
    /// 2) Test to see if the string contains a command delimiter (must be ".")
    /// 3) Test to see if the string contains a checksum delimiter (must be "!")
    /// </summary>
    /// <param name="inputString"></param>
    /// <returns></returns>
    static internal bool IsInputStringValid( string inputString )
    {
      // 1) Test if string value is non null or empty
      if ( string.IsNullOrEmpty( inputString ) )
        return false;

      // 2) Test to see if the string contains a command delimiter (must be ".")
      if ( !inputString.Contains( '.' ) )
        return false;

      // 3) Test to see if the string contains a checksum delimiter (must be "!")
      if ( !inputString.Contains( '!' ) )
        return false;

      return true;
    }//IsInputStringValid

    #endregion Internal Methods
  }//class DataLoggerInputValidator
}//namespace ZenoLogger.Utils
