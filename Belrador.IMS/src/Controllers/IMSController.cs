using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Prism.Events;
using Belrador.IMS.Enums;
using Belrador.IMS.Events;
using Belrador.IMS.Interfaces;
using Belrador.IMS.Models;
using Belrador.IMS.Protocols;
using Belrador.MVVM.Models.Base;

namespace Belrador.IMS.Controllers
{
    /// <summary>
    /// Turns serial traffic from the drive into bindable properties and publishes communication
    /// changes through the event aggregator, tagged with the filter string.
    /// </summary>
    public class IMSController : EventAggregatorBindableBase, IIMSCommunication
    {
        private readonly IMSModel _IMS;
        private readonly MForce _MForce;
        private readonly string _Filter;
        private int _WritesInProgress;

        /// <summary>
        /// Blank constructor.
        /// </summary>
        public IMSController() : base(null)
        {
            // This constructor wires no handlers, so Position and communication changes are never
            // raised from this instance.
            _IMS = new IMSModel();
            // Built on comport 0; Comport then reads back whatever that port object reports.
            _MForce = new MForce(0);
            IsPolling = false;
        }

        /// <summary>
        /// Constructs MForce.
        /// </summary>
        /// <param name="eventAggregator">Event Aggregator.</param>
        /// <param name="type">Insterment type.</param>
        /// <param name="comport">Com Port.</param>
        /// <param name="filter">Filter to catch events only for this addin.</param>
        public IMSController(IEventAggregator eventAggregator, InstrumentType type, byte comport, string filter = "") : base(eventAggregator)
        {
            // Handlers are attached before IsPolling is set so that no model change is missed once
            // polling starts.
            this._IMS = new IMSModel();
            this._IMS.PositionChanged += this.IMS_PositionChanged;
            this._IMS.PropertyChanged += this.IMS_PropertyChanged;
            this._MForce = new MForce(comport);
            this._MForce.IsCommunicatingChanged += this.MForce_IsCommunicatingChanged;
            this._MForce.PropertyChanged += this.MForce_PropertyChanged;
            // Only this constructor turns polling on at construction; the other two start with it
            // off.
            this.IsPolling = true;
            // An empty filter is published as is with every communication event.
            this._Filter = filter;
        }

        /// <summary>
        ///     Initializes a new instance of the IMSControl class.
        /// </summary>
        /// <param name="comport">Comport as byte.</param>
        public IMSController(byte comport)
            : base(null)
        {
            this._IMS = new IMSModel();
            this._IMS.PositionChanged += this.IMS_PositionChanged;
            this._IMS.PropertyChanged += this.IMS_PropertyChanged;
            this._MForce = new MForce(comport);
            this._MForce.IsCommunicatingChanged += this.MForce_IsCommunicatingChanged;
            this._MForce.PropertyChanged += this.MForce_PropertyChanged;
            this.IsPolling = false;
        }

        /// <summary>
        /// Returns the diagnostics PR PRAL when the Hardware is in one of the PR mode(loadmode or injectmode) and sends the command "PRAL".
        /// Calling this will turn off polling and turn it back on after it is done.
        /// </summary>
        /// <returns>Diagnostics PR AL string.</returns>
        /// <exception cref="Exception">Comport is closed.s</exception>
        /// <exception cref="Exception">Controller is Polling.</exception>
        public string GetDiagnosticsPRAL()
        {
            // Both checks throw instead of returning an empty string, so callers must turn polling
            // off and open the port first.
            if (!this._MForce.IsOpen)
            {
                throw new Exception("Comport is closed.");
            }

            if (this.IsPolling)
            {
                throw new Exception("Controller is Polling.");
            }

            // Set to PRAL mode, -- sys 'PR'; PRBY; AL<CR>
            this.WriteCommand(IMSCommands.PR, IMSCommands.AL);

            // The byte counts are collected but never read; only the loop's one second of waiting
            // affects the result.
            List<int> list = new List<int>();

            // load the queue
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Samples every 50 ms for about one second, roughly 20 samples, giving the drive time
            // to fill the input buffer.
            do
            {
                list.Add(this._MForce.BytesToRead);
                Thread.Sleep(50);
            }
            while (sw.ElapsedMilliseconds < 1000);

            sw.Stop();

            // might not even need the logic above as this returns everything in buffer.
            return this._MForce.ReadExisting;
        }

