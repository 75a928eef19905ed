/*
 * Property-change arguments that also carry a typed value, a filter and the sending object. Every
 * initializing constructor funnels into the four-argument one, which hands the name to the base
 * arguments.
 */
using System;
using System.Runtime.CompilerServices;

namespace Belrador.MVVM.Events
{
    public abstract class GenericChangedEventArgs<TValue, TFilter> : PropertyChangedEventArgs, IGenericChangedEventArgs<TValue, TFilter>, IPropertyChangedEventArgs
    {
        /// <summary>
        /// Leaves Sender, Value and Filter at their defaults, with an empty property name from the
        /// base.
        /// </summary>
        public GenericChangedEventArgs()
        { }

        /// <summary>
        /// When no name is passed, the compiler fills in the calling member's name.
        /// </summary>
        public GenericChangedEventArgs([CallerMemberName] string propertyName = null) : this(default(TValue), default(TFilter), propertyName)
        { }

        public GenericChangedEventArgs(TValue value, TFilter filter, [CallerMemberName] string propertyName = null) : this(value, filter, propertyName, null)
        { }

        public GenericChangedEventArgs([CallerMemberName] string propertyName = null, object sender = null) : this(default(TValue), default(TFilter), propertyName,  sender)
        { }

        /// <summary>
        /// Sender is stored as given and may stay null.
        /// </summary>
        public GenericChangedEventArgs(TValue value, TFilter filter, [CallerMemberName] string propertyName = null, object sender = null) : base(propertyName)
        {
            Sender = sender;
            Value = value;
            Filter = filter;
        }

        public virtual object Sender { get; private set; }

        public virtual TValue Value { get; private set; }

        public virtual TFilter Filter { get; private set; }

        /// <summary>
        /// Formats Value and Filter; a null one is shown as empty text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Value: {0} - Filter: {1}", this.Value, this.Filter);
        }
    }
}
