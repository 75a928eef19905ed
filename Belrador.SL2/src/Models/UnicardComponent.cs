/*
 * Generic base for components that belong to a unicard. It extends ComponentValue with a companion
 * DisplayName component and a virtual-component flag. The DisplayName is built from the same board
 * number, key and name, so it starts out holding the component's own name.
 */
using Belrador.MVVM.Events;
using Belrador.MVVM.Models;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class UnicardComponent<TEvent, TEventArgs, TValue>
        : ComponentValue<TEvent, TEventArgs, TValue>, IUnicardComponent, IVirtualUnicardComponent, IComponentSetValue<TValue>
            where TEvent : PubSubEvent<TEventArgs>, new()
            where TEventArgs : GenericChangedEventArgs<TValue>, IPropertyChangedEventArgs, new()
    {
        public UnicardComponent(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
            : base(eventAggregator, boardNumber, key, name)
        {
            DisplayName = new DisplayName(eventAggregator, boardNumber, key, name);
        }

        /// <summary>
        /// Virtual so subclasses can supply a different display name, though the base instance is
        /// still created in the constructor.
        /// </summary>
        public virtual IComponentSetValue<string> DisplayName { get; }
        /// <summary>
        /// Only subclasses can change it, through SetIsVirtualComponent; AnalogIn does so from a
        /// constructor argument.
        /// </summary>
        public bool IsVirtualComponent { get; private set; } = false;

        protected void SetIsVirtualComponent(bool value)
        {
            IsVirtualComponent = value;
        }
    }
}
