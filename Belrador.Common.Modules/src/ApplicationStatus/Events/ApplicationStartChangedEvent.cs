/*
 * Defines the Prism event that announces the application's start time, and its args, which always
 * report the property name ApplicationStart, with an optional sender.
 */
using System;
using Belrador.MVVM.Events;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events
{
    public class ApplicationStartChangedEvent : PubSubEvent<ApplicationStartChangedEventArgs>
    {
    }

    public class ApplicationStartChangedEventArgs : GenericChangedEventArgs<DateTime>
    {

        public ApplicationStartChangedEventArgs(){}

        public ApplicationStartChangedEventArgs(DateTime value, object sender = null) : base(value, "ApplicationStart", sender) { }

    }
}
