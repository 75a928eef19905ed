/*
 * Backs a diagnostics view for driving an instrument's pressure voltage output by hand on two
 * channels. The internal constructor takes the instrument's output object, builds three commands
 * and resets both channels. The toggle command switches diagnostic mode on that output, and
 * switching it off also resets both channels. Each set command sends its channel's current
 * setpoint to the output.
 */
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Prism.Events;
using System;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
    public sealed class PressureVoltageOutputControlViewModel : BelradorViewModelBase
    {
        /// <summary>
        /// Sets no output object and builds no commands; only the internal constructor does both.
        /// </summary>
        public PressureVoltageOutputControlViewModel()
        {
        }

        internal PressureVoltageOutputControlViewModel(
            IEventAggregator eventAggregator,
            Instrument instrument)
            : base(eventAggregator)
        {
            // Must be assigned before Initialize runs, because Reset inside it calls this output.
            _PressureVoltageOutput = instrument.PressureVoltageOutput;
            Initialize();
        }

        public AnalogOutsViewModel AnalogOuts
        {
            get
            {
                // Forwarded straight from the output object rather than held by this view model.
                return _PressureVoltageOutput.AnalogOuts;
            }
        }

        public double CH1PressureSetpoint
        {
            get
            {
                return _CH1PressureSetpoint;
            }
            set
            {
                SetProperty(ref _CH1PressureSetpoint, value);
            }
        }

        public double CH2PressureSetpoint
        {
            get
            {
                return _CH2PressureSetpoint;
            }
            set
            {
                SetProperty(ref _CH2PressureSetpoint, value);
            }
        }
        public BelradorCommand EnableDiagnosticToggleCommand
        {
            get; private set;
        }

        public bool IsDiagnosticsEnabled
        {
            get
            {
                return _IsDiagnosticsEnabled;
            }
            private set
            {
                SetProperty(ref _IsDiagnosticsEnabled, value);
            }
        }

        public BelradorCommand SetCH1PressureCommand
        {
            get; private set;
        }

        public BelradorCommand SetCH2PressureCommand
        {
            get; private set;
        }

        /// <summary>
        /// The parameter is the requested toggle state; Convert.ToBoolean accepts a bool or a
        /// string such as "True". A null parameter returns before anything changes.
        /// </summary>
        private void EnableDiagnosticToggleExecute(object obj)
        {
            if (obj == null)
                return;

            try
            {
                bool enableDiagnostics = Convert.ToBoolean(obj);
                // The bound flag is updated before the output's mode is switched.
                IsDiagnosticsEnabled = enableDiagnostics;

                if (enableDiagnostics)
                    _PressureVoltageOutput.EnableDiagnosticMode();
                else
                {
                    // After leaving diagnostic mode, Reset zeroes both setpoints and resets the
                    // voltage output on both channels.
                    _PressureVoltageOutput.DisableDiagnosticMode();
                    Reset();
                }
            }
            catch { }
        }

        private void Initialize()
        {
            EnableDiagnosticToggleCommand = new BelradorCommand(EnableDiagnosticToggleExecute);
            SetCH1PressureCommand = new BelradorCommand(SetCH1PressureExecute);
            SetCH2PressureCommand = new BelradorCommand(SetCH2PressureExecute);

            // Starts both channels with a zero setpoint and a reset voltage output.
            Reset();
        }

        private void Reset()
        {
            this.CH1PressureSetpoint = 0;
            this.CH2PressureSetpoint = 0;
            _PressureVoltageOutput.ResetVoltageOutput(Channel.One);
            _PressureVoltageOutput.ResetVoltageOutput(Channel.Two);
        }

        private void SetCH1PressureExecute(object obj)
        {
            // The command parameter is ignored; the value sent is whatever the bound setpoint
            // holds at the time, and IsDiagnosticsEnabled is not checked here.
            _PressureVoltageOutput.SetManualPressureVoltage(this.CH1PressureSetpoint, Channel.One);
        }

        private void SetCH2PressureExecute(object obj)
        {
            _PressureVoltageOutput.SetManualPressureVoltage(this.CH2PressureSetpoint, Channel.Two);
        }

        private double _CH1PressureSetpoint;
        private double _CH2PressureSetpoint;
        private bool _IsDiagnosticsEnabled;
        private readonly PressureVoltageOutput _PressureVoltageOutput;
    }
}
