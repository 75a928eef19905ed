using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;

using Prism.Mvvm;

using Belrador.IMS.Enums;

namespace Belrador.IMS.Models
{
    /// <summary>
    /// Holds the last values the actuator reported and raises change notifications as replies are
    /// parsed. Numeric settings stay as the raw text received. Flags are stored as "value is not
    /// 0".
    /// </summary>
    public class IMSModel_New : BindableBase
    {
        #region Regular expression constants
        /// <summary>
        /// Regular expression to check for digit or comma in a string
        /// </summary>
        private const string _ONLYDIGIT = @"^[\s\d,]+$";
        #endregion Regular expression constants

        #region Private fields
        /// <summary>
        /// Regular expression to check for a number
        /// </summary>
        private Regex _NumericPattern;
        /// <summary>
        /// Collection of messages the valve does not include in it's parsing
        /// </summary>
        private List<String> _BadMessages;
        /// <summary>
        /// Option to set the type of actuator command set to use.
        /// </summary>
        private InstrumentType _Type;

        /// <summary>
        /// Current actuator position (in encoder counts) when MV HMI command is issued
        /// </summary>
        private string _P;
        /// <summary>
        /// Is the actuator currently moving?
        /// </summary>
        private bool _MV;
        /// <summary>
        /// Initial Load current draw when stalled
        /// </summary>
        private string _IL;
        /// <summary>
        /// Run Current when actuator is stalled
        /// </summary>
        private string _RC;
        /// <summary>
        /// Hold Current when actuator is stalled
        /// </summary>
        private string _HC;
        /// <summary>
        /// Accel of the actuator (system count/sec/sec)
        /// </summary>
        private string _A;
        /// <summary>
        /// Deceleration of the actuator (system count/sec/sec)
        /// </summary>
        private string _D;
        /// <summary>
        /// 1st slew speed the actuator uses to get to destination (system count/sec)
        /// </summary>
        private string _S1;
        /// <summary>
        /// 2nd slew speed the actuator uses to get to destination (system count/sec)
        /// </summary>
        private string _S2;
        /// <summary>
        /// 3rd slew speed the actuator uses to get to destination (system count/sec)
        /// </summary>
        private string _S3;
        /// <summary>
        /// 4th slew speed the actuator uses to get to destination (system count/sec)
        /// </summary>
        private string _S4;
        /// <summary>
        /// Distance willing to travel for 1st slew speed (system count)
        /// </summary>
        private bool _I1;
        /// <summary>
        /// Distance willing to travel for 2nd slew speed (system count)
        /// </summary>
        private bool _I2;
        /// <summary>
        /// Distance willing to travel for 3rd slew speed (system count)
        /// </summary>
        private bool _I3;
        /// <summary>
        /// Distance willing to travel for 4th slew speed (system count)
        /// </summary>
        private bool _I4;
        /// <summary>
        /// Distance Travel Adjustment for finding exact home position
        /// </summary>
        private string _I5;
        /// <summary>
        /// How quickly actuator travels a distance in microsteps per second per second when running
        /// </summary>
        private bool _I9;
        /// <summary>
        /// How quickly the actuator slows down in microsteps per second per second
        /// </summary>
        private bool _I10;
        /// <summary>
        /// Is this actuator going to home position (where it's voltage feedback will be a known or 0 value)
        /// </summary>
        private bool _I11;
        /// <summary>
        /// Speed Step to be used for operations
        /// </summary>
        private bool _I12;
        /// <summary>
        /// Is the actuator stalled
        /// </summary>
        private bool _ST;
        #endregion Private fields

        /// <summary>
        /// The instrument type only changes how ValueParse cuts the value out of a reply. The
        /// bad-message list starts empty and this class only ever appends to it.
        /// </summary>
        public IMSModel_New( InstrumentType type )
        {
            _NumericPattern = new Regex( _ONLYDIGIT );
            _Type = type;
            _BadMessages = new List<string>();
        }

        /// <summary>
        /// Returns the current bad messages contained by the model
        /// </summary>
        public List<string> BadMessages
        {
            // This hands out the live list, not a copy, so a caller that clears or edits it
            // changes what the model holds.
            get { return _BadMessages; }
        }

