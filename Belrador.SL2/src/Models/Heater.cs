/*
 * Models a double-valued board heater that can also be switched as a bool. It owns child
 * components for maximum, power, setpoint alias and alias enable. A replaceable HeaterConfig backs
 * the controller flag and the C1 to C3 values. The constructor subscribes to its own and
 * HeaterMax's PropertyChanged and turns "Value" changes into the typed SetpointChanged and
 * HeaterMaxChanged events. Dispose removes those subscriptions. SetCanPublishEvents passes the
 * same flag on to all four children.
 */
using Prism.Events;
using System.ComponentModel;
using Belrador.SL2.Handlers;
using Belrador.SLX.Events;

namespace Belrador.SL2.Models
{
    using Base;
    using Belrador.Common.Functions.Converters;
    using Interfaces;

    internal sealed class Heater : UnicardComponent<HeaterEvent, HeaterEventArgs, double>, IComponentSetValue<bool>, IComponentValue<bool>, IHeaterConfig
    {
        private HeaterConfig _HeaterConfig;
        private bool _Disposed;
        public Heater(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
            // This default config stays in use until SetHeaterConfig replaces it.
            // IsControllerEnabled and C1 to C3 always read from whichever config is current.
            _HeaterConfig = new HeaterConfig(false, 300.0, 50.0, 5.0);
            HeaterMax = new HeaterMax(eventAggregator, boardNumber, key, name);
            HeaterPower = new HeaterPower(eventAggregator, boardNumber, key, name);
            SetpointAlias = new SetpointAlias(eventAggregator, boardNumber, key, name);
            SetpointAliasEnable = new SetpointAliasEnable(eventAggregator, boardNumber, key, name);

            // Listening to its own PropertyChanged means every change of this heater's Value is
            // reported as a setpoint change.
            PropertyChanged += Setpoint_PropertyChanged;
            HeaterMax.PropertyChanged += HeaterMax_PropertyChanged;
        }

        internal event HeaterMaxChangedEventHandler HeaterMaxChanged;

        internal event HeaterSetpointChangedEventHandler SetpointChanged;

        public HeaterMax HeaterMax { get; }
        public HeaterPower HeaterPower { get; }
        public int HeaterPowerOffset { get; private set; }

        public SetpointAlias SetpointAlias { get; }
        public SetpointAliasEnable SetpointAliasEnable { get; }

        #region Implementation of IComponentValue<bool>

        bool IComponentValue<bool>.Value
        {
            get { return ConvertTo.DoubleToBool(Value); }
        }

        #endregion Implementation of IComponentValue<bool>

        /// <summary>
        /// This returns the same config object that the public IHeaterConfig members read from.
        /// </summary>
        internal IHeaterConfig HeaterConfig { get { return _HeaterConfig; } }

        #region Implementation of IHeaterConfig

        public bool IsControllerEnabled { get { return _HeaterConfig.IsControllerEnabled; } }

        internal double HeaterVT1 { get; set; }

        internal double HeaterVT2 { get; set; }

        public double C1 { get { return _HeaterConfig.C1; } }

        public double C2 { get {return _HeaterConfig.C2;} }
        public double C3 { get { return _HeaterConfig.C3; } }

        #endregion Implementation of IHeaterConfig

        public override void SetCanPublishEvents(bool value)
        {
            base.SetCanPublishEvents(value);
            HeaterMax.SetCanPublishEvents(value);
            HeaterPower.SetCanPublishEvents(value);
            SetpointAlias.SetCanPublishEvents(value);
            SetpointAliasEnable.SetCanPublishEvents(value);
        }

        #region Implementation of IComponentSetValue<in bool>

        /// <summary>
        /// The flag is converted to a double and stored through the base. A SolenoidEvent goes out
        /// only when the value changed and publishing is enabled. It carries the stored double
        /// converted back to bool.
        /// </summary>
        bool IComponentSetValue<bool>.SetValue(bool value)
        {
            var valueChanged = base.SetValue(ConvertTo.BoolToDouble(value));
            if (valueChanged && CanPublishEvents)
                EventAggregator?.GetEvent<SolenoidEvent>().Publish(new SolenoidEventArgs(ConvertTo.DoubleToBool(Value), BoardNumber, Name, Key));

            return valueChanged;
        }

        #endregion Implementation of IComponentSetValue<in bool>

        /// <summary>
        /// This swaps the whole config reference. The IHeaterConfig getters reflect the new object
        /// immediately.
        /// </summary>
        internal void SetHeaterConfig(HeaterConfig value)
        {
            _HeaterConfig = value;
        }

        internal void SetHeaterPowerOffset(int value)
        {
            HeaterPowerOffset = value;
        }



        private void HeaterMax_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an exact, case-sensitive match on "Value" triggers the event. Other property
            // names are ignored.
            if (0 == string.Compare(e.PropertyName, "Value"))
                RaiseHeaterMaxChanged();
        }

        private void RaiseHeaterMaxChanged()
        {
            HeaterMaxChanged?.Invoke(this, HeaterMax.Value);
        }

        private void RaiseSetpointChanged()
        {
            SetpointChanged?.Invoke(this, Value);
        }

        private void Setpoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (0 == string.Compare(e.PropertyName, "Value"))
                RaiseSetpointChanged();
        }



        #region IDisposable stuff

        /// <summary>
        /// The _Disposed flag ensures the handlers are detached only once. The base Dispose is
        /// still called on every invocation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    PropertyChanged -= Setpoint_PropertyChanged;
                    HeaterMax.PropertyChanged -= HeaterMax_PropertyChanged;
                }
                _Disposed = true;
            }
            base.Dispose(disposing);
        }
        #endregion IDisposable stuff
    }
}
