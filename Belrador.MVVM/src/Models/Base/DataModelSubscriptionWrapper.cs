using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Belrador.Logging;
using Belrador.MVVM.Attributes;
using Belrador.MVVM.Utils.Reflection;

using Prism.Mvvm;

namespace Belrador.MVVM.Models.Base
{
    /// <summary>
    /// Helper class which implements a PropertChanged subscription. Adds some additional features on top of what System.ComponentModel.INotifyPropertyChanged gives given
    /// the Belrador.MVVM library. Since derived classes use these routines, this allows us to have more robust publishing.
    /// </summary>    
    /// <typeparam name="TDataModel">Type of DataModel being *published* for.</typeparam>
    public sealed class DataModelSubscriptionWrapper<TDataModel> : BindableBase, IDisposable where TDataModel : class, INotifyPropertyChanged
    {
        #region Fields

        private const string ERROR_LOG_PATH = "C:\\SmartLabs\\Data\\ErrorLogs\\DataModelSubscriptionWrapperErrorLog.txt";

        /// <summary>
        /// Another hook into the model's Property Changed event, this is a little more robust then  
        /// using Prism.Mvvm.BindableBase alone since publishing <see cref="Attributes.PublishIgnoreAttribute"/> can also
        /// be specified for any <typeparamref name="TDataModel"/> properties.
        /// </summary>
        private TDataModel _DataModel;
        /// <summary>
        /// Becomes true once SubscribeToDataModelPropertyChanged runs, even when the model is null.
        /// The null checks around += and -= cover that case.
        /// </summary>
        private bool _IsSubscribed;
        private bool _Disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelSubscriptionWrapper{TDataModel}" /> class.
        /// </summary>
        public DataModelSubscriptionWrapper()
        {
            CacheDataModelPropertyInfo();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataModelSubscriptionWrapper{TDataModel}" /> class.
        /// </summary>
        /// <param name="initialModel">The initial model instance to publish changes for.</param>
        public DataModelSubscriptionWrapper(TDataModel initialModel)
        {
            CacheDataModelPropertyInfo();
            // Properties are cached before the model is assigned, so the cache is ready before any
            // change can be raised.
            DataModel = initialModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The data model.
        /// </summary>
        /// <value>
        /// The data model.
        /// </value>
        internal TDataModel DataModel
        {
            get { return _DataModel; }
            private set
            {
                // Order matters: unsubscribing reads _DataModel, so it must run before the field
                // is overwritten. Otherwise the handler would stay attached to the old model.
                UnsubscribeFromDataModelPropertyChanged();
                _DataModel = value;
                SubscribeToDataModelPropertyChanged();
            }
        }

        /// <summary>
        /// Cached data model type string property values of their associated properties for faster access during publishing.
        /// </summary>
        internal ReadOnlyDictionary<string, PropertyInfo> DataModelPropertyInfoByName { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the data model.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        internal void SetDataModel(TDataModel dataModel)
        {
            DataModel = dataModel;
        }

        /// <summary>
        /// Cache the data model properties, exluding those with the ignore attribute.
        /// </summary>
        private void CacheDataModelPropertyInfo()
        {
            try
            {
                // If this returns null or anything below throws, DataModelPropertyInfoByName stays
                // null.
                PropertyInfo[] dataModelPropertyInfoArray = ReflectionHelper.GetPublicProperties(typeof(TDataModel));
                if (dataModelPropertyInfoArray == null)
                {
                    return;
                }

                var dict = new Dictionary<string, PropertyInfo>();
                var skipProps = typeof(TDataModel).GetRuntimeProperties()
                    .Where(c => c.GetCustomAttributes(typeof(PublishIgnoreAttribute)).Any()).ToList();

                foreach (PropertyInfo propertyInfo in dataModelPropertyInfoArray)
                {
                    // Exclusion matches PropertyInfo objects against the runtime property list,
                    // not names.
                    if (skipProps.Contains(propertyInfo))
                    {
                        continue;
                    }

                    // Keyed by name with the default comparer. A repeated name makes Add throw,
                    // and the catch then leaves the cache unset.
                    dict.Add(propertyInfo.Name, propertyInfo);
                }

                DataModelPropertyInfoByName = new ReadOnlyDictionary<string, PropertyInfo>(dict);
            }
            catch (Exception ex)
            {
                ExceptionLogger.WriteToFile($"CacheDataModelPropertyInfo: Data Model Type is {typeof(TDataModel).Name}",
                    ex, ERROR_LOG_PATH, true, false);
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the DataModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-raising on the wrapper's own PropertyChanged lets a listener keep one
            // subscription while the underlying model is swapped.
            RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Subscribes to DataModel events.
        /// </summary>        
        private void SubscribeToDataModelPropertyChanged()
        {
            if (_IsSubscribed)
            {
                UnsubscribeFromDataModelPropertyChanged();
            }

            if (DataModel != null)
            {
                DataModel.PropertyChanged += DataModel_PropertyChanged;
            }

            _IsSubscribed = true;
        }

        /// <summary>
        /// Unsubscribes from DataModel events.
        /// </summary>        
        private void UnsubscribeFromDataModelPropertyChanged()
        {
            if (!_IsSubscribed)
            {
                return;
            }

            if (DataModel != null)
            {
                DataModel.PropertyChanged -= DataModel_PropertyChanged;
            }

            _IsSubscribed = false;
        }

        ~DataModelSubscriptionWrapper()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose detaches from the model; the finalizer path only drops
        /// references. A second call returns at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (_Disposed)
            {
                return;
            }

            // If disposing equals true, dispose all managed
            // and unmanaged resources.
            if (disposing)
            {
                UnsubscribeFromDataModelPropertyChanged();
            }

            // Call the appropriate methods to clean up
            // unmanaged resources here.
            // If disposing is false,
            // only the following code is executed.
            DataModelPropertyInfoByName = null;
            _DataModel = default(TDataModel);

            _Disposed = true;
        }

        #endregion
    }
}
