/*
 * Wraps one value of any type as a bindable property. Value raises Prism's change notification
 * under the Name given at construction, not under "Value".
 */
using Prism.Mvvm;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    public class BindableItem<TValue> : BindableBase
    {
        private TValue _Value;

        public BindableItem(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public TValue Value
        {
            get
            {
                return _Value;
            }
            set
            {
                SetProperty(ref _Value, value, Name);
            }
        }
    }
}
