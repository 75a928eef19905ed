/*
 * Publishes a TEventArgs carrying a property's current value through the aggregator, and can
 * re-publish a whole set of properties at once. CacheInterface records the names of an interface's
 * public properties that this object's runtime type also exposes. The parameterless
 * RefreshInterface then publishes each cached property whose type is exactly TValue, while
 * RefreshInterface(Type) does the same straight from the interface without touching the cache.
 * Dispose empties the cache and drops the aggregator, after which publishing does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Prism.Events;
using Belrador.MVVM.Events;
using Belrador.MVVM.Utils.Reflection;
using System.Diagnostics;

namespace Belrador.MVVM.Models.Base
{
    [DebuggerStepThrough]
    public abstract class GenericPubBindableBase<TEvent, TEventArgs, TValue> : PubBindableBase<TEvent, TEventArgs>, IDisposable
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue>, IPropertyChangedEventArgs, new()
    {
        /// <summary>
        /// Property names added by CacheInterface, without duplicates, in the order first cached;
        /// null after Dispose.
        /// </summary>
        private List<string> _Properties;

        private bool _Disposed;

        public GenericPubBindableBase(IEventAggregator eventAggregator)
            :
            base(eventAggregator)
        {
            _Properties = new List<string>();
        }

        /// <summary>
        /// Repeated calls add only new names, so several interfaces can be cached into the same
        /// list.
        /// </summary>
        protected void CacheInterface(Type type)
        {
            ValidateType(type);

            var properties = ReflectionHelper.GetPublicProperties(type);

            foreach (PropertyInfo property in properties)
            {
                string propertyName = property.Name;

                if (GetType().GetProperty(propertyName) != null
                    && !_Properties.Contains(propertyName))
                {
                    _Properties.Add(propertyName);
                }
            }
        }

        /// <summary>
        /// The arguments are built even without an aggregator, but they are only published when one
        /// is set.
        /// </summary>
        protected void RaiseOnPropertyChanged(TValue value, [CallerMemberName] string propertyName = null, object sender = null)
        {
            TEventArgs eventArgs = CreateEventArgs(value, propertyName, sender);

            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<TEvent>().Publish(eventArgs);
            }
        }

        protected virtual TEventArgs CreateEventArgs(TValue value, [CallerMemberName] string propertyName = null, object sender = null)
        {
            // TEventArgs needs a public constructor taking the value, name and sender, such as the
            // three-argument one on GenericChangedEventArgs<TValue>.
            return (TEventArgs)Activator.CreateInstance(typeof(TEventArgs), value, propertyName, sender);
        }

        protected void RefreshInterface()
        {
            foreach (string name in _Properties)
            {
                PropertyInfo property = GetType().GetProperty(name);

                // Exact type match only: with TValue as object, a string property is skipped
                // rather than published.
                if (property != null && property.PropertyType == typeof(TValue))
                {
                    TValue value = (TValue)property.GetValue(this);
                    // The name is passed explicitly; otherwise CallerMemberName would supply
                    // RefreshInterface.
                    RaiseOnPropertyChanged(value, name);
                }
            }
        }

        protected void RefreshInterface(Type type)
        {
            ValidateType(type);

            var properties = ReflectionHelper.GetPublicProperties(type);

            foreach (PropertyInfo property in properties)
            {
                string propertyName = property.Name;

                PropertyInfo localProperty = GetType().GetProperty(propertyName);

                if (localProperty != null && localProperty.PropertyType == typeof(TValue))
                {
                    TValue value = (TValue)localProperty.GetValue(this);
                    RaiseOnPropertyChanged(value, propertyName);
                }
            }
        }

        private void ValidateType(Type type)
        {
            if (type == null)
            { 
                throw new ArgumentNullException("type");
            }
            
            if (!type.IsInterface)
            { 
                throw new ArgumentException("Only interface types supported."); 
            }
        }

        #region IDisposable Implementation
        ~GenericPubBindableBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (_Properties != null)
            {
                _Properties.Clear();
                _Properties = null;
            }

            // With no aggregator left, later RaiseOnPropertyChanged calls publish nothing.
            SetEventAggregator(null);

            _Disposed = true;
        }
        #endregion
    }
}
