/*
 * Represents a byte-valued board component that can also be set and read as a bool. The bool
 * setter converts the flag to a byte and stores it through the base class. When the base reports a
 * change, it publishes a SolenoidEvent carrying the stored byte converted back to bool, together
 * with the board number, name and key.
 */
using Belrador.Common.Functions.Converters;
using Prism.Events;
using Belrador.SLX.Events;

namespace Belrador.SL2.Models
{
    using Base;
    using Interfaces;
    using System.Diagnostics;

    /// <summary>
    /// The debugger steps over this class's code rather than into it.
    /// </summary>
    [DebuggerStepThrough]
    internal class AnalogOut : UnicardComponent<AnalogOutEvent, AnalogOutEventArgs, byte>, IComponentSetValue<bool>, IComponentValue<bool>
    {
        public AnalogOut(IEventAggregator eventAggregator, byte boardNumber, string key, string name, bool virtualComponent = false)
            : base(eventAggregator, boardNumber, key, name)
        {
            SetIsVirtualComponent(virtualComponent);
        }

#region Implementation of IComponentSetValue<out bool>

        bool IComponentSetValue<bool>.SetValue(bool value)
        {
            var valueChanged = base.SetValue(ConvertTo.BoolToByte(value));
            // Unlike the heater's bool setter, there is no CanPublishEvents check here. The event
            // goes out whenever the base reports a change and an aggregator exists.
            if (valueChanged)
                EventAggregator?.GetEvent<SolenoidEvent>().Publish(new SolenoidEventArgs(ConvertTo.ByteToBool(Value), BoardNumber, Name, Key));
        
            return valueChanged;
        }

        bool IComponentValue<bool>.Value
        {
            get { return ConvertTo.ByteToBool(Value); }
        }
        #endregion
    }
}
