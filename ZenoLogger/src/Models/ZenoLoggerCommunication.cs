/*
 * Runs a timer-driven serial link to a remote controller. Each tick either reconnects a closed
 * port or reads a waiting frame, then decodes its command and parameters, checks its checksum and
 * writes a framed reply. Commands with a valid checksum are published as
 * DataLoggerCommandReceivedEvent. Asynchronous commands get no reply on the tick; their reply text
 * arrives later through DataLoggerCommandFinishedEvent and is framed and written from that
 * callback. Every step records its results in one diagnostics object that the publisher
 * broadcasts.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Extensions;
using ZenoLogger.Utils;
using static ZenoLogger.Constants.CommunicationConstants;
using static ZenoLogger.Constants.StringConstants;

namespace ZenoLogger.Models
{
    public sealed class ZenoLoggerCommunication : EventAggregatorBindableBase
    {
        #region Fields

        /// <summary>
        /// Single diagnostics record for every exchange on this link. It is published in
        /// Initialize, so each property set on it is broadcast.
        /// </summary>
        private RemoteSerialCommandDiagnosticsData _DiagnosticsData = new RemoteSerialCommandDiagnosticsData();
        private RemoteSerialCommandDiagnosticsPublisher _DiagnosticsPublisher;
        private bool _IsCommunicating;
        private DateTimeOffset _LastCommunication;
        private SerialPort _SerialPort;
        private Timer _Tmr;
        /// <summary>
        /// Set for the duration of one timer callback, so a tick that starts while Communicate is
        /// still running returns at once.
        /// </summary>
        private bool _Working;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// With the default comport of 0, Connect refuses and Initialize starts no timer, so the
        /// instance never touches a port.
        /// </summary>
        public ZenoLoggerCommunication(IEventAggregator eventAggregator, byte comport = 0)
            : base(eventAggregator)
        {
            _SerialPort = new SerialPort();
            Comport = comport;

            Initialize();
        }

        #endregion Constructors

        #region Properties

        public byte Comport { get; private set; }

        public bool IsCommunicating
        {
            get { return _IsCommunicating; }
            private set { SetProperty(ref _IsCommunicating, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// BitConverter writes the 16-bit checksum in the machine's byte order, low byte first on
        /// little-endian machines. For example, 0x1234 adds 0x34 and then 0x12.
        /// </summary>
        private void AddChecksumBytes(List<byte> outputBytes, short checkSum)
        {
            try
            {
                var checksumBytes = BitConverter.GetBytes(checkSum);
                outputBytes.Add(checksumBytes[0]);
                outputBytes.Add(checksumBytes[1]);
            }
            catch (Exception)
            {
            }
        }

        private void ClearAndCloseSerialPort()
        {
            try
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One cycle per tick. A closed port only gets a reconnect attempt, and it is first read on
        /// a later tick. An open port is read and any reply is written. Exceptions are swallowed so
        /// the timer keeps firing.
        /// </summary>
        private void Communicate()
        {
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    // IsCommunicating is updated only here, on ticks where the port was found
                    // closed.
                    IsCommunicating = Reconnect();
                    return;
                }

                var outputBuffer = ReadAndCreateResponse();
                Write(outputBuffer);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false when no port number is set, when COMn is not among the system's port
        /// names, or when opening throws. Otherwise it opens the port at 9600 baud, 8 data bits, no
        /// parity and one stop bit.
        /// </summary>
        private bool Connect()
        {
            try
            {
                if (_SerialPort == null)
                    return false;
                if (Comport <= 0)
                    return false;
                var ports = SerialPort.GetPortNames();
                if (!ports.Contains(string.Format("COM{0}", Comport)))
                    return false;
                // PortName can only be changed while the port is closed, which is why Reconnect
                // closes it first.
                _SerialPort.PortName = string.Format("COM{0}", Comport);
                _SerialPort.BaudRate = 9600;
                _SerialPort.Parity = Parity.None;
                _SerialPort.DataBits = 8;
                _SerialPort.StopBits = StopBits.One;
                _SerialPort.Encoding = Encoding.GetEncoding("Windows-1252");
                _SerialPort.Open();
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Renders one byte for the diagnostics view: bytes 1, 13 and 32 become labels, and other
        /// bytes show as their character. The default form is four characters wide, like each hex
        /// entry, so the two lines align byte by byte.
        /// </summary>
        private string ConvertByteToDiagnosticsString(byte byteValue)
        {
            switch (byteValue)
            {
                case 1:
                    return string.Format("{0} ", START_OF_HEADER);

                case 13:
                    return string.Format(" {0}", CARRIAGE_RETURN);

                case 32:
                    return string.Format(" {0} ", SPACE);

                default:
                    return string.Format(" {0}  ", Convert.ToChar(byteValue).ToString());
            }
        }

        private string ConvertByteToHexString(byte byteValue)
        {
            return string.Format("{0}  ", byteValue.ToString("X2"));
        }

        /// <summary>
        /// Bytes 1 and 13 are frame markers and are left out of the message text.
        /// </summary>
        private string ConvertByteToMessageString(byte byteValue)
        {
            if (byteValue == 1 || byteValue == 13)
                return string.Empty;

            return Convert.ToChar(byteValue).ToString();
        }

        /// <summary>
        /// Walks the frame once. Bytes up to and including '!' feed both the message and the
        /// diagnostics line. Later bytes reach only the diagnostics line, where the first two show
        /// as checksum labels. Example: 01 '.' '4' '0' '2' ' ' '1' '!', then two checksum bytes and
        /// 0D, gives ".402 1!".
        /// </summary>
        private string ConvertInputBufferToString(List<byte> inputBuffer)
        {
            StringBuilder inputSB = new StringBuilder();
            StringBuilder inputHexSB = new StringBuilder();
            StringBuilder messageSB = new StringBuilder();

            bool isChecksum = false;
            int counter = 0;
            try
            {
                foreach (var b in inputBuffer)
                {
                    string message = null;
                    string msgString = null;
                    string hexString = null;
                    if (!isChecksum)
                    {
                        msgString = ConvertByteToDiagnosticsString(b);
                        message = ConvertByteToMessageString(b);
                    }
                    else
                    {
                        // Counter 1 and 2 are the checksum bytes; later bytes, such as the
                        // terminator, print as usual.
                        counter++;
                        if (counter < 3)
                        {
                            msgString = string.Format(" {0} ", CHECK_SUM);
                        }
                        else
                        {
                            msgString = ConvertByteToDiagnosticsString(b);
                        }
                    }

                    
                    // The check runs after rendering, so '!' stays in the message text. The flag
                    // never clears, so a checksum byte equal to 33 is not read as another end
                    // marker.
                    if (!isChecksum && b == Convert.ToByte(Convert.ToChar(END_OF_MESSAGE_CHAR)))
                        isChecksum = true;

                    hexString = ConvertByteToHexString(b);

                    inputSB.Append(msgString);
                    inputHexSB.Append(hexString);
                    if (message != null)
                        messageSB.Append(message);
                }
                _DiagnosticsData.InputString = inputSB.ToString();
                _DiagnosticsData.InputHexString = inputHexSB.ToString();

            }
            catch(Exception)
            {

            }
            return messageSB.ToString();
        }

        /// <summary>
        /// Prefixes START_BYTE and adds each character as one byte. A character above 255 makes
        /// Convert.ToByte throw, and the catch returns the bytes added so far.
        /// </summary>
        private List<byte> ConvertOutputStringToBytes(string outputString)
        {
            var outputBytes = new List<byte>();
            try
            {
                outputBytes.Add(START_BYTE);
                foreach (var c in outputString)
                {
                    outputBytes.Add(Convert.ToByte(c));
                }
            }
            catch (Exception)
            {
            }
            return outputBytes;
        }

        /// <summary>
        /// Frames the reply text as START_BYTE, the text, two checksum bytes and TERM_BYTE. Text
        /// whose checksum cannot be computed yields null, which Write skips.
        /// </summary>
        private byte[] CreateOutputBuffer(string outputString)
        {
            try
            {
                var chkSum = CheckSumHelper.GetCheckSum(outputString);
                if (!chkSum.HasValue)
                    return null;
                var outputBytes = ConvertOutputStringToBytes(outputString);
                AddChecksumBytes(outputBytes, chkSum.Value);
                outputBytes.Add(TERM_BYTE);
                SetDiagnosticsOutputStrings(outputBytes);
                return outputBytes.ToArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private string CreateOutputString(ResponseType responseType, string inputString, string commandString)
        {
            try
            {
                return DataLoggerResponseCreator.CreateResponse(responseType, inputString, commandString);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the characters from index 4 onward, past '.' and the code, up to '!', then
        /// splits them on spaces. ".402 1!" gives ["1"]; for ".402!" nothing is collected, so the
        /// result is null.
        /// </summary>
        private string[] GetCommandParameters(string inputString)
        {
            string paramentersString = null;
            try
            {
                int counter = 0;
                foreach (var ch in inputString)
                {
                    if (ch == Convert.ToChar(END_OF_MESSAGE_CHAR))
                        break;

                    if (counter > 3)
                    {
                        paramentersString += ch.ToString();
                    }
                    counter++;
                }
            }
            catch (Exception)
            {
            }

            return DataLoggerCommandParser.SplitCommandParametersBySpace(paramentersString);
        }

        /// <summary>
        /// Expects the text to start with '.', so characters 1 to 3 are the command code; ".402 1!"
        /// gives "402". Null or empty text gives null.
        /// </summary>
        private string GetCommandString(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
                return null;
            return inputString.Substring(1, 3);
        }

        /// <summary>
        /// Returns the message for the first failing check in this order, or null when all checks
        /// passed.
        /// </summary>
        private string GetErrorMessage(bool isInputBufferValid, bool isInputStringValid,  bool isCheckSumValid, bool isCommandValid)
        {
            string outputValue = null;
            if (!isInputBufferValid)
            {
                outputValue = "Message received, but not in the correct format, ignoring message";
            }
            else if (!isInputStringValid)
            {
                outputValue = "Input string conversion failed, no response sent";
            }
            else if (!isCheckSumValid)
            {
                outputValue = "Checksums do not match, resend requested";
            }
            else if (!isCommandValid)
            {
                outputValue = "Invalid command received";
            }

            return outputValue;
        }

        /// <summary>
        /// With fewer than MINIMUM_BYTES_TO_READ bytes waiting, returns null and leaves them in the
        /// port buffer to be read on a later tick together with what follows.
        /// </summary>
        private List<byte> GetInputBuffer()
        {
            if (_SerialPort.BytesToRead < MINIMUM_BYTES_TO_READ)
                return null;
            var inputBuffer = GetInputBufferFromPort();
            _LastCommunication = DateTime.Now;
            return inputBuffer;
        }

        /// <summary>
        /// Reads the count reported at the start, one byte at a time. Bytes arriving during the
        /// loop wait for the next read, and a read error returns what was collected.
        /// </summary>
        private List<byte> GetInputBufferFromPort()
        {
            List<byte> inputBuffer = new List<byte>();
            try
            {
                var count = Convert.ToInt32(_SerialPort.BytesToRead);
                for (int i = 0; i < count; i++)
                {
                    inputBuffer.Add(Convert.ToByte(_SerialPort.ReadByte()));
                }
            }
            catch (Exception)
            {
            }

            return inputBuffer;
        }

        /// <summary>
        /// Records both values in diagnostics before comparing. The recomputed checksum covers the
        /// message text, which includes '.' and '!' but no 1 or 13 bytes.
        /// </summary>
        private bool GetIsCheckSumValid(short? checkSum, string source)
        {
            try
            {
                if (!checkSum.HasValue)
                    return false;
                _DiagnosticsData.ReceivedCheckSum = checkSum.Value;
                var chkSum = CheckSumHelper.GetCheckSum(source);
                if (!chkSum.HasValue)
                    return false;
                _DiagnosticsData.VerifyCheckSum = chkSum.Value;
                return checkSum.Value == chkSum.Value;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// A checksum failure takes precedence, so a corrupted frame with an unknown code gets the
        /// checksum response.
        /// </summary>
        private ResponseType GetResponseType(bool isCheckSumValid, bool isCommandValid)
        {
            if (!isCheckSumValid)
                return ResponseType.InvalidCheckSum;
            else if (!isCommandValid)
                return ResponseType.InvalidCommand;
            else
                return ResponseType.Normal;
        }

        /// <summary>
        /// The timer starts for any comport above 0, so a port that is absent here is reconnected
        /// on later ticks.
        /// </summary>
        private void Initialize()
        {
            _LastCommunication = DateTimeOffset.Now;
            _DiagnosticsPublisher = new RemoteSerialCommandDiagnosticsPublisher(EventAggregator);
            _DiagnosticsPublisher.StartPublishing(_DiagnosticsData);
            Connect();
            SubscribeToZenoLoggerCommandFinished();
            try
            {
                if (_SerialPort != null && Comport > 0)
                {
                    // The first tick fires at once (due time 0), then every
                    // COMMUNICATION_INTERVAL_MS on a thread-pool thread.
                    _Tmr = new Timer(MainRunTime, new AutoResetEvent(false), 0, COMMUNICATION_INTERVAL_MS);
                }
            }
            catch (Exception)
            {
            }
        }

        private void MainRunTime(Object stateInfo)
        {
            if (_Working)
                return;
            _Working = true;

            Communicate();

            _Working = false;
        }

        /// <summary>
        /// Sends the delayed reply for an asynchronous command, using the whole Parameters text as
        /// the reply. Other commands and blank text are ignored, because those replies are written
        /// in the read cycle.
        /// </summary>
        private void OnDataLoggerCommandFinishedCallBack(DataLoggerCommandFinishedEventArgs e)
        {
            if (!e.Value.GetRequiresAsyncResponse())
                return;
            if (string.IsNullOrWhiteSpace(e.Parameters))
                return;
            // Kept only if CreateOutputBuffer stops before rendering the frame; on success it is
            // overwritten with the framed form.
            _DiagnosticsData.OutputString = e.Parameters;
            var outputBuffer = CreateOutputBuffer(e.Parameters);
            if (outputBuffer == null)
                return;
            Write(outputBuffer);

        }

        private void RaiseDataLoggerCommandReceived(ZenoLoggerCommand command, string[] parameters)
        {
            if (EventAggregator == null)
            {
                return;
            }
            EventAggregator.GetEvent<DataLoggerCommandReceivedEvent>().Publish(new DataLoggerCommandReceivedEventArgs(command, parameters));
        }

        /// <summary>
        /// Decodes one received frame and builds the reply bytes. Returns null when there is
        /// nothing to send: no valid frame is waiting, or the command is asynchronous with a valid
        /// checksum and its reply comes later from OnDataLoggerCommandFinishedCallBack.
        /// </summary>
        private byte[] ReadAndCreateResponse()
        {
            var inputBuffer = GetInputBuffer();
            var isInputBufferValid = DataLoggerInputValidator.IsInputBufferValid(inputBuffer);
            if (!isInputBufferValid)
                return null;
            // The text excludes the checksum bytes, so it feeds both the checksum check and the
            // command and parameter parsing.
            var inputString = ConvertInputBufferToString(inputBuffer);
            var isInputStringValid = !string.IsNullOrEmpty(inputString);
            var receivedCheckSum = CheckSumHelper.GetCheckSumFromBuffer(inputBuffer);
            bool isCheckSumValid = GetIsCheckSumValid(receivedCheckSum, inputString);
            var commandString = GetCommandString(inputString);
            ZenoLoggerCommand command = commandString.GetCommandFromString();
            _DiagnosticsData.Command = command;
            bool isCommandValid = command != ZenoLoggerCommand.Unknown;
            var commandParameters = GetCommandParameters(inputString);

            // The command is raised only when the checksum is valid; subscribers must still check
            // the command for themselves.
            if (isCheckSumValid)
                RaiseDataLoggerCommandReceived(command, commandParameters);
            // Returning here skips the immediate reply and error reporting. A bad checksum on such
            // a command still falls through and gets the checksum reply.
            if (isCheckSumValid && command.GetRequiresAsyncResponse())
                return null;
            var responseType = GetResponseType(isCheckSumValid, isCommandValid);
            var outputString = CreateOutputString(responseType, inputString, commandString);
            _DiagnosticsData.OutputString = outputString;
            var outputBuffer = CreateOutputBuffer(outputString);

            // StatusMessage changes only on error, so a successful exchange keeps the previous
            // timestamp while ErrorMessage is reset to null.
            var errorMessage = GetErrorMessage(isInputBufferValid, isInputStringValid, isCheckSumValid, isCommandValid);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                _DiagnosticsData.StatusMessage = string.Format("Receive Error at {0}", DateTime.Now.ToString());
            }
            _DiagnosticsData.ErrorMessage = errorMessage;
            return outputBuffer;
        }

        /// <summary>
        /// Closes a stale port so Connect can apply its settings afresh. With no port number it
        /// only calls Connect, which then returns false.
        /// </summary>
        private bool Reconnect()
        {
            // Close Port
            if (Comport > 0 && _SerialPort != null)
                ClearAndCloseSerialPort();
            return Connect();
        }

        /// <summary>
        /// Renders a full frame for diagnostics. The checksum bytes sit just before the terminator,
        /// at 1-based positions count-2 and count-1. For example, a 3-character reply gives 7
        /// bytes, and positions 5 and 6 show as checksum labels.
        /// </summary>
        private void SetDiagnosticsOutputStrings(List<byte> outputBytes)
        {
            if (outputBytes == null)
            {
                _DiagnosticsData.OutputString = string.Empty;
                _DiagnosticsData.OutputHexString = string.Empty;
                return;
            }
            var count = outputBytes.Count;
            int chkSumStart = count - 2;
            if (chkSumStart < 0)
                chkSumStart = 0;
            int chkSumEnd = count - 1;
            if (chkSumEnd < 0)
                chkSumEnd = 0;
            var outputSb = new StringBuilder();
            var outputHexSb = new StringBuilder();
            int byteCount = 0;
            outputBytes.ForEach(q =>
            {
                byteCount++;
                outputHexSb.Append(ConvertByteToHexString(q));

                if(byteCount >= chkSumStart && byteCount <= chkSumEnd)
                {
                    outputSb.Append(string.Format(" {0} ", CHECK_SUM));
                }
                else
                {
                    outputSb.Append(ConvertByteToDiagnosticsString(q));
                }


            });
            _DiagnosticsData.OutputString = outputSb.ToString();
            _DiagnosticsData.OutputHexString = outputHexSb.ToString();
        }

        private void SubscribeToZenoLoggerCommandFinished()
        {
            if (EventAggregator == null)
                return;

            EventAggregator.GetEvent<DataLoggerCommandFinishedEvent>().Subscribe(OnDataLoggerCommandFinishedCallBack);
        }

        /// <summary>
        /// Null or empty buffers, such as the null returned for asynchronous commands, are skipped.
        /// Nothing is written while the port is closed, and write errors are swallowed.
        /// </summary>
        private void Write(byte[] outputBytes)
        {
            try
            {
                if (outputBytes == null)
                    return;
                var count = outputBytes.Length;
                if (count <= 0)
                    return;
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Write(outputBytes, 0, count);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Methods
    }
}
