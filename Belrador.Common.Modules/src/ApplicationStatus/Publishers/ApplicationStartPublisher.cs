/*
 * Holds the application start time as a bindable property and publishes
 * ApplicationStartChangedEvent through the event aggregator whenever that time changes.
 */
using System;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;


namespace Belrador.Common.Modules.ApplicationStatus.Publishers
{
    public sealed class ApplicationStartPublisher : GenericPubBindableBase<ApplicationStartChangedEvent, ApplicationStartChangedEventArgs, DateTime>
    {
        public ApplicationStartPublisher(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }


        private DateTime _ApplicationStart;

        public DateTime ApplicationStart
        {
            get => _ApplicationStart;
            set
            {
                // SetProperty returns false when the new value equals the old one, so assigning
                // the same time publishes nothing.
                if (SetProperty(ref _ApplicationStart, value))
                {
                    RaiseOnPropertyChanged(value);
                }
            }
        }

        protected override ApplicationStartChangedEventArgs CreateEventArgs(DateTime value, string propertyName = null, object sender = null)
        {  
            // The propertyName argument is not passed on, because these args set their own name.
            return new ApplicationStartChangedEventArgs(value, sender);
        }
    }
}
