/*
 * Publishes how long the application has run, measured from a start time fixed at construction. It
 * keeps no current value, so listeners see the uptime advance only when UpdateUpTime is called.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    public sealed class ApplicationUpTimePublisher :
        GenericPubBindableBase<ApplicationUpTimeChangedEvent, ApplicationUpTimeChangedEventArgs, TimeSpan>
    {
        private DateTime _ApplicationStartTime;

        public ApplicationUpTimePublisher(IEventAggregator eventAggregator, DateTime applicationStartTime) : base(
            eventAggregator)
        {
            _ApplicationStartTime = applicationStartTime;
        }

        public void UpdateUpTime()
        {
            // Local clock difference: a start of 10:00:00 and a current time of 10:05:30 give
            // 00:05:30.
            var upTime = DateTime.Now - _ApplicationStartTime;
            // Published on every call, whether or not the value differs from the last one.
            RaiseOnPropertyChanged(upTime);
        }

        protected override ApplicationUpTimeChangedEventArgs CreateEventArgs(TimeSpan value, string propertyName = null,
            object sender = null)
        {
            return new ApplicationUpTimeChangedEventArgs(value, propertyName, sender);
        }
    }
}
