/*
 * Defines the Prism event that carries how long the application has run as a TimeSpan. Unlike the
 * start event, the caller supplies the property name, which may be null.
 */
using Belrador.MVVM.Events;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class ApplicationUpTimeChangedEvent : PubSubEvent<ApplicationUpTimeChangedEventArgs> { }

    public class ApplicationUpTimeChangedEventArgs : GenericChangedEventArgs<TimeSpan>
    {

        public ApplicationUpTimeChangedEventArgs() { }

        public ApplicationUpTimeChangedEventArgs(TimeSpan value, string propertyName = null, object sender = null) : base(value, propertyName, sender)
        { }

    }
}
