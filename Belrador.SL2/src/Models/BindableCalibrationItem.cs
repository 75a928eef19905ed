using Prism.Events;
using Prism.Mvvm;
using System.Runtime.CompilerServices;

namespace Belrador.SL2.Models
{
    using Belrador.MVVM.Models;
    using Interfaces;
    using Models.Base;

    /// <summary>
    /// This class is a copy of the CalibrationItem class.
    /// It is used as a property datatype in Virtual command payload class.
    /// </summary>
    /// <typeparam name="TValue">The TValue can be a double or int</typeparam>
    public partial class BindableCalibrationItem<TValue> : BindableBase, ICalibration<TValue>
    {
        TValue _Value;
        /// <summary>
        /// Each sub-item gets board number 0 and uses the name as both its key and its display
        /// name, so it is never tied to a real board position.
        /// </summary>
        public BindableCalibrationItem(IEventAggregator eventAggregator, string name)
        {
            Name = name;

            DisplayName = new DisplayName(eventAggregator, 0, name, name);
            Gain = new GainSetpoint(eventAggregator, 0, name, name);
            Zero = new ZeroSetpoint(eventAggregator, 0, name, name);
        }

        /// <summary>
        /// The name of the component
        /// </summary>
        public string Name { get; }

        public IComponentSetValue<string> DisplayName { get; }
        public ICalibrationItem<int> Gain { get; }
        public ICalibrationItem<int> Zero { get; }

        /// <summary>
        /// Only code inside this assembly can set the value; SetProperty raises PropertyChanged
        /// only when the new value differs from the current one.
        /// </summary>
        public TValue Value
        {
            get { return _Value; }
            internal set { SetProperty(ref _Value, value); }
        }
    }
}
