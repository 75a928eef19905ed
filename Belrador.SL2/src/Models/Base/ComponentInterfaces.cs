using System.ComponentModel;

namespace Belrador.SL2.Models.Base
{
    /// <summary>
    /// Identity of a board component: Key is the I/O map property, Name the mapped name.
    /// </summary>
    public interface IComponentBase
    {
        string Name { get; }
        string Key { get; }
        byte BoardNumber { get; }
    }

    public interface IComponentValue<T>
    {
        T Value { get; }
    }

    public interface IComponentSetValue<T> : IComponentValue<T>
    {
        /// <summary>
        /// Returns false when the value did not change.
        /// </summary>
        bool SetValue(T value);
    }

    public interface ICanPublishEvents
    {
        bool CanPublishEvents { get; }
        void SetCanPublishEvents(bool value);
    }

    /// <summary>
    /// A gain or zero: a pending Setpoint that ApplySetpoint makes the Value and LoadSetpoint
    /// resets from it.
    /// </summary>
    public interface ICalibrationItem<T> : IComponentSetValue<T>
    {
        T Setpoint { get; set; }
        void ApplySetpoint();
        void LoadSetpoint();
    }

    public interface ICalibrationItems
    {
        ICalibrationItem<int> Gain { get; }
        ICalibrationItem<int> Zero { get; }
    }

    public interface ICalibration<T> : IComponentValue<T>, ICalibrationItems, INotifyPropertyChanged
    {
        string Name { get; }
        IComponentSetValue<string> DisplayName { get; }
    }

    public interface ICalibrationSetValue<T> : ICalibration<T>, IComponentSetValue<T>
    {
    }
}