        /// <summary>
        /// Unsubscribes from all events.
        /// </summary>
        public void UnsubscribeFromEvents()
        {
            if (this._IMS != null)
            {
                this._IMS.PositionChanged -= this.IMS_PositionChanged;
                this._IMS.PropertyChanged -= this.IMS_PropertyChanged;
            }

            if (this._MForce != null)
            {
                this._MForce.IsCommunicatingChanged -= this.MForce_IsCommunicatingChanged;
                this._MForce.PropertyChanged -= this.MForce_PropertyChanged;
            }

            // Close is called even when the null checks above were skipped, so a null _MForce
            // would throw here.
            this._MForce.Close();
        }

        /// <summary>
        /// Writes a new line to the comport.
        /// </summary>
        public void WriteCheckSum()
        {
            // Byte 13 is a carriage return, which ends a command line on the drive.
            this.Write(new byte[] { 13 });
        }

        private void MForce_IsCommunicatingChanged(object sender, bool e)
        {
            this.RaisePropertyChanged(nameof(this.IsCommunicating));
            this.RaiseIMSCommunicationChanged();
        }

        private void IMS_PositionChanged(object sender, string e)
        {
            this.RaisePropertyChanged(nameof(this.Position));
        }

        private void RaiseIMSCommunicationChanged()
        {
            // Does nothing when no event aggregator was given, as with the parameterless and
            // comport-only constructors.
            this.EventAggregator?.GetEvent<IMSCommunicationEvent>().Publish(new IMSCommunicationEventArgs(this.IsCommunicating, this._Filter));
        }

        /// <summary>
        /// Request an event to update the communication status.
        /// </summary>
        public void Refresh()
        {
            // Raises both notifications even if nothing changed, so late subscribers can pick up
            // the current state.
            this.RaiseIMSCommunicationChanged();
            this.RaisePropertyChanged(nameof(this.Position));
        }

        #region private event handlers

        private void IMS_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }

