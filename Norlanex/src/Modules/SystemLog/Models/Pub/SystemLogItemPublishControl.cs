/*
 * Watches one SystemLogItem and turns each change of one of its properties into a
 * SystemLogItemEvent on the event aggregator, tagged with the channel's display name as the
 * filter. Nothing is published until EnablePublishing attaches the PropertyChanged handler.
 * RePublish reads every public property by reflection and publishes it with the sender
 * "Republish", so subscribers can tell replays from live changes. Dispose detaches the handler and
 * drops the item reference.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Belrador.Logging;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Prism.Events;

namespace Norlanex.Modules.SystemLog.Models.Pub
{
    public sealed class SystemLogItemPublishControl : EventAggregatorBindableBase, IDisposable
    {
        #region Fields

        /// <summary>
        /// The channel's display name, fixed at construction; SystemLogItemSub accepts an event
        /// only when this equals its own channel's display name.
        /// </summary>
        private readonly string _Filter;
        /// <summary>
        /// The item's runtime type, taken once so that each reflection lookup uses the item's
        /// actual type.
        /// </summary>
        private readonly Type _SubModelType;
        private SystemLogItem _SystemLogItem;
        // To detect redundant calls
        private bool _Disposed;

        #endregion Fields

        #region Constructors

        internal SystemLogItemPublishControl(IEventAggregator eventAggregator, SystemLogItem systemLogItem)
            : base(eventAggregator: eventAggregator)
        {
            _SystemLogItem = systemLogItem;
            // systemLogItem must not be null; it is dereferenced here.
            _Filter = systemLogItem.Channel.GetDisplayName();

            _SubModelType = systemLogItem.GetType();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Only this starts live publishing; the constructor alone publishes nothing.
        /// </summary>
        internal void EnablePublishing()
        {
            SubscribeToPropertyChanged();
        }

        internal void RePublish()
        {
            RePublishViaReflection();
        }

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="isRepublish">if set to <c>true</c> [is republish].</param>
        private void RaisePropertyChanged(object value, string propertyName, bool isRepublish = false)
        {
            // Live changes go out with an empty sender and replays with "Republish";
            // SystemLogItemSub and SystemLogSub compare sender.ToString() with that exact string
            // to drop replays when told to ignore them.
            string sender = "";
            if (isRepublish)
            {
                sender = "Republish";
            }

            // With a null aggregator, publishing does nothing and raises no error.
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<SystemLogItemEvent>().Publish(
                    new SystemLogItemEventArgs(value, _Filter, propertyName, sender));
            }
        }

        private void RePublishViaReflection()
        {
            try
            {
                // Type.GetProperties returns the public properties, Channel included, so each one
                // is sent as its own event.
                PropertyInfo[] properties = _SubModelType.GetProperties();
                if (properties == null || properties.Length == 0)
                {
                    return;
                }

                // The try wraps the whole loop, so an exception on one property stops the
                // properties after it.
                properties.ToList().ForEach(prop => { RaisePropertyChanged(prop.GetValue(_SystemLogItem), prop.Name, true); });
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");

                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }

        private void SubscribeToPropertyChanged()
        {
            if (_SystemLogItem != null)
            {
                // Removing before adding keeps the handler attached at most once if
                // EnablePublishing runs more than once.
                _SystemLogItem.PropertyChanged -= SystemLogItem_PropertyChanged;
                _SystemLogItem.PropertyChanged += SystemLogItem_PropertyChanged;
            }
        }


        private void SystemLogItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // A name with no matching public property yields null and nothing is published; a
                // null name makes GetProperty throw, and the catch logs it.
                PropertyInfo info = _SubModelType.GetProperty(e.PropertyName);
                if (info != null)
                {
                    // The value is read from the sender rather than the stored item and is
                    // published with an empty sender.
                    RaisePropertyChanged(info.GetValue(sender), e.PropertyName);
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");
                #region Debug

                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);

                #endregion Debug
            }
        }

        private void UnsubscribeFromPropertyChanged()
        {
            if (_SystemLogItem != null)
            {
                _SystemLogItem.PropertyChanged -= SystemLogItem_PropertyChanged;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Dispose(false) skips the unsubscribe, so the finalizer only drops the reference and sets
        /// the flag.
        /// </summary>
        ~SystemLogItemPublishControl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _Disposed makes a second call a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            if (disposing)
            {
                UnsubscribeFromPropertyChanged();
            }

            // The reference is cleared on both the Dispose and the finalizer paths.
            _SystemLogItem = null;
            _Disposed = true;
        }

        #endregion IDisposable Support

        #endregion Methods
    }
}
