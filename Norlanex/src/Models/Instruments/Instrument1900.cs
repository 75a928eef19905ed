/*
 * Hardware controller for the instrument board, built on UnicardController<Map>. The constructor
 * sets the ready contact type, creates the analog, binary, pressure, voltage and LED groups,
 * configures the sensors, creates one rotary valve controller per channel, and then calls Start.
 * Each communicate cycle runs the base exchange and then both valve controllers. Refresh updates
 * pressure sensors, communication state, valves, binary inputs and LEDs in that order.
 * E1900DataProcessed exposes the base DataProcessed event under this name.
 */
using Belrador.Common.Enums;
using Belrador.IMS.Valves.Interfaces;
using Belrador.MVVM.Models;
using Belrador.SL2.Controllers;
using Belrador.SLX.Events.Handlers;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;

namespace Norlanex.Models.Instruments
{
    internal sealed class Instrument1900 : UnicardController<Map>, IRefreshable
    {
        private const double ENCODER_VOLTAGE_MULTIPLE = 0.0012207;

        /// <summary>
        /// Voltage sensors must exist and be configured before InitializeRotaryValves, which hands
        /// each channel's sensor to its valve controller. Start runs last, after every group and
        /// both valve controllers are assigned.
        /// </summary>
        public Instrument1900(InstrumentParameters parameters) : base(parameters.UnicardParameters)
        {
            SetGCReadyContactType(ContactType.NormallyOpen);

            AnalogOuts = new AnalogOuts(this);
            BinaryOuts = new BinaryOuts(this);
            BinaryIns = new BinaryIns(this);
            PressureSensors = new PressureSensors(this);
            ConfigurePressureSensors();

            VoltageSensors = new VoltageSensors(this);
            ConfigureVoltageSensors();

            LEDs = new LEDs(this);

            InitializeRotaryValves(parameters);

            Start();
        }


        /// <summary>
        /// Custom accessors forward subscriptions to the base DataProcessed event, so handlers
        /// added here are the ones the base raises.
        /// </summary>
        internal event DataProcessedEventHandler E1900DataProcessed
        {
            add { DataProcessed += value; }

            remove { DataProcessed -= value; }
        }

        internal AnalogOuts AnalogOuts { get; private set; }

        internal BinaryIns BinaryIns { get; private set; }

        internal BinaryOuts BinaryOuts { get; private set; }

        internal IRotaryValveController CH1RotaryValve { get; private set; }

        internal IRotaryValveController CH2RotaryValve { get; private set; }

        internal LEDs LEDs { get; private set; }

        internal PressureSensors PressureSensors { get; private set; }

        internal VoltageSensors VoltageSensors { get; private set; }

        public override void Refresh()
        {
            PressureSensors.Refresh();
            RefreshIsCommunicating();

            CH1RotaryValve.Refresh();
            CH2RotaryValve.Refresh();

            BinaryIns.Refresh();

            LEDs.Refresh();
        }

        /// <summary>
        /// On every cycle, both valve controllers communicate after the base exchange has finished.
        /// </summary>
        protected override void Communicate()
        {
            base.Communicate();
            CH1RotaryValve.Communicate();
            CH2RotaryValve.Communicate();
        }
        private void ConfigurePressureSensors()
        {
            // Positions 1 and 2 are configured as dedicated pressure sensors, while positions 3 to
            // 8 are analog inputs flagged as pressure sensors. All eight get the same range value,
            // 14.50.
            ConfigurePressureSensor("Position1Pressure").SetSensorRange(14.50);
            ConfigurePressureSensor("Position2Pressure").SetSensorRange(14.50);

            // ConfigureAnalogIn is called twice per position, once for the pressure flag and once
            // for the range, looking up the same name each time.
            ConfigureAnalogIn("Position3Pressure").SetIsPressureSensor(true);
            ConfigureAnalogIn("Position3Pressure").SetSensorRange(14.50);

            ConfigureAnalogIn("Position4Pressure").SetIsPressureSensor(true);
            ConfigureAnalogIn("Position4Pressure").SetSensorRange(14.50);

            ConfigureAnalogIn("Position5Pressure").SetIsPressureSensor(true);
            ConfigureAnalogIn("Position5Pressure").SetSensorRange(14.50);

            ConfigureAnalogIn("Position6Pressure").SetIsPressureSensor(true);
            ConfigureAnalogIn("Position6Pressure").SetSensorRange(14.50);

            ConfigureAnalogIn("Position7Pressure").SetIsPressureSensor(true);
            ConfigureAnalogIn("Position7Pressure").SetSensorRange(14.50);

            ConfigureAnalogIn("Position8Pressure").SetIsPressureSensor(true);
            ConfigureAnalogIn("Position8Pressure").SetSensorRange(14.50);
        }
        private void ConfigureVoltageSensors()
        {
            // Both rotary valve voltage sensors share the same value multiple, a gain of 1000 and
            // a zero of 0.
            ConfigureVoltageSensor("CH1RotaryValve").SetValueMultiple(ENCODER_VOLTAGE_MULTIPLE);
            ConfigureVoltageSensor("CH2RotaryValve").SetValueMultiple(ENCODER_VOLTAGE_MULTIPLE);

            VoltageSensors.CH1RotaryValve.Gain.SetValue(1000);
            VoltageSensors.CH1RotaryValve.Zero.SetValue(0);

            VoltageSensors.CH2RotaryValve.Gain.SetValue(1000);
            VoltageSensors.CH2RotaryValve.Zero.SetValue(0);
        }
        private void InitializeRotaryValves(InstrumentParameters parameters)
        {
            // Each channel's controller is bound to its own voltage sensor, so
            // ConfigureVoltageSensors must already have run.
            CH1RotaryValve = RotaryValveControllerFactory.Create(parameters, VoltageSensors.CH1RotaryValve,
                Channel.One);


            CH2RotaryValve = RotaryValveControllerFactory.Create(parameters, VoltageSensors.CH2RotaryValve,
                Channel.Two);
        }

    }
}
