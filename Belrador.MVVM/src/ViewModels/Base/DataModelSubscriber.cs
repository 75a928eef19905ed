using System;
using System.ComponentModel;

using Belrador.MVVM.Events;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.Utils.Reflection;

using Prism.Events;

namespace Belrador.MVVM.ViewModels.Base
{
    /// <summary>
    /// Receiving end of <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue}"/>: every published
    /// property change is written into this subscriber's own copy of the data model, and raised as its PropertyChanged.
    /// </summary>
    /// <typeparam name="TDataModel">Type of data model being mirrored.</typeparam>
    /// <typeparam name="TEvent">Event the publisher raises for the data model's property changes.</typeparam>
    /// <typeparam name="TEventArgs">Event args of the publisher.</typeparam>
    /// <typeparam name="TValue">Data type of the published property values.</typeparam>
    public abstract class DataModelSubscriber<TDataModel, TEvent, TEventArgs, TValue> : SubBindableBase<TEvent, TEventArgs>
        where TDataModel : class, INotifyPropertyChanged, new()
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue>, new()
    {
        private DataModelSubscriptionWrapper<TDataModel> _DataModelWrapper;
        private readonly bool _EnableDataModelCommandWrapper;
        private bool _Disposed;

        public DataModelSubscriber()
            : this(null, new TDataModel(), false)
        {
        }

        public DataModelSubscriber(IEventAggregator eventAggregator, bool enableDataModelCommandWrapper)
            : this(eventAggregator, new TDataModel(), enableDataModelCommandWrapper)
        {
        }

        /// <param name="enableDataModelCommandWrapper">true: changes the data model raises itself (written here or
        /// elsewhere) are relayed as this subscriber's PropertyChanged; false: only the published changes are raised.</param>
        public DataModelSubscriber(IEventAggregator eventAggregator, TDataModel initialModel, bool enableDataModelCommandWrapper)
            : base(eventAggregator, ThreadOption.PublisherThread)
        {
            _EnableDataModelCommandWrapper = enableDataModelCommandWrapper;
            _DataModelWrapper = new DataModelSubscriptionWrapper<TDataModel>(initialModel);
            if (_EnableDataModelCommandWrapper)
            {
                _DataModelWrapper.PropertyChanged += DataModelWrapper_PropertyChanged;
            }
        }

        protected TDataModel DataModel { get { return _DataModelWrapper?.DataModel; } }

        public virtual TDataModel ShallowCloneOfUnderLyingModel()
        {
            return DataModel is Interfaces.IShallowCloneable<TDataModel> cloneable ? cloneable.ShallowClone() : DataModel;
        }

        protected override void OnChangeCallBack(TEventArgs e)
        {
            if (e != null && DataModelSubscriberHelper.TryWrite(_DataModelWrapper, e.PropertyName, e.Value) && !_EnableDataModelCommandWrapper)
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        private void DataModelWrapper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing && _DataModelWrapper != null)
                {
                    _DataModelWrapper.PropertyChanged -= DataModelWrapper_PropertyChanged;
                    _DataModelWrapper.Dispose();
                }

                _DataModelWrapper = null;
                _Disposed = true;
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Receiving end of <see cref="DataModelPublisher{TDataModel, TEvent, TEventArgs, TValue, TFilter}"/>: only changes
    /// published with this subscriber's filter are written into its data model.
    /// </summary>
    /// <typeparam name="TFilter">Filter that tells this subscriber's events from others on the same event, such as an ID.</typeparam>
    public abstract class DataModelSubscriber<TDataModel, TEvent, TEventArgs, TValue, TFilter> : SubBindableBase<TEvent, TEventArgs>
        where TDataModel : class, INotifyPropertyChanged, new()
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue, TFilter>, new()
    {
        private DataModelSubscriptionWrapper<TDataModel> _DataModelWrapper;
        private readonly bool _EnableDataModelCommandWrapper;
        private bool _Disposed;

        public DataModelSubscriber()
            : this(null, default(TFilter), new TDataModel(), false)
        {
        }

        public DataModelSubscriber(IEventAggregator eventAggregator, TFilter filter, bool enableDataModelCommandWrapper)
            : this(eventAggregator, filter, new TDataModel(), enableDataModelCommandWrapper)
        {
        }

        public DataModelSubscriber(IEventAggregator eventAggregator, TFilter filter, TDataModel initialModel, bool enableDataModelCommandWrapper)
            : base(eventAggregator, ThreadOption.PublisherThread)
        {
            Filter = filter;
            _EnableDataModelCommandWrapper = enableDataModelCommandWrapper;
            _DataModelWrapper = new DataModelSubscriptionWrapper<TDataModel>(initialModel);
            if (_EnableDataModelCommandWrapper)
            {
                _DataModelWrapper.PropertyChanged += DataModelWrapper_PropertyChanged;
            }
        }

        protected TDataModel DataModel { get { return _DataModelWrapper?.DataModel; } }

        protected TFilter Filter { get; }

        public virtual TDataModel ShallowCloneOfUnderLyingModel()
        {
            return DataModel is Interfaces.IShallowCloneable<TDataModel> cloneable ? cloneable.ShallowClone() : DataModel;
        }

        protected override void OnChangeCallBack(TEventArgs e)
        {
            if (e == null || !Equals(e.Filter, Filter))
            {
                return;
            }

            if (DataModelSubscriberHelper.TryWrite(_DataModelWrapper, e.PropertyName, e.Value) && !_EnableDataModelCommandWrapper)
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        private void DataModelWrapper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing && _DataModelWrapper != null)
                {
                    _DataModelWrapper.PropertyChanged -= DataModelWrapper_PropertyChanged;
                    _DataModelWrapper.Dispose();
                }

                _DataModelWrapper = null;
                _Disposed = true;
            }

            base.Dispose(disposing);
        }
    }

    internal static class DataModelSubscriberHelper
    {
        /// <summary>
        /// Writes a published value into the wrapped model's property of that name. Names the publisher does not
        /// publish (unknown, or PublishIgnore) are skipped; a value that does not convert is traced and skipped.
        /// </summary>
        internal static bool TryWrite<TDataModel>(DataModelSubscriptionWrapper<TDataModel> wrapper, string propertyName, object value)
            where TDataModel : class, INotifyPropertyChanged
        {
            if (wrapper?.DataModel == null || propertyName == null
                || !wrapper.DataModelPropertyInfoByName.TryGetValue(propertyName, out var property))
            {
                return false;
            }

            try
            {
                ReflectionHelper.SetValue(property, wrapper.DataModel, value);
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"DataModelSubscriber: {typeof(TDataModel).Name}.{propertyName} was not set: {ex.Message}");
                return false;
            }
        }
    }
}
