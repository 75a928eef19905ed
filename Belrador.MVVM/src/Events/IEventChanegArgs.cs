/*
 * Read-only contracts for change event data; the out type parameters let arguments for a derived
 * value type pass as arguments for its base type.
 */
namespace Belrador.MVVM.Events
{
    public interface IGenericChangedEventArgs<out TValue> : IPropertyChangedEventArgs
    {
        object Sender { get; }
        TValue Value { get; }
    }

    public interface IGenericChangedEventArgs<out TValue, out TFilter> : IPropertyChangedEventArgs
    {
        object Sender { get; }
        TValue Value { get; }
        TFilter Filter { get; }
    }

    public interface IPropertyChangedEventArgs
    {
        string PropertyName { get; }
    }
}
