using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Belrador.Logging;
using Belrador.MVVM.Events;

using Prism.Events;

namespace Belrador.MVVM.Models.Base
{
    /// <summary>
    /// Base class for all publisher controls. Classes that inherit from this class will publish
    /// evented classes based on their inherited attribute defintions. Derived classes can set a customer filter into 
    /// the base class to categorize the published values, such as ID's or names.
    /// </summary>
    /// <typeparam name="TEvent">Evented item to be created and published, see derived class for usage.</typeparam>
    /// <typeparam name="TEventArgs">Class which defines event argument values, derived classes are usually defined like, public class AnEventClassArgs : GenericChangedEventArgs{string} { }</typeparam>
    [DebuggerStepThrough]
    public abstract class GenericPubBindableBase<TEvent, TEventArgs> : PubBindableBase<TEvent, TEventArgs>, IDisposable
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : PropertyChangedEventArgs, IPropertyChangedEventArgs, new()
    {
        #region Fields

        private bool _Disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericPubBindableBase{TEvent, TEventArgs}" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        public GenericPubBindableBase(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Publishes a TEventArgs that carries only the property name. The name defaults to the
        /// calling member, so a property setter can call this without arguments.
        /// </summary>
        protected void RaiseOnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The base type of TEventArgs is checked again at run time by walking its base chain.
            // A failed check throws before anything is published.
            if (IsSubclassOfRawGeneric(typeof(PropertyChangedEventArgs), typeof(TEventArgs)))
            {
                // The args are built even when no aggregator is set; only publishing is skipped.
                TEventArgs changedEventArgs = CreateEventArgs(propertyName);

                if (this.EventAggregator != null && changedEventArgs != null)
                {
                    this.EventAggregator.GetEvent<TEvent>().Publish(changedEventArgs);
                }
            }
            else
            {
                throw new Exception($"{nameof(TEventArgs)} must be inherited from {typeof(PropertyChangedEventArgs).FullName}.");
            }
        }

        /// <summary>
        /// Creates an instance of TEventArgs.
        /// </summary>
        /// <param name="propertyName">Defaults the to function caller's name. Name of the of the property that is changing.</param>
        /// <returns>An instance of TEventArgs.</returns>
        protected virtual TEventArgs CreateEventArgs([CallerMemberName] string propertyName = null)
        {
            // Activator needs a public constructor taking one string. The new() constraint
            // guarantees only a parameterless one, so a TEventArgs without it makes this throw
            // MissingMethodException.
            return (TEventArgs)Activator.CreateInstance(typeof(TEventArgs), new object[] { propertyName });
        }

        /// <summary>
        /// Walks from toCheck up toward object, comparing each type, or its generic definition,
        /// with generic. Example: for class A : PropertyChangedEventArgs, A does not match, its
        /// base does, and the result is true. Interfaces have a null BaseType, so the loop ends at
        /// once.
        /// </summary>
        private bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }


        #region Dispose Features

        /// <summary>
        /// The finalizer calls the virtual overload, so derived Dispose(bool) overrides run with
        /// disposing false.
        /// </summary>
        ~GenericPubBindableBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose Pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does the same work on both paths and returns at once on a second call. Derived overrides
        /// call this last.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._Disposed)
            {
                return;
            }

            this.SetEventAggregator(null);
            _Disposed = true;
        }

        #endregion

        #endregion Methods
    }

    /// <summary>
    /// Base class for all publisher controls. Classes that inherit from this class will publish
    /// evented classes based on their inherited attribute defintions. Derived classes can set a customer filter into 
    /// the base class to categorize the published values, such as ID's or names.
    /// </summary>
    /// <typeparam name="TEvent">Evented item to be created and published, see derived class for usage.</typeparam>
    /// <typeparam name="TEventArgs">Class which defines event argument values, derived classes are usually defined like, 
    /// public class AnEventClassArgs : GenericChangedEventArgs{string} { }</typeparam>
    /// <typeparam name="TValue">Data type for property values which are modeled by this view model, TDataModel property changes will be published</typeparam>
    /// <typeparam name="TFilter">
    /// Customer filter for event aggregator, to distinguish between events on same Event and EventArgs
    /// </typeparam>
    [DebuggerStepThrough]
    public abstract class GenericPubBindableBase<TEvent, TEventArgs, TValue, TFilter> : PubBindableBase<TEvent, TEventArgs>, IDisposable
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue, TFilter>, IPropertyChangedEventArgs, new()
    {
        #region Fields

        private bool _Disposed;

        #endregion

        #region Properties

        /// <summary>
        /// Filter for derived class. Filter is used to set categorization for published events.
        /// </summary>
        /// <value>The filter for derived classes.</value>
        protected TFilter Filter { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericPubBindableBase{TEvent, TEventArgs}" /> class.
        /// </summary>
        public GenericPubBindableBase()
            : this(null, default(TFilter))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericPubBindableBase{TEvent, TEventArgs}"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        public GenericPubBindableBase(IEventAggregator eventAggregator)
            : this(eventAggregator, default(TFilter))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericPubBindableBase{TEvent, TEventArgs}"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="filter">
        /// Customer filter for event aggregator, to distinguish between events on same Event and EventArgs,
        /// for example, a simple filter could be the ID of the record being modified.
        /// </param>
        public GenericPubBindableBase(IEventAggregator eventAggregator, TFilter filter)
            : base(eventAggregator)
        {
            // Set only here. Every event this instance raises carries this filter, for example a
            // record ID, so subscribers can ignore other records.
            this.Filter = filter;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Raises the on property changed.
        /// </summary>
        /// <param name="value">The value.</param>        
        /// <param name="propertyName">Defaults the to function caller's name. Name of the of the property that is changing.</param>
        /// <param name="sender">The sender.</param>
        protected void RaiseOnPropertyChanged(TValue value, [CallerMemberName] string propertyName = null, object sender = null)
        {
            // Let the event args maintain the scope of the value.
            TEventArgs changedEventArgs = this.CreateEventArgs(value, this.Filter, propertyName, sender);

            // The args are built before the aggregator check, so CreateEventArgs runs even when
            // nothing is published.
            if (this.EventAggregator != null && changedEventArgs != null)
            {
                this.EventAggregator.GetEvent<TEvent>().Publish(changedEventArgs);
            }
        }

        /// <summary>
        /// Creates an instance of TEventArgs.
        /// </summary>
        /// <param name="value">The value to be sent to subscribers.</param>
        /// <param name="filter">Filter used for defining event.</param>
        /// <param name="propertyName">Defaults the to function caller's name. Name of the of the property that is changing.</param>
        /// <param name="sender">An object sending the event.</param>        
        /// <returns>An instance of TEventArgs.</returns>
        protected virtual TEventArgs CreateEventArgs(TValue value, TFilter filter, [CallerMemberName] string propertyName = null, object sender = null)
        {
            // Needs a public constructor taking (TValue, TFilter, string, object) in that order,
            // which the new() constraint does not guarantee. Override this to build the args
            // without reflection.
            return (TEventArgs)Activator.CreateInstance(typeof(TEventArgs), new object[] { value, filter, propertyName, sender });
        }
        #region Dispose Features

        /// <summary>
        /// The finalizer calls the virtual overload, so derived overrides run with disposing false.
        /// </summary>
        ~GenericPubBindableBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose Pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does the same work on both paths and returns at once on a second call. Derived overrides
        /// call this last.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._Disposed)
            {
                return;
            }

            this.SetEventAggregator(null);
            _Disposed = true;
        }

        #endregion

        #endregion Methods
    }
}
