/*
 * Runs a serial link to one board at 9600 baud, 8 data bits, no parity and one stop bit,
 * exchanging fixed frames of 32 bytes in and 16 bytes out. Open and RetryConnection bring the port
 * up. Read keeps an incoming frame only when its first byte addresses this board, and Write sends
 * a frame only under the same address check. Errors are logged to a file per board or swallowed,
 * so callers see only true or false.
 */
using Belrador.Common.Functions;
using Belrador.Common.Functions.Formats.Numerics;
using Belrador.Logging;
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace Belrador.SL2.Protocols
{
	internal class RS232 : IDisposable
	{
		#region Fields

		/// <summary>
		/// Written as the last byte of the default output frame.
		/// </summary>
		private const byte THIRTEEN = 13;
		private readonly string _LogDirectory;
		private readonly string _LogFileName;
		private byte[] _Input;
		private byte[] _Output;
		private SerialPort _SerialPort;
		private bool _WritingToDebug;
		private bool _Disposed;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// A comport of 0 means there is no port: Open, Read and Write then all return false and
		/// log nothing.
		/// </summary>
		internal RS232(byte boardNumber, byte comport, string logDirectory = @"C:\SmartLabs\Data\ErrorLogs\")
		{
			BoardNumber = boardNumber;
			Comport = comport;
			_LogDirectory = logDirectory;
			_LogFileName = string.Format("Board{0}RS232", BoardNumber);

			Initalize();
		}

		#endregion Constructors

		#region Properties

		public byte BoardNumber { get; }

		public byte Comport { get; }

		#endregion Properties

		#region Methods

		internal byte[] GetInput()
		{
			return _Input;
		}

		internal bool RetryConnection()
		{
			WriteToLog("Communication dropped (no reply for 1 second).  Attempting to reconnect...");
			Close();
			Task.Delay(200).Wait();
			return Open();
		}

		private void WriteToLog(string message)
		{
			if (string.IsNullOrWhiteSpace(message))
			{
				return;
			}

			DebugLog.WriteToLog(_LogDirectory, message, _LogFileName, false);
		}

		private void WriteToLog(Exception ex)
		{
			if(ex == null)
			{
				return;
			}

			DebugLog.WriteToLog(_LogDirectory, ex, _LogFileName);
		}

		internal bool Open()
		{
			try
			{
				string comPort = string.Format("COM{0}", Comport);

				// A configured port that is not among the system's port names is logged as an
				// IOException, and Open returns false.
				if (Comport > 0 && SerialPort.GetPortNames().Contains(comPort))
				{
					_SerialPort.PortName = comPort;
					_SerialPort.BaudRate = 9600;
					_SerialPort.Parity = Parity.None;
					_SerialPort.DataBits = 8;
					_SerialPort.StopBits = StopBits.One;
					_SerialPort.Open();
					_SerialPort.DiscardInBuffer();
					_SerialPort.DiscardOutBuffer();
					_SerialPort.ReceivedBytesThreshold = 32;
					return true;
				}
				else if (Comport > 0)
				{
					throw new IOException(string.Format("{0} Not Found.", comPort));
				}
			}
			catch (Exception ex)
			{
				WriteToLog(ex);
			}
			return false;
		}

		internal void Close()
		{
			if (_SerialPort == null)
			{
				return;
			}

			try
			{
				if (_SerialPort.IsOpen)
				{
					_SerialPort.Close();
				}
			}
			catch (Exception ex)
			{
				WriteToLog(ex);
			}
		}

		internal bool Read()
		{
			try
			{
				// Reads only once a whole 32-byte frame is buffered. With fewer bytes waiting,
				// Read returns false and _Input keeps the previous frame.
				if (Comport > 0 && _SerialPort != null && _SerialPort.IsOpen && _SerialPort.BytesToRead >= 32)
				{
					byte[] newInput = GetBytes();

					// The address byte may be the board number or the board number plus 64; for
					// example, board 3 accepts 3 or 67. Frames for any other board are read and
					// then dropped.
					if (newInput[0] == BoardNumber || (newInput[0] == BoardNumber + 64))
					{
						System.Buffer.BlockCopy(newInput, 0, _Input, 0, newInput.Length);
						return true;
					}
				}
			}
			catch (Exception)
			{
				//timeout occured, next line is corrupted, or port was closed
			}
			return false;
		}

		internal bool Write(byte[] output)
		{
			for (int index = 0; index < 16; index++)
			{
				_Output[index] = 0x00;
			}

			// The output array must hold at least 16 bytes, because this copy runs outside the try
			// block.
			for (int index = 0; index < 16; index++)
			{
				_Output[index] = output[index];
			}

			try
			{
				if (_SerialPort.IsOpen)
				{
					// A frame whose first byte does not address this board is not sent.
					if (BoardNumber == _Output[0] || (BoardNumber + 64) == _Output[0])
					{
						_SerialPort.Write(_Output, 0, 16);
						return true;
					}
					return false;
				}
				else
				{
					if (Comport > 0)
					{
						WritePortClosedMessage();
					}
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void WritePortClosedMessage()
		{
			// A 10-second delayed task clears this flag, so repeated calls within that window
			// return at once.
			if (_WritingToDebug)
			{
				return;
			}

			_WritingToDebug = true;

			Task t = Task.Delay(TimeSpan.FromSeconds(10)).ContinueWith(_ =>
			{
				WritePortClosedToDebug();
			});
		}

		private void WritePortClosedToDebug()
		{
			_WritingToDebug = false;
		}

		private byte[] GetBytes()
		{
			byte[] inputBytes = new byte[32];

			// Reads exactly 32 bytes, blocking on each one. If the port closes partway through,
			// the remaining bytes stay 0.
			for (int i = 0; i < 32; i++)
			{
				if (_SerialPort.IsOpen)
				{
					inputBytes[i] = Convert.ToByte(_SerialPort.ReadByte());
				}
			}

			if (_SerialPort.IsOpen)
			{
				// Any bytes buffered after these 32 are thrown away, so only the oldest waiting
				// frame is used.
				_SerialPort.DiscardInBuffer();
			}

			return inputBytes;
		}

		private void Initalize()
		{
			_SerialPort = new SerialPort();
			_Input = new byte[32];
			_Output = new byte[16];
			LoadDefaults();
		}

		private void LoadDefaults()
		{
			// The default frame addresses the board as board number plus 64; Write overwrites it
			// with the caller's bytes.
			_Output[0] = Convert.ToByte(BoardNumber + 64);
			_Output[15] = THIRTEEN;
		}

		#endregion Methods

		#region IDisposable

		~RS232()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
				if (disposing && _SerialPort != null)
				{
					_SerialPort.Dispose();
				}
			}
			_Disposed = true;
		}

		#endregion IDisposable
	}
}
