/*
 * Property-change arguments carrying one typed value and an optional sender, which
 * GenericPubBindableBase publishes through the aggregator.
 */
using System.Runtime.CompilerServices;

namespace Belrador.MVVM.Events
{
    public abstract class GenericChangedEventArgs<TValue> : PropertyChangedEventArgs, IGenericChangedEventArgs<TValue>, IPropertyChangedEventArgs
    {
        /// <summary>
        /// Satisfies the new() constraint GenericPubBindableBase puts on its argument type; the
        /// property name is then empty.
        /// </summary>
        public GenericChangedEventArgs()
        {}

        public GenericChangedEventArgs([CallerMemberName] string propertyName = null) : base(propertyName)
        { }

        public GenericChangedEventArgs(TValue value, [CallerMemberName] string propertyName = null) : base(propertyName)
        {
            Value = value;
        }

        /// <summary>
        /// GenericPubBindableBase.CreateEventArgs reaches this constructor through Activator with
        /// the value, name and sender.
        /// </summary>
        public GenericChangedEventArgs(TValue value, [CallerMemberName] string propertyName = null, object sender = null) : base(propertyName)
        {
            Sender = sender;
            Value = value;
        }

        public GenericChangedEventArgs([CallerMemberName] string propertyName = null, object sender = null) : base(propertyName)
        {
            Sender = sender;
        }

        public virtual object Sender { get; private set; }

        public virtual TValue Value { get; private set; }

        /// <summary>
        /// Returns an empty string when Value is null.
        /// </summary>
        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }
}
