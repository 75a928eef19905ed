using System;
using System.Diagnostics;
using System.ComponentModel;

using Belrador.Logging;
using Belrador.MVVM.Events;
using Belrador.MVVM.Utils.Reflection;

using Prism.Events;

namespace Belrador.MVVM.Models.Base
{
    /// <summary>
    /// Base class for all publisher controls used for data models. Classes that inherit from this class will publish
    /// evented classes based on their inherited attribute defintions. Derived classes can set a customer filter into 
    /// the base class to categorize the published values, such as ID's or names.
    /// </summary>    
    /// <typeparam name="TDataModel">Type of dataModel being modified</typeparam>
    /// <typeparam name="TEvent">Type of event that publishes notifications for changes to the data model type's properties.</typeparam>
    /// <typeparam name="TEventArgs">Type of event args that inherits from GenericChangedEventArgs, of same type as enclosing class. Derived classes
    /// should inherit this class to ensure proper behavior for any evented properties.</typeparam>
    /// <typeparam name="TValue">Data type for property values which are modeled by this view model, TDataModel property changes will be published</typeparam>
    public abstract class DataModelPublisher<TDataModel, TEvent, TEventArgs, TValue> : GenericPubBindableBase<TEvent, TEventArgs, TValue>, IDataModelPublisher<TDataModel>
        where TDataModel : class, INotifyPropertyChanged, new()
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue>, new()
    {
        #region Fields

        /// <summary>
        /// Both publisher variants write to this same log file.
        /// </summary>
        private const string ERROR_LOG_PATH = @"C:\SmartLabs\Data\ErrorLogs\DataModelPublisherErrorLog.txt";

        /// <summary>
        /// Defaults to false: model changes go only to the event aggregator until
        /// EnableOnPropertyChangedRebroadcast is called.
        /// </summary>
        private bool _CanRebroadcast;
        /// <summary>
        /// The publisher listens to this wrapper, not to the model itself. Swapping models through
        /// StartPublishing or StopPublishing therefore needs no resubscription here.
        /// </summary>
        private DataModelSubscriptionWrapper<TDataModel> _DataModelWrapper;
        private bool _Disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue}" /> class.
        /// </summary>
        public DataModelPublisher()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue}" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        public DataModelPublisher(IEventAggregator eventAggregator)
            : this(eventAggregator, new TDataModel())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue}" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="initialModel">The initial model instance to publish changes for.</param>
        public DataModelPublisher(IEventAggregator eventAggregator, TDataModel initialModel)
            : base(eventAggregator)
        {
            // The wrapper exists before the handler is attached, and the handler is attached once
            // for the publisher's lifetime. The parameterless path passes a null aggregator and a
            // new TDataModel, so nothing is published until an aggregator is set.
            _DataModelWrapper = new DataModelSubscriptionWrapper<TDataModel>(initialModel);

            // Subscribe to the data model wrapper's property changed.
            SubscribeToDataModelWrapperPropertyChanged();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter hands the model to the wrapper, which moves its own subscription from the old
        /// model to the new one.
        /// </summary>
        protected TDataModel DataModel { get => _DataModelWrapper.DataModel; private set => _DataModelWrapper.SetDataModel(value); }

        #endregion Properties

        #region Methods

        #region IDataModelPublisher<TDataModel> implementation

        /// <summary>
        /// Sets the data model to begin publishing data model changing.
        /// </summary>
        /// <param name="dataModel">Data model instance to begin publishing changes for.</param>
        public virtual void StartPublishing(TDataModel dataModel)
        {
            // A null model is ignored and the current one is kept. StopPublishing is the way to
            // detach.
            if (dataModel == null)
            {
                return;
            }

            DataModel = dataModel;
        }

        /// <summary>
        /// Stops publishing changes to the data model.
        /// </summary>
        public virtual void StopPublishing()
        {
            // After this, changes to the old model are neither published nor rebroadcast, and
            // RepublishAll does nothing until StartPublishing is called.
            DataModel = default(TDataModel);
        }

        #endregion IDataModelPublisher<TDataModel> implementation

        #region Other

        /// <summary>
        /// When event fired, only publishes an event to event aggregator service without raising
        /// the base class <see cref="INotifyPropertyChanged"/> handler.
        /// </summary>
        public void DisableOnPropertyChangedRebroadcast()
        {
            _CanRebroadcast = false;
        }

        /// <summary>
        /// When event fired, raises base class <see cref="INotifyPropertyChanged"/> handler in addition to
        /// publishing an event to event aggregator service.
        /// </summary>
        public void EnableOnPropertyChangedRebroadcast()
        {
            _CanRebroadcast = true;
        }

        /// <summary>
        /// Publishes the current value of every cached property. Properties marked PublishIgnore
        /// are not in the cache and are skipped.
        /// </summary>
        public virtual void RepublishAll()
        {
            if (DataModel == null)
            {
                return;
            }

            foreach (string propertyName in _DataModelWrapper.DataModelPropertyInfoByName.Keys)
            {
                // Each call catches and logs its own failure, so one property that fails to
                // convert does not stop the rest.
                PublishPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Sets event aggregator to customer value.
        /// </summary>
        /// <param name="eventAggregator">Event aggregator to set.</param>
        public void SetEventAggregator(IEventAggregator eventAggregator)
        {
            base.SetEventAggregator(eventAggregator);
        }

        /// <summary>
        /// Publishes all values associated with its data model which has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Greater publishing occurs here.
            PublishPropertyChanged(e.PropertyName);

            // Used for composite models that need to repost PropertyChanged, 
            // ensure to only repost what would normally have been raised.
            if (_CanRebroadcast)
            {
                // Rebroadcast uses the raw name, so it also covers names excluded from publishing.
                RaisePropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Publishes the property change for the specified property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void PublishPropertyChanged(string propertyName)
        {
            // Every failure is logged and swallowed because this runs inside the model's
            // PropertyChanged raise. Without the catch, it would surface in the code that set the
            // model property.
            try
            {
                // No Data Model to get property values from.
                if (DataModel == null)
                {
                    return;
                }

                // Do nothing if there is no event aggregator.
                if (EventAggregator == null)
                {
                    return;
                }

                // Check: Is the current property supported for publishing?
                // Result: Not supported
                if (!_DataModelWrapper.DataModelPropertyInfoByName.ContainsKey(propertyName))
                {
                    // Names outside the cache, such as PublishIgnore properties, are dropped
                    // without publishing.
                    return;
                }

                // Execute the raise on property changed. Let it control the lifetime of the value.
                var property = _DataModelWrapper.DataModelPropertyInfoByName[propertyName];

                var tryValue = ReflectionHelper.TryChangeType(property, DataModel, typeof(TValue));
                // The explicit name overrides the CallerMemberName default. If the converted value
                // is null and TValue is a non-nullable value type, the cast throws and the failure
                // is logged like any other.
                RaiseOnPropertyChanged((TValue)tryValue, propertyName);
            }
            catch (Exception ex)
            {
                ExceptionLogger.WriteToFile($"PublishPropertyChanged: Data Model Type is {typeof(TDataModel).Name}",
                    ex, ERROR_LOG_PATH, true, false);

                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Subscribes to the data model's property changed.
        /// </summary>
        private void SubscribeToDataModelWrapperPropertyChanged()
        {
            if (_DataModelWrapper != null)
            {
                _DataModelWrapper.PropertyChanged +=
                    DataModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from data model property changed.
        /// </summary>
        private void UnsubscribeFromDataModelPropertyChanged()
        {
            if (_DataModelWrapper != null)
            {
                _DataModelWrapper.PropertyChanged -=
                    DataModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribes before disposing the wrapper, so nothing raised during wrapper teardown
        /// reaches this publisher. The wrapper is touched only when disposing is true, since on the
        /// finalizer path it may already be finalized. Base Dispose always runs and has its own
        /// guard.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    UnsubscribeFromDataModelPropertyChanged();

                    if (_DataModelWrapper != null)
                    {
                        _DataModelWrapper.Dispose();
                    }
                }

                // Cleared on both paths. DataModel and RepublishAll dereference the wrapper, so
                // they must not be used after Dispose.
                _DataModelWrapper = null;
                this._Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Other

        #endregion Methods
    }

    /// <summary>
    /// Base class for all publisher controls used for data models. Classes that inherit from this class will publish
    /// evented classes based on their inherited attribute defintions. Derived classes can set a customer filter into 
    /// the base class to categorize the published values, such as ID's or names.
    /// </summary>    
    /// <typeparam name="TDataModel">Type of dataModel being modified</typeparam>
    /// <typeparam name="TEvent">Type of event that publishes notifications for changes to the data model type's properties.</typeparam>
    /// <typeparam name="TEventArgs">Type of event args that inherits from GenericChangedEventArgs, of same type as enclosing class. Derived classes
    /// should inherit this class to ensure proper behavior for any evented properties.</typeparam>
    /// <typeparam name="TValue">Data type for property values which are modeled by this view model, TDataModel property changes will be published</typeparam>    
    /// <typeparam name="TFilter">Customer filter for event aggregator, to distinguish between events on same Event and EventArgs, for example, 
    /// a simple filter could be the ID of the record being modified.</typeparam>          
    public abstract class DataModelPublisher<TDataModel, TEvent, TEventArgs, TValue, TFilter> : GenericPubBindableBase<TEvent, TEventArgs, TValue, TFilter>, IDataModelPublisher<TDataModel>
        where TDataModel : class, INotifyPropertyChanged, new()
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue, TFilter>, new()
    {
        #region Fields

        /// <summary>
        /// Same log file as the variant without a filter.
        /// </summary>
        private const string ERROR_LOG_PATH = @"C:\SmartLabs\Data\ErrorLogs\DataModelPublisherErrorLog.txt";

        /// <summary>
        /// Defaults to false: changes go only to the event aggregator until rebroadcast is enabled.
        /// </summary>
        private bool _CanRebroadcast;
        private DataModelSubscriptionWrapper<TDataModel> _DataModelWrapper;
        private bool _Disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue, TFilter}" /> class.
        /// </summary>
        public DataModelPublisher()
            : this(null, default(TFilter))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue, TFilter}" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="filter">Customer filter for event aggregator, to distinguish between events on same Event and EventArgs.</param>
        public DataModelPublisher(IEventAggregator eventAggregator, TFilter filter)
            : this(eventAggregator, filter, new TDataModel())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue, TFilter}" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="filter">Customer filter for event aggregator, to distinguish between events on same Event and EventArgs.</param>
        /// <param name="initialModel">The initial model instance to publish changes for.</param>
        public DataModelPublisher(IEventAggregator eventAggregator, TFilter filter, TDataModel initialModel)
            : base(eventAggregator, filter)
        {
            // Same order as the variant without a filter: build the wrapper, then attach once. The
            // filter passed to the base goes into every event this publisher raises.
            _DataModelWrapper = new DataModelSubscriptionWrapper<TDataModel>(initialModel);

            // Subscribe to the data model wrapper's property changed.
            SubscribeToDataModelWrapperPropertyChanged();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter hands the model to the wrapper, which moves its subscription from the old
        /// model to the new one.
        /// </summary>
        protected TDataModel DataModel { get => _DataModelWrapper.DataModel; private set => _DataModelWrapper.SetDataModel(value); }

        #endregion Properties

        #region Methods

        #region IDataModelPublisher<TDataModel> implementation

        /// <summary>
        /// Sets the data model to begin publishing data model changing.
        /// </summary>
        /// <param name="dataModel">Data model instance to begin publishing changes for.</param>
        public void StartPublishing(TDataModel dataModel)
        {
            // A null model is ignored and the current one is kept. StopPublishing is the way to
            // detach.
            if (dataModel == null)
            {
                return;
            }

            DataModel = dataModel;
        }

        /// <summary>
        /// Stops publishing changes to the data model.
        /// </summary>
        public void StopPublishing()
        {
            DataModel = default(TDataModel);
        }

        #endregion IDataModelPublisher<TDataModel> implementation

        #region Other

        /// <summary>
        /// When event fired, only publishes an event to event aggregator service without raising
        /// the base class <see cref="INotifyPropertyChanged"/> handler.
        /// </summary>
        public void DisableOnPropertyChangedRebroadcast()
        {
            _CanRebroadcast = false;
        }

        /// <summary>
        /// When event fired, raises base class <see cref="INotifyPropertyChanged"/> handler in addition to
        /// publishing an event to event aggregator service.
        /// </summary>
        public void EnableOnPropertyChangedRebroadcast()
        {
            _CanRebroadcast = true;
        }

        public virtual void RepublishAll()
        {
            if (DataModel == null)
            {
                return;
            }

            // Each call catches and logs its own failure, so one bad property does not stop the
            // rest.
            foreach (string propertyName in _DataModelWrapper.DataModelPropertyInfoByName.Keys)
            {
                PublishPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Sets event aggregator to customer value.
        /// </summary>
        /// <param name="eventAggregator">Event aggregator to set.</param>
        public void SetEventAggregator(IEventAggregator eventAggregator)
        {
            base.SetEventAggregator(eventAggregator);
        }

        /// <summary>
        /// DataModels the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // If in the ToDataModel then proceed to publishing.
            if (e.PropertyName != null && _DataModelWrapper.DataModelPropertyInfoByName.ContainsKey(e.PropertyName))
            {
                // Only cached names are published. Rebroadcast below still uses every raised name.
                PublishPropertyChanged(e.PropertyName);
            }

            // Used for composite models that need to repost PropertyChanged, 
            // ensure to only repost what would normally have been raised.
            if (_CanRebroadcast)
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        private bool IsNullableType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Publishes the property change for the specified property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void PublishPropertyChanged(string propertyName)
        {
            try
            {
                // No Data Model to get property values from.
                if (DataModel == null)
                {
                    return;
                }

                // Do nothing if there is no event aggregator.
                if (EventAggregator == null)
                {
                    return;
                }

                // Check: Is the current property supported for publishing?
                // Result: Not supported
                if (!_DataModelWrapper.DataModelPropertyInfoByName.ContainsKey(propertyName))
                {
                    return;
                }

                // Execute the raise on property changed. Let it control the lifetime of the value.
                var property = _DataModelWrapper.DataModelPropertyInfoByName[propertyName];

                var tryValue = ReflectionHelper.TryChangeType(property, DataModel, typeof(TValue));
                // The explicit name overrides the CallerMemberName default. A null converted value
                // with a non-nullable value-type TValue throws on the cast and is logged.
                RaiseOnPropertyChanged((TValue)tryValue, propertyName);
            }
            catch (Exception ex)
            {
                ExceptionLogger.WriteToFile($"PublishPropertyChanged: Data Model Type is {typeof(TDataModel).Name}",
                    ex, ERROR_LOG_PATH, true, false);

                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Subscribes to the data model's property changed.
        /// </summary>
        private void SubscribeToDataModelWrapperPropertyChanged()
        {
            if (_DataModelWrapper != null)
            {
                _DataModelWrapper.PropertyChanged +=
                    DataModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from data model property changed.
        /// </summary>
        private void UnsubscribeFromDataModelPropertyChanged()
        {
            if (_DataModelWrapper != null)
            {
                _DataModelWrapper.PropertyChanged -=
                    DataModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Same order as the other variant: detach, then dispose the wrapper, touching it only when
        /// disposing is true. Base Dispose always runs and has its own guard.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    UnsubscribeFromDataModelPropertyChanged();

                    if (_DataModelWrapper != null)
                    {
                        _DataModelWrapper.Dispose();
                    }

                }

                _DataModelWrapper = null;
                this._Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Other

        #endregion Methods

    }
}
