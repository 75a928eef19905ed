using System.Runtime.CompilerServices;

using Belrador.MVVM.Events;

namespace Belrador.SLX.Events.Base
{
    public interface IComponentEventArgs<T> : IGenericChangedEventArgs<T>
    {
        byte BoardNumber { get; }
    }

    /// <summary>
    /// A component's new value, tagged with its board number so subscribers can filter by board;
    /// PropertyName is the component's name.
    /// </summary>
    public abstract class ComponentEventArgs<T> : GenericChangedEventArgs<T>, IComponentEventArgs<T>
    {
        public ComponentEventArgs()
        {
        }

        public ComponentEventArgs(T value, byte boardNumber, [CallerMemberName] string propertyName = null, object sender = null)
            : base(value, propertyName, sender)
        {
            BoardNumber = boardNumber;
        }

        public byte BoardNumber { get; }
    }
}