        #region Public Properties
        /// <summary>
        /// Current position
        /// </summary>
        public string P
        {
            get { return _P; }
            set
            {
                SetProperty<string>( ref _P, value );
            }
        }
        /// <summary>
        /// Initial Load current
        /// </summary>
        public string IL
        {
            get { return _IL; }
            set
            {
                SetProperty<string>( ref _IL, value );
            }
        }
        /// <summary>
        /// Run Curr
        /// </summary>
        public string RC
        {
            get { return _RC; }
            set
            {
                SetProperty<string>( ref _RC, value );
            }
        }
        /// <summary>
        /// Hold Current
        /// </summary>
        public string HC
        {
            get { return _HC; }
            set
            {
                SetProperty<string>( ref _HC, value );
            }
        }
        /// <summary>
        /// Accel
        /// </summary>
        public string A
        {
            get { return _A; }
            set
            {
                SetProperty<string>( ref _A, value );
            }
        }
        /// <summary>
        /// Decl
        /// </summary>
        public string D
        {
            get { return _D; }
            set
            {
                SetProperty<string>( ref _D, value );
            }
        }
        /// <summary>
        /// Slew 1
        /// </summary>
        public string S1
        {
            get { return _S1; }
            set
            {
                SetProperty<string>( ref _S1, value );
            }
        }
        /// <summary>
        /// Slew 2
        /// </summary>
        public string S2
        {
            get { return _S2; }
            set
            {
                SetProperty<string>( ref _S2, value );
            }
        }
        /// <summary>
        /// Slew 3
        /// </summary>
        public string S3
        {
            get { return _S3; }
            set
            {
                SetProperty<string>( ref _S3, value );
            }
        }
        /// <summary>
        /// Slew 4
        /// </summary>
        public string S4
        {
            get { return _S4; }
            set
            {
                SetProperty<string>( ref _S4, value );
            }
        }
        /// <summary>
        /// Dist
        /// </summary>
        public bool I1
        {
            get { return _I1; }
            set
            {
                SetProperty<bool>( ref _I1, value );
            }
        }
        /// <summary>
        /// Dist
        /// </summary>
        public bool I2
        {
            get { return _I2; }
            set
            {
                SetProperty<bool>( ref _I2, value );
            }
        }
        /// <summary>
        /// Dist
        /// </summary>
        public bool I3
        {
            get { return _I3; }
            set
            {
                SetProperty<bool>( ref _I3, value );
            }
        }
        /// <summary>
        /// Dist
        /// </summary>
        public bool I4
        {
            get { return _I4; }
            set
            {
                SetProperty<bool>( ref _I4, value );
            }
        }
        /// <summary>
        /// Dist Adjust
        /// </summary>
        public string I5
        {
            get { return _I5; }
            set
            {
                SetProperty<string>( ref _I5, value );
            }
        }
        public bool I9
        {
            get { return _I9; }
            set
            {
                SetProperty<bool>( ref _I9, value );
            }
        }
        public bool I10
        {
            get { return _I10; }
            set
            {
                SetProperty<bool>( ref _I10, value );
            }
        }
        public bool I11
        {
            get { return _I11; }
            set
            {
                SetProperty<bool>( ref _I11, value );
            }
        }
        public bool I12
        {
            get { return _I12; }
            set
            {
                SetProperty<bool>( ref _I12, value );
            }
        }
        public bool IsStalled
        {
            get { return _ST; }
            set
            {
                SetProperty<bool>( ref _ST, value );
            }
        }
        public bool IsMoving
        {
            get { return _MV; }
            set
            {
                SetProperty<bool>( ref _MV, value );
            }
        }
        #endregion Public Properties

