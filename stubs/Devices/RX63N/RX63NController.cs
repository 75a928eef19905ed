// Stand-in for the Flow Professor board's serial link, the RX63N controller of BelradorFP. Its wire
// protocol (commands, frames, checksum) appears nowhere in the station's code, so this keeps the
// board's state in memory: the pressure reading, atmosphere, gain, zero, motor position and busy
// flag, and the valve. Once started it raises PressureUpdated and the communication event on its
// communication interval, and only where its Comport is not 0. Compiled into BelradorFP by
// BelradorFP.csproj (FlowProfessorBase derives from it).
using System;
using System.Threading;
using BelradorFP.Events.Communication;
using BelradorFP.Instrument;
using BelradorFP.Modules.Pressure.Models;
using Prism.Events;
using Prism.Mvvm;

namespace BelradorFP.Modules.RX63N
{
    public class RX63NController : BindableBase
    {
        /// <summary>
        /// Motor speed: the 4.2 ms per step the station waits for (AdjustCS1200).
        /// </summary>
        private const double SECS_PER_STEP = 0.0042;
        /// <summary>
        /// 12-bit converter over 0 to 15 psia, the scale the station uses for its own counts.
        /// </summary>
        private const double FULL_SCALE_PSIA = 15d;
        private const int FULL_SCALE_COUNTS = 4095;

        private readonly IEventAggregator _EventAggregator;
        private readonly byte _DeviceId;
        private readonly int _CommunicationIntervalMS;
        private readonly object _PollLock = new object();
        private Timer _Timer;
        private double _AtmospherePsia;
        private int _Gain;
        private int _Zero;
        private bool _IsCommunicating;
        private DateTime _MotorBusyUntilUtc = DateTime.MinValue;

        public RX63NController(FlowProfessorParameters parameters)
        {
            _EventAggregator = parameters.EventAggregator;
            _DeviceId = parameters.DeviceId;
            _CommunicationIntervalMS = parameters.CommunicationIntervalMS;
            Comport = parameters.Comport;
            _AtmospherePsia = parameters.InitialAtmospherePsia;
            _Gain = parameters.InitialGain;
            _Zero = parameters.InitialZero;
            // With no manifold attached the sensor reads the air around it.
            Psia = parameters.InitialAtmospherePsia;
        }

        public event Action<IFPPressureData> PressureUpdated;

        public byte Comport { get; }

        public double Psia { get; }

        public int PressureDAC => (int)Math.Round(Math.Max(0, Math.Min(Psia, FULL_SCALE_PSIA)) / FULL_SCALE_PSIA * FULL_SCALE_COUNTS);

        public double AtmospherePsia
        {
            get { return _AtmospherePsia; }
            set { SetProperty(ref _AtmospherePsia, value); }
        }

        public int Gain
        {
            get { return _Gain; }
            set { SetProperty(ref _Gain, value); }
        }

        public int Zero
        {
            get { return _Zero; }
            set { SetProperty(ref _Zero, value); }
        }

        public bool IsCommunicating
        {
            get { return _IsCommunicating; }
            private set { SetProperty(ref _IsCommunicating, value); }
        }

        public bool IsMotorBusy => DateTime.UtcNow < _MotorBusyUntilUtc;

        /// <summary>
        /// The board's own step count: not clamped, it follows every command.
        /// </summary>
        public int MotorPosition { get; private set; }

        public bool IsValveOpen { get; private set; }

        /// <summary>
        /// Starts polling every CommunicationIntervalMS; does nothing for a disabled board (Comport 0)
        /// or when already started.
        /// </summary>
        public void StartCommunication()
        {
            if (Comport == 0 || _Timer != null)
            {
                return;
            }

            _Timer = new Timer(_ => Poll(), null, 0, _CommunicationIntervalMS);
        }

        /// <summary>
        /// Polls once now, so the current values are raised again.
        /// </summary>
        public void Refresh()
        {
            if (Comport == 0)
            {
                return;
            }

            Poll();
        }

        public virtual void SpinMotorOpen(int steps) => SpinMotor(steps);

        public virtual void SpinMotorClose(int steps) => SpinMotor(-steps);

        public void OpenValve() => IsValveOpen = true;

        public void CloseValve() => IsValveOpen = false;

        /// <summary>
        /// Fire and forget: the motor stays busy for the time the steps take.
        /// </summary>
        private void SpinMotor(int signedSteps)
        {
            if (signedSteps == 0)
            {
                return;
            }

            MotorPosition += signedSteps;
            _MotorBusyUntilUtc = DateTime.UtcNow.AddSeconds(Math.Abs(signedSteps) * SECS_PER_STEP);
        }

        private void Poll()
        {
            // A poll still running (slow subscribers) makes the next one skip.
            if (!Monitor.TryEnter(_PollLock))
            {
                return;
            }

            try
            {
                IsCommunicating = true;
                PressureUpdated?.Invoke(new FPPressureData(DateTimeOffset.UtcNow, Psia, AtmospherePsia, PressureDAC));
                _EventAggregator?.GetEvent<RX63NCommunicationEvent>().Publish(new RX63NCommunicationEventArgs(IsCommunicating, _DeviceId));
            }
            finally
            {
                Monitor.Exit(_PollLock);
            }
        }
    }
}
