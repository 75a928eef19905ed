/*
 * Per-channel base that gives the sampling and calibration processes a view of one channel of a
 * shared Instrument. Status, rotary valve, flow device, LEDs and the active-voltage output are
 * looked up on the instrument by this channel each time they are read, and setters write straight
 * through to it. The first constructor builds its state from the channel configuration. The second
 * takes that state from an existing channel, so another timer with its own status publisher works
 * against the same instrument, pressure object and identifiers.
 */
using System;
using System.Reflection;
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.Common.Modules.Process;
using Belrador.Common.Modules.Timers;
using Belrador.IMS.RotaryValvePositions;
using Belrador.IMS.Valves.Interfaces;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models.Channel;
using Prism.Events;

namespace Norlanex.Models.Core.Base
{
    internal abstract class CoreChannelBase : TimerBase, IDisposable
    {
        internal string LogDirectory { get; }


        /// <summary>
        /// ChannelPressure is built here from the channel configuration, including whether position
        /// pressure sensors are used; channels created by the second constructor reuse this same
        /// object.
        /// </summary>
        internal CoreChannelBase(IEventAggregator eventAggregator, Instrument instrument, IChannelConfiguration channelConfig,
            string logDirectory) : base(new ProcessStatusPublisher(eventAggregator, "Core", channelConfig.Channel.GetDisplayName()), 500)
        {
            _Instrument = instrument;
            EventAggregator = eventAggregator;
            Channel = channelConfig.Channel;
            ChannelName = Channel.GetDisplayName();
            ChannelId = Channel.ToByte();
            LogDirectory = logDirectory;
            ChannelPressure = new ChannelPressure(eventAggregator, instrument, channelConfig.Channel,
                channelConfig.UsesPositionPressureSensors());
            SoftwareVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Takes every field from the given channel instead of from configuration, and uses the
        /// caller's status publisher in place of the one the first constructor creates.
        /// </summary>
        internal CoreChannelBase(CoreChannelBase core, IProcessStatusPublisher processStatusPublisher) : base(processStatusPublisher, 500)
        {
            _Instrument = core._Instrument;
            EventAggregator = core.EventAggregator;
            Channel = core.Channel;
            ChannelName = core.ChannelName;
            ChannelId = core.ChannelId;
            LogDirectory = core.LogDirectory;
            ChannelPressure = core.ChannelPressure;
            SoftwareVersion = core.SoftwareVersion;
        }

        internal double AtmospherePsia => ChannelPressure.AtmospherePsia;

        internal Battery Battery => _Instrument.Battery;

        internal Channel Channel { get; private set; }

        internal byte ChannelId { get; private set; }

        internal string ChannelName { get; private set; }

        internal string InstrumentSerialNumber => _Instrument.SerialNumber;

        internal CommunicationViewModel Communication => _Instrument.Communication;

        internal IEventAggregator EventAggregator { get; private set; }

        /// <summary>
        /// Communication state is asked of the instrument's communication view model for this
        /// channel on every read; derived channels may override it.
        /// </summary>
        internal virtual bool IsCommunicating
        {
            get { return Communication.GetIsChannelCommunicating(Channel); }
        }

        internal string SoftwareVersion { get; private set; }

        protected ChannelPressure ChannelPressure { get; private set; }

        /// <summary>
        /// FlowProfessor and RotaryValveController are resolved on each access, so the position
        /// properties built on them reflect whatever the instrument returns at that moment.
        /// </summary>
        protected E1900FlowProfessor FlowProfessor => _Instrument.GetFlowProfessor(Channel);
        protected IntakePump IntakePump => _Instrument.IntakePump;

        /// <summary>
        /// Both get and set go to the instrument's channel-active voltage output for this channel;
        /// nothing is cached here.
        /// </summary>
        protected bool IsChannelActive
        {
            get { return _Instrument.ChannelActiveVoltageOutput.GetIsChannelActive(Channel); }

            set { _Instrument.ChannelActiveVoltageOutput.SetIsChannelActive(Channel, value); }
        }

        /// <summary>
        /// The LED is fetched by channel on each access, and setting the property calls SetValue on
        /// that LED.
        /// </summary>
        protected bool IsSamplingLEDOn
        {
            get { return _Instrument.LEDs.GetLED(Channel).Value; }
            set { _Instrument.LEDs.GetLED(Channel).SetValue(value); }
        }

        internal IRotaryValvePosition CurrentRotaryPosition => RotaryValveController.CurrentPosition;

        internal int CurrentCS1200Position => FlowProfessor.CurrentStepPosition;

        internal RotaryValvePositionCollectionBase RotaryPositions => RotaryValveController.RotaryPositions;

        protected IRotaryValveController RotaryValveController => _Instrument.GetRotaryValveController(Channel);


        protected VoltageSensors VoltageSensors => _Instrument.VoltageSensors;

        public void SaveCalibrationData()
        {
            _Instrument.SaveCalibrationData();
        }

        public void SendLinkActive()
        {
            _Instrument.SendLinkActive();
        }

        protected void ResetFlowRateVoltageOutput()
        {
            _Instrument.FlowRateVoltageOutput.ResetVoltageOutput(Channel);
        }
        private Instrument _Instrument;
    }
}
