using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenoLogger.Utils
{
  /// <summary>
  /// Checksum helpers for the serial frame: a computed sum of characters modulo 100, and the two
  /// bytes read after the '!' delimiter.
  /// </summary>
  static internal class CheckSumHelper
  {
    #region Internal Methods

    /// <summary>
    /// Return computed CheckSum over string data.
    /// Sum of data in string % 100.
    /// </summary>
    /// <param name="stringSource"></param>
    /// <returns></returns>
    static internal short? GetCheckSum( string stringSource )
    {
      try
      {
        short checkSum = 0;
        // A null string throws here and the method returns null.
        foreach ( char value in stringSource )
        {
          // Convert.ToByte throws on any character above 255, so the result is null. The short sum
          // can wrap past 32767 on long input before the modulo is taken.
          checkSum += Convert.ToByte( value );
        }
        // Example: "AB" gives 65 + 66 = 131, and 131 % 100 = 31.
        short computedCheckSum = Convert.ToInt16( checkSum % 100 );
        return computedCheckSum;
      }
      catch ( Exception /*exception*/ )
      {
        return null;
      }
    }//GetCheckSum

    /// <summary>
    /// Return the checksum found within a data buffer.
    /// Taken from the two bytes following the checksum delimiter (!).
    /// </summary>
    /// <param name="inputBuffer"></param>
    /// <returns></returns>
    static internal short? GetCheckSumFromBuffer( List<byte> inputBuffer )
    {
      try
      {
        byte[] checkSumBytes = new byte[ 2 ];
        bool checkSumFound = false;
        int i = 0;
        foreach ( byte value in inputBuffer )
        {
          // Stops once two bytes after the first '!' are copied. A later '!' inside those two
          // bytes is copied, not treated as a delimiter.
          if ( i > 1 )
            break; // get out, our job is done!

          if ( checkSumFound )
          {
            checkSumBytes[ i ] = value;
            i++;
          }

          // Byte 33 is the '!' checksum delimiter. The flag is set after the copy step, so the '!'
          // itself is never stored.
          if ( value.Equals( ( byte ) 33 ) )
          {
            // currently looking at checksum
            checkSumFound = true;
          }
        }
        // BitConverter reads the bytes in machine order, little-endian on Windows, so the first
        // byte is the low byte. If fewer than two bytes follow the '!', the missing ones stay 0.
        short checkSumFromBuffer = BitConverter.ToInt16( checkSumBytes, 0 );
        return checkSumFromBuffer;
      }
      catch ( Exception /*exception*/ )
      {
        return null;
      }
    }//GetCheckSumFromBuffer

    #endregion Internal Methods
  }//class CheckSumHelper
}//namespace ZenoLogger.Utils