        /// <summary>
        /// Process the message called from the communications component
        /// and relay it to all applicable message processing methods
        /// </summary>
        /// <param name="message">Raw message from the valve</param>
        /// <returns>Always true</returns>
        public bool Process( string message )
        {
            // clean up the incoming response
            string trimstring = "";
            // Drops '?', carriage return, ACK (6) and space before splitting, so "P: 1 200"
            // reaches the parser as "P:1200". A message made only of these characters parses to
            // nothing.
            foreach ( char c in message )
            {
                // Convert.ToByte throws OverflowException for a character above 255. The exception
                // leaves Process, and the whole message is lost, including segments that were
                // valid.
                byte chartobyte = Convert.ToByte( c );
                if ( chartobyte != 63 &&
                    chartobyte != 13 &&
                    chartobyte != 6 &&
                    chartobyte != 32 )
                {
                    trimstring += c.ToString();
                }
            }
            // Each line feed or '>' prompt starts a new segment. Empty segments between separators
            // are passed on, and EXM1Parse ignores them.
            EXM1Parse( trimstring.Split( new char[] { (char)0x0a, '>' } ) );
            // Rejected segments do not change this result; they only show up in BadMessages.
            return true;
        }
        /// <summary>
        /// Routes each "COMMAND:value" segment to its property. A value must be digits, whitespace
        /// or commas, so "P:-200" or "A:1.5" is recorded as bad rather than applied. A segment with
        /// no colon serves as both command and value: "EXM1" is ignored, while a bare "123" matches
        /// the pattern, falls to the default branch and is recorded.
        /// </summary>
        private void EXM1Parse( string[] message )
        {
            string command = "";
            string value = "";
            foreach ( string commandbuffer in message )
            {
                command = CmdParse( commandbuffer );
                value = ValueParse( commandbuffer );
                // The pattern needs at least one character, so an empty value, as from "P:" or an
                // empty segment, never reaches the switch.
                if ( _NumericPattern.IsMatch( value ) )
                {
                    switch ( command )
                    {
                        case "P":
                            P = value;
                            break;
                        case "MV":
                            // Only the exact text "0" reads as false; "00" or "0,0" set the flag.
                            IsMoving = value.Equals( "0" ) ? false : true;
                            break;
                        case "IL":
                            IL = value;
                            break;
                        case "RC":
                            RC = value;
                            break;
                        case "HC":
                            HC = value;
                            break;
                        case "A":
                            A = value;
                            break;
                        case "D":
                            D = value;
                            break;
                        case "S1":
                            S1 = value;
                            break;
                        case "S2":
                            S2 = value;
                            break;
                        case "S3":
                            S3 = value;
                            break;
                        case "S4":
                            S4 = value;
                            break;
                        case "I1":
                            I1 = value.Equals( "0" ) ? false : true;
                            break;
                        case "I2":
                            I2 = value.Equals( "0" )? false : true;
                            break;
                        case "I3":
                            I3 = value.Equals( "0" )? false : true;
                            break;
                        case "I4":
                            I4 = value.Equals( "0" )? false : true;
                            break;
                        case "I5":
                            I5 = value;
                            break;
                        case "I9":
                            I9 = value.Equals( "0" )? false : true;
                            break;
                        case "I10":
                            I10 = value.Equals( "0" )? false : true;
                            break;
                        case "I11":
                            I11 = value.Equals( "0" )? false : true;
                            break;
                        case "I12":
                            I12 = value.Equals( "0" )? false : true;
                            break;
                        case "ST":
                            // Is the actuator stalled?
                            IsStalled = value.Equals( "0" ) ? false : true;
                            break;
                        // A numeric value under a command this model does not track.
                        default:
                            // Mark them as bad
                            _BadMessages.Add( commandbuffer );
                            break;
                    }
                }
                else
                {
                    // A non-numeric value. The EXM1 echo and empty segments are dropped silently;
                    // everything else is kept for inspection.
                    if ( command != "EXM1" && command != "" )
                    {
                        // Mark them as bad
                        _BadMessages.Add( commandbuffer );
                    }
                }
            }
        }
        /// <summary>
        /// Parses the command of the message
        /// </summary>
        /// <param name="message">the full command from the instrument or PLC</param>
        private string CmdParse( string message )
        {
            // The command is the text before the first colon. With no colon the whole segment is
            // returned, and an empty segment returns "".
            if ( message.Contains( ":" ) )
            {
                return message.Substring( 0, message.IndexOf( ':' ) );
            }
            else
            {
                return message;
            }
        }
        /// <summary>
        /// For E7410 the value ends at the first ';' after the colon, so "S1:5000;12" gives "5000".
        /// Other types take everything after the colon, so the same input gives "5000;12", which
        /// fails the numeric pattern. With no colon, IndexOf returns -1 and the start becomes 0, so
        /// the whole segment becomes the value.
        /// </summary>
        private string ValueParse( string message )
        {
            if ( _Type == InstrumentType.E7410 )
            {
                int start = message.IndexOf( ':' ) + 1;
                int end = message.IndexOf( ';', start );
                return end < 0 ? message.Substring( start ) : message.Substring( start, end - start );
            }
            else
            {
                return message.Substring( message.IndexOf( ':' ) + 1 );
            }
        }

