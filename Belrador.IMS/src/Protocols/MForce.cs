/*
 * Wraps one serial port that is opened in the constructor: Initialize turns the numeric COM index
 * into a port name, opens the port at 38400 baud with 8 data bits, no parity and one stop bit,
 * clears both buffers and sets IsCommunicating. If opening throws, IsCommunicating is set false
 * and CommunicationError is raised instead of the exception escaping. Changes to IsCommunicating
 * reach listeners both as a Prism property notification and through IsCommunicatingChanged with
 * the new value. Write, ReadExisting and DiscardInBuffer pass straight to the port, and Close
 * clears the buffers of an open port and then disposes it.
 */
using Prism.Mvvm;
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace Belrador.IMS.Protocols
{
	public class MForce : BindableBase
	{
		private byte _Comport;

		private bool _IsCommunicating;

		private SerialPort _SerialPort;

		public int BytesToRead
		{
			get
			{
				int bytesToRead;
				// SerialPort.BytesToRead throws when the port is not open, so a closed or disposed
				// port reports 0 here instead of throwing.
				try
				{
					bytesToRead = _SerialPort.BytesToRead;
				}
				catch (Exception)
				{
					bytesToRead = 0;
				}
				return bytesToRead;
			}
		}

		public byte Comport => _Comport;

		public bool IsCommunicating
		{
			get
			{
				return _IsCommunicating;
			}
			private set
			{
				// SetProperty only runs OnIsCommunicatingChanged when the stored value actually
				// changes, so setting the same value twice raises no event.
				base.SetProperty<bool>(ref _IsCommunicating, value, new Action(OnIsCommunicatingChanged), "IsCommunicating");
			}
		}

		public bool IsOpen => _SerialPort.IsOpen;

		public string ReadExisting => _SerialPort.ReadExisting();

		public MForce(byte comport)
		{
			_Comport = comport;
			_SerialPort = new SerialPort();
			Initialize();
		}

		public void DiscardInBuffer()
		{
			_SerialPort.DiscardInBuffer();
		}

		public event MForce.CommunicationErrorHandler CommunicationError;

		public delegate void CommunicationErrorHandler(object sender, Exception ex);

		public event EventHandler<bool> IsCommunicatingChanged;

		private void RaiseIsCommunicatingChanged(bool value)
		{
			IsCommunicatingChanged?.Invoke(this, value);
		}

		private void OnIsCommunicatingChanged()
		{
			RaiseIsCommunicatingChanged(IsCommunicating);
		}

		public void Write(string cmd)
		{
			// Encoding.ASCII turns each character outside 7-bit ASCII into '?', so such characters
			// reach the device as that byte.
			byte[] bytes = Encoding.ASCII.GetBytes(cmd);
			_SerialPort.Write(bytes, 0, bytes.Count<byte>());
		}

		public void Write(byte[] buffer)
		{
			_SerialPort.Write(buffer, 0, buffer.Count<byte>());
		}

		private void Initialize()
		{
			try
			{
				// A Comport of 0 skips opening entirely, leaving IsCommunicating false and raising
				// no error.
				if (_Comport > 0)
				{
					string str = string.Format("COM{0}", _Comport);
					// Comport 3 gives "COM3"; when that name is not among the ports present, the
					// port simply stays closed with no error raised.
					if (SerialPort.GetPortNames().Contains(str))
					{
						_SerialPort.PortName = str;
						_SerialPort.BaudRate = 38400;
						_SerialPort.Parity = Parity.None;
						_SerialPort.DataBits = 8;
						_SerialPort.StopBits = StopBits.One;
						_SerialPort.Open();
						// Clearing both buffers right after opening drops any bytes left over from
						// before this object took the port.
						_SerialPort.DiscardInBuffer();
						_SerialPort.DiscardOutBuffer();
						IsCommunicating = true;
					}
				}
			}
			catch (Exception exception)
			{
				Exception ex = exception;
				IsCommunicating = false;
				if (CommunicationError != null)
				{
					CommunicationError(this, ex);
				}
			}
		}

		public void Close()
		{
			if (_SerialPort == null)
			{
				return;
			}
			// Discarding buffers on a closed port throws, so this is only done while the port is
			// open; Dispose runs either way.
			if (_SerialPort.IsOpen)
			{
				_SerialPort.DiscardInBuffer();
				_SerialPort.DiscardOutBuffer();
				_SerialPort.Close();
			}
			_SerialPort.Dispose();
		}
	}
}
