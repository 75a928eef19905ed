/*
 * Bindable view of one temperature zone. The measured Value comes from the calibration base, and
 * assembly code sets heater, safety and setpoint state through internal setters. AdjustedValue
 * reports the active setpoint when the reading lies within a plus-or-minus variance of it, and
 * otherwise pulls the reading that variance toward the setpoint. The active setpoint is the alias
 * when alias mode is on. Status formats AdjustedValue next to that setpoint. Changes to Setpoint,
 * SetpointAlias or the alias flag re-announce Status, and a change to Value also re-announces
 * AdjustedValue, so bindings refresh.
 */
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Belrador.SLX.Events.Handlers;
using Prism.Events;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    public class TemperatureZoneItem
        : BindableCalibrationItem<double>, ITemperatureZone<double>, ITemperatureZoneReadOnly<double>
    {
        /// <summary>
        /// Half-width of the band around the setpoint; defaults to 1.
        /// </summary>
        private readonly double _PlusOrMinusVariance;

        private byte _HeaterMax;
        private bool _IsSafetyTripped;
        private double _Setpoint;
        private double _SetpointAlias;
        private bool _IsSetpointAliasEnabled;
        private byte _HeaterPower;
        private bool _Disposed;

        public TemperatureZoneItem(IEventAggregator eventAggregator, string name, double plusOrMinusVariance = 1)
            : base(eventAggregator, name)
        {
            _PlusOrMinusVariance = plusOrMinusVariance;
            // The object listens to its own PropertyChanged so a change to the base's Value also
            // announces the derived Status and AdjustedValue.
            SubscribeToEvents();
        }

        public byte HeaterMax
        {
            get
            {
                return _HeaterMax;
            }
            internal set
            {
                SetProperty(ref _HeaterMax, value, "HeaterMax");
            }
        }

        public byte HeaterPower
        {
            get
            {
                return _HeaterPower;
            }
            internal set
            {
                SetProperty(ref _HeaterPower, value, "HeaterPower");
            }
        }

        public bool IsSafetyTripped
        {
            get
            {
                return _IsSafetyTripped;
            }
            internal set
            {
                SetProperty(ref _IsSafetyTripped, value, "IsSafetyTripped");
            }
        }

        public double Setpoint
        {
            get
            {
                return _Setpoint;
            }
            internal set
            {
                // Status is re-announced only when SetProperty reports a real change; the same
                // holds for the alias setters below.
                if (SetProperty(ref _Setpoint, value, "Setpoint"))
                {
                    RaisePropertyChanged("Status");
                }
            }
        }

        public string Status
        {
            get
            {
                // Picks the alias while alias mode is on, the same choice GetClampedValue makes.
                var theSetpoint = _Setpoint;
                if (IsSetpointAliasEnabled)
                {
                    theSetpoint = _SetpointAlias;
                }
                // N0 rounds to whole numbers using the current culture's separators. An
                // AdjustedValue of 99.6 with setpoint 100 gives "100 (100)".
                return string.Format("{0} ({1})", AdjustedValue.ToString("N0"), theSetpoint.ToString("N0"));
            }
        }

        public double AdjustedValue
        {
            get
            {
                return GetClampedValue();
            }
        }

        public bool IsSetpointAliasEnabled
        {
            get
            {
                return _IsSetpointAliasEnabled;
            }
            internal set
            {
                if (SetProperty(ref _IsSetpointAliasEnabled, value, "IsSetpointAliasEnabled"))
                {
                    RaisePropertyChanged("Status");
                }
            }
        }

        public double SetpointAlias
        {
            get
            {
                return _SetpointAlias;
            }
            internal set
            {
                if (SetProperty(ref _SetpointAlias, value, "SetpointAlias"))
                {
                    RaisePropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// This item exposes no controller: reading Controller through ITemperatureZone throws
        /// NotSupportedException.
        /// </summary>
        ITemperatureZoneController<double> ITemperatureZone<double>.Controller => throw new NotSupportedException();

        private void SubscribeToEvents()
        {
            PropertyChanged += TemperatureZoneItem_PropertyChanged;
        }

        private void TemperatureZoneItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Value))
            {
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(AdjustedValue));
            }
        }

        private void UnsubscribeFromEvents()
        {
            PropertyChanged -= TemperatureZoneItem_PropertyChanged;
        }

        /// <summary>
        /// Example with variance 1 and setpoint 100: Value 100.8 returns 100, Value 105 returns
        /// 104, and Value 95 returns 96. Outside the band the reading moves one variance toward the
        /// setpoint instead of stopping at the band edge.
        /// </summary>
        private double GetClampedValue()
        {
            var theSetpoint = Setpoint;
            if (IsSetpointAliasEnabled)
            {
                theSetpoint = SetpointAlias;
            }

            // Within tolerance
            if (Math.Abs(theSetpoint - Value) <= _PlusOrMinusVariance)
            {
                return theSetpoint;
            }

            if (Value > theSetpoint)
            {
                return Value - _PlusOrMinusVariance;
            }

            return Value + _PlusOrMinusVariance;
        }

        ~TemperatureZoneItem()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the self-subscription is released, and later calls return at once through
        /// _Disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                UnsubscribeFromEvents();
            }

            _Disposed = true;
        }
    }
}