        /// <summary>
        /// Convert the command being sent to an IMSInstruments.
        /// </summary>
        /// <param name="Command">IMSCommands enum defined command to send to the IMS Instrument.</param>
        /// <param name="Value">Optional value to be passed with the command.</param>
        /// <returns></returns>
        public byte[] ConvertToBuffer( IMSCommands Command, string Value = "", bool UseChecksum = true )
        {
            // We need to know what specific IMS Command is being sent using the enum provided by the Command parameter
            // Once we have that it's simple to convert and return the string buffers.
            if ( Command == IMSCommands.S )
                return CommandBuffer( Enum.GetName( typeof( IMSCommands ), Command ) );

            else if ( Command == IMSCommands.StopMovement )
                return new byte[] { 5 };
            else
                return CommandBuffer( Enum.GetName( typeof( IMSCommands ), Command ) + " " + Value );
        }

        /// <summary>
        /// Convert Standard command plus checksum to byte buffer
        /// </summary>
        /// <param name="command">Command for the valve to use</param>
        /// <returns></returns>
        public byte[] CommandBuffer( string command )
        {
            // Convert ASCII data to a byte array so we can send it to the serial port
            byte[] cmd = System.Text.Encoding.ASCII.GetBytes( command.Trim() );
            // The buffer holds the trimmed ASCII bytes plus one checksum byte and the 0x0d
            // terminator, so "S" becomes the three bytes 0x53 0xAD 0x0D. The Trim matters because
            // ConvertToBuffer appends a space even when Value is empty, and that space would
            // otherwise enter the checksum. Encoding.ASCII turns any non-ASCII character into '?'.
            byte[] buffer = new byte[cmd.Length + 2];
            // Place the converted ASCII data in the appropriate spot in the buffer array for sending to the serial port
            for ( int i = 0; i < cmd.Length; i++ )
            {
                buffer[i] = cmd[i];
            }
            // Place the lrc value in the buffer array for sending to the serial port
            buffer[cmd.Length] = (byte)CalcLRCUsingASCII( cmd );
            // The instrument uses a carriage return character to designate the end of the transmission.
            // It's sometimes easier to infer this rather than typing it on every command.
            buffer[cmd.Length + 1] = 0x0d;   // carriage return
            return buffer;
        }

        /// <summary>
        /// Calculates the checksum of the command string being passed
        /// to it for use on a serial port.
        /// </summary>
        /// <param name="command">Command you want to check the sum of</param>
        /// <returns></returns>
        private int CalcLRCUsingASCII( byte[] command )
        {
            // Summed in an int, so no carry is lost while adding; only the low eight bits are used
            // at the end.
            int LRC = 0x00;
            foreach ( byte d in command )
            {
                LRC += d;
            }
            // By C# precedence this is ((sum & 0xFF) ^ 0xFF) + 1, then | 0x80: the two's
            // complement of the low byte with the high bit forced on. For "S" (83): 83 ^ 255 =
            // 172, plus 1 gives 173 = 0xAD. For "MA 100" the sum is 319, the low byte is 63, 192 +
            // 1 = 193 = 0xC1. A low byte of 0 yields 0x180, and the caller's byte cast keeps 0x80.
            // Because bit 7 is always set, the checksum byte can never equal the 0x0d terminator.
            return ( LRC & 0xFF ^ 0xFF ) + 1 | 0x80;
        }
    }
}
