/*
 * Mirrors one channel's StepLogItem onto the event aggregator. Each property change of the item is
 * published as a StepLogItemEvent carrying the new value, the property name and the channel's
 * display name as filter. RePublish sends the current value of every public property at once.
 * Values are read by reflection on the item's runtime type, so a public property added to the item
 * is published without any change here. Changes are published only after EnablePublishing, and
 * Dispose detaches from the item.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Belrador.MVVM.Models.Base;
using Norlanex.Modules.StepLog.Models;
using Prism.Mvvm;
using Norlanex.Infrastructure.Events;
using Prism.Events;
using Norlanex.Infrastructure.Extensions;

namespace Norlanex.Modules.StepLog.Models.Pub
{
    internal sealed class StepLogItemPublishControl : EventAggregatorBindableBase, IDisposable
    {
        /// <summary>
        /// The channel display name is taken once, at construction. Subscribers compare it with
        /// their own channel, so changing the item's Channel later does not change where its events
        /// go.
        /// </summary>
        private readonly string _Filter;
        private StepLogItem _StepLogItem;
        private readonly Type _SubModelType;
        private bool _Disposed;

        internal StepLogItemPublishControl(IEventAggregator eventAggregator, StepLogItem stepLogItem)
            : base(eventAggregator)
        {
            _StepLogItem = stepLogItem;
            _Filter = stepLogItem.Channel.GetDisplayName();
            _SubModelType = stepLogItem.GetType();
        }

        internal void EnablePublishing()
        {
            SubscribeToPropertyChanged();
        }

        internal void RePublish()
        {
            RePublishViaReflection();
        }

        /// <summary>
        /// Without an event aggregator nothing is published. The last argument of the event args is
        /// always null here.
        /// </summary>
        private void RaisePropertyChanged(object value, string propertyName)
        {
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<StepLogItemEvent>().Publish(new StepLogItemEventArgs(value, _Filter, propertyName, null));
            }
        }

        private void RePublishViaReflection()
        {
            // Any exception, such as one thrown by a property getter, is logged to the logs folder
            // and traced. Properties after the failing one are not published.
            try
            {
                var properties = _SubModelType.GetProperties();

                if (properties == null || properties.Length == 0)
                {
                    return;
                }

                properties.ToList().ForEach((prop =>
                {
                    RaisePropertyChanged(prop.GetValue(_StepLogItem), prop.Name);
                }));
            }
            catch (Exception e)
            {
                Belrador.Logging.DebugLog.WriteToLog(Infrastructure.Directories.Paths.Current.Logs, e, "");
                System.Diagnostics.Trace.WriteLine(e.Message);
                System.Diagnostics.Trace.WriteLine(e.StackTrace);
            }
        }

        private void StepLogItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // This name gets an extra publication with the value true. If the item's type also
                // has a property of that name, its value is published right after.
                if (e.PropertyName == "FlowRateBenchMarkAdded")
                {
                    RaisePropertyChanged(true, e.PropertyName);
                }
                // A name that matches no public property publishes nothing here.
                PropertyInfo prop = _SubModelType.GetProperty(e.PropertyName);

                if (prop != null)
                {
                    RaisePropertyChanged(prop.GetValue(sender), e.PropertyName);
                }
            }
            catch (Exception ex)
            {
                Belrador.Logging.DebugLog.WriteToLog(Infrastructure.Directories.Paths.Current.Logs, ex, "");
                System.Diagnostics.Trace.WriteLine(ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }
        }

        private void SubscribeToPropertyChanged()
        {
            if (_StepLogItem != null)
            {
                // Removing the handler before adding it keeps repeated EnablePublishing calls from
                // attaching it twice, which would publish every change twice.
                _StepLogItem.PropertyChanged -= StepLogItem_PropertyChanged;
                _StepLogItem.PropertyChanged += StepLogItem_PropertyChanged;
            }
        }

        private void UnsubscribeFromPropertyChanged()
        {
            if (_StepLogItem != null)
            {
                _StepLogItem.PropertyChanged -= StepLogItem_PropertyChanged;
            }
        }

        ~StepLogItemPublishControl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            // Only an explicit Dispose detaches from the item. The finalizer path just drops the
            // reference.
            if (disposing)
            {
                UnsubscribeFromPropertyChanged();
            }
            _StepLogItem = null;
            _Disposed = true;
        }
    }
}