        private void MForce_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }
        #endregion

        #region public Properties

        /// <summary>
        /// Com Port being used.
        /// </summary>
        public byte Comport
        {
            get { return this._MForce.Comport; }
        }

        /// <summary>
        ///     Gets a bool indicating a valve movement sequence or (a hyperswitch) is completed successfully.
        /// </summary>
        public bool I1 { get { return this._IMS.I1; } }

        /// <summary>
        ///     Gets a bool indicating Injection operation is currently being performed.
        /// </summary>
        public bool I10
        {
            get { return this._IMS.I10; }
        }

        /// <summary>
        /// Gets a bool indicating Load Position detected on entry.
        /// </summary>
        public bool I11
        {
            get { return this._IMS.I11; }
        }

        /// <summary>
        /// Gets a bool indicating Inject Position detected on entry.
        /// </summary>
        public bool I12
        {
            get { return this._IMS.I12; }
        }

        /// <summary>
        /// Gets a bool indicating IMS Communications is Good(communicating with MForece).
        /// </summary>
        public bool I2 { get { return this._IMS.I2; } }

        /// <summary>
        /// Gets a bool indicating IMS on Start-up.
        /// </summary>
        public bool I3
        {
            get { return this._IMS.I3; }
        }

        /// <summary>
        /// Gets a bool indicating Valve Hardware defaulting to a position.
        /// </summary>
        public bool I4
        {
            get { return this._IMS.I4; }
        }

        /// <summary>
        /// Gets an integer indicating Valve Position (for multiposition valves). May also be returned by X, PS, RT, PR or PM commands.
        /// </summary>
        public int I5
        {
            // The model value is converted on every read, so an unconvertible value throws from
            // the getter.
            get { return Convert.ToInt32(this._IMS.I5); }
        }

        /// <summary>
        /// Gets a bool indicating Inject in GET or LOAD in PUT operation is performed.
        /// </summary>
        public bool I9
        { 
            get { return this._IMS.I9; }
        }

        public bool IsCommunicating
        { 
            get { return this._MForce.IsCommunicating; }
        }
        public bool IsMoving
        {
            get { return this._IMS.IsMoving; }
        }
        /// <summary>
        /// Set by the constructor or the caller; WriteCommand pauses the polls while it writes
        /// without changing this value.
        /// </summary>
        public bool IsPolling { get; set; }

        public int Position
        {
            get { return Convert.ToInt32(this._IMS.P); }
        }
        #endregion

        #region public Methods

        /// <summary>
        /// Checks the IMS for data from MForce, also polls MForce if instance/instrument was constructed to do so.
        /// In reality, this does more reading from MForce compared to writing.
        /// </summary>
        public void Communicate()
        {
            // Reads before it writes, so the reply to the previous poll is processed on the next
            // call.
            if (this._MForce.IsOpen)
            {
                if (this._MForce.BytesToRead > 0)
                {
                    this._IMS.Process(this._MForce.ReadExisting);
                }

                if (this.IsPolling && this._WritesInProgress == 0)
                {
                    // EX M1
                    this.WriteCommand(IMSCommands.EX, "M1");
                }
            }
        }

        /// <summary>
        /// Send EX M1 to MForce with checking to ensure execution.
        /// </summary>
        public void SendExM1()
        {
            if (this._MForce.IsOpen)
            {
                // Stale bytes are cleared first so the echo check below only sees the reply to
                // this command.
                this._MForce.DiscardInBuffer();
            }

            // EX M1 for status
            this.WriteCommand(IMSCommands.EX, "M1");

            Thread.Sleep(50);   // shouldn't take more than 50ms to hardware->serial port->computer ->read happens-> ims object
            if (this._MForce.IsOpen)
            {
                // Anything that arrives after the 50 ms wait is left in the buffer for the next
                // read.
                if (this._MForce.BytesToRead >= 1)
                {
                    string str = null;
                    str = this._MForce.ReadExisting;
                    // Replies that don't start with the echoed command are dropped without being
                    // processed.
                    if (str.StartsWith("EX M1"))    //  <--Check for Echo
                    {
                        this._IMS.Process(str);
                    }
                }
            }
        }

        /// <summary>
        /// Write a command to MForce.
        /// </summary>
        /// <param name="command">Command to be written.</param>
        /// <param name="value">Value of the command.</param>
        public void WriteCommand(IMSCommands command, string value)
        {
            // Polling is paused while the command goes out so that a poll doesn't interleave with
            // it, then resumed after the delay.
            Interlocked.Increment(ref this._WritesInProgress);

            try
            {
                if (this._MForce.IsOpen)
                {
                    // Write errors are swallowed, so the caller can't tell whether the command was
                    // sent.
                    this.Write(this._IMS.ConvertToBuffer(command, value));
                }
            }
            catch (Exception)
            {
            }

            // Small delay is needed for sending a follow up command.
            Thread.Sleep(25);

            Interlocked.Decrement(ref this._WritesInProgress);
        }

        /// <summary>
        /// Write a command to MForce.
        /// </summary>
        /// <param name="command">Command to be written.</param>
        /// <param name="value">Command of the value.</param>
        public void WriteCommand(IMSCommands command, IMSCommands value)
        {
            Interlocked.Increment(ref this._WritesInProgress);
            
            try
            {
                if (this._MForce.IsOpen)
                {
                    // The second command is sent as its enum name, so renaming a member changes
                    // the text sent to the drive.
                    this.Write(this._IMS.ConvertToBuffer(command, Enum.GetName(typeof(IMSCommands), value)));
                }
            }
            catch (Exception)
            {
            }

            // Small delay is needed for sending a follow up command.
            Thread.Sleep(25);

            Interlocked.Decrement(ref this._WritesInProgress);
        }
        #endregion

        #region private Methods

        private void Write(byte[] buffer)
        {
            try
            {
                if (this._MForce.IsOpen)
                {
                    string text = Encoding.ASCII.GetString(buffer);
                    // Any buffer that contains "MR" marks the valve as moving before the bytes are
                    // written, even if "MR" is only part of a value.
                    if (text.Contains("MR"))
                    {
                        this._IMS.IsMoving = true;
                    }
                    this._MForce.Write(buffer);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
