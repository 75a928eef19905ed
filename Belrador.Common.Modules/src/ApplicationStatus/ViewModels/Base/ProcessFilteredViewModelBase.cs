/*
 * Base view model that subscribes to one Prism event and offers a simple process filter, which
 * checks an incoming process name and group against fixed values. Constructors without filter
 * arguments leave UseFilter false, so every event matches. Those with filter arguments turn the
 * filter on and choose which of name and group count.
 */
using System;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels.Base
{
    public abstract class ProcessFilteredViewModelBase<TEvent, TEventArgs> : SubViewModelBase<TEvent, TEventArgs> where TEvent : PubSubEvent<TEventArgs>, new() where TEventArgs : EventArgs, new()
    {
        /// <summary>
        /// This constructor asks the base to auto-subscribe. The filter constructors below pass
        /// false instead and subscribe themselves.
        /// </summary>
        public ProcessFilteredViewModelBase(IEventAggregator eventAggregator) : base(eventAggregator,true)
        {
        }

        public ProcessFilteredViewModelBase(IEventAggregator eventAggregator, ThreadOption threadOption) : base(eventAggregator, threadOption,true)
        {
        }

        public ProcessFilteredViewModelBase(IEventAggregator eventAggregator, ThreadOption threadOption, bool isAutoSubscribe) : base(eventAggregator, threadOption, isAutoSubscribe)
        {
        }

        /// <summary>
        /// The filters are assigned before SubscribeToEventAggregator is called, so subscription
        /// starts only once they are in place.
        /// </summary>
        public ProcessFilteredViewModelBase(IEventAggregator eventAggregator, string processName, bool useProcessName, string processGroup = null, bool useProcessGroup = false) : base(eventAggregator,false)
        {
            ProcessNameFilter = processName;
            ProcessGroupFilter = processGroup;
            UseFilter = true;
            UseProcessNameFilter = useProcessName;
            UseProcessGroupFilter = useProcessGroup;

            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        public ProcessFilteredViewModelBase(IEventAggregator eventAggregator, ThreadOption threadOption, string processName, bool useProcessName, string processGroup = null, bool useProcessGroup = false) : base(eventAggregator, threadOption,false)
        {
            ProcessNameFilter = processName;
            ProcessGroupFilter = processGroup;
            UseFilter = true;
            UseProcessNameFilter = useProcessName;
            UseProcessGroupFilter = useProcessGroup;

            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Subscribes only when isAutoSubscribe is true. Otherwise the caller has to call
        /// SubscribeToEventAggregator later.
        /// </summary>
        public ProcessFilteredViewModelBase(IEventAggregator eventAggregator, ThreadOption threadOption, bool isAutoSubscribe, string processName, bool useProcessName, string processGroup = null, bool useProcessGroup = false) : base(eventAggregator, threadOption, false)
        {
            ProcessNameFilter = processName;
            ProcessGroupFilter = processGroup;
            UseFilter = true;
            UseProcessNameFilter = useProcessName;
            UseProcessGroupFilter = useProcessGroup;

            if(isAutoSubscribe)
            {SubscribeToEventAggregator(ThreadOption.BackgroundThread);}
        }

        public string ProcessGroupFilter { get; private set; }

        public string ProcessNameFilter { get; private set; }

        /// <summary>
        /// Set only by the filter constructors.
        /// </summary>
        public bool UseFilter { get; private set; }

        public bool UseProcessGroupFilter { get; private set; }

        public bool UseProcessNameFilter { get; private set; }

        /// <summary>
        /// Both enabled checks must pass. The comparison is ordinal and case-sensitive: with the
        /// name filter Load, the incoming names Save and load both fail. A null filter matches only
        /// a null incoming value, and null is the default for both arguments.
        /// </summary>
        protected virtual bool GetDoesFilterMatch(string processName = null, string processGroup = null)
        {
            if (!UseFilter) return true;

            if (UseProcessNameFilter && ProcessNameFilter != processName) return false;
            if(UseProcessGroupFilter && ProcessGroupFilter != processGroup) return false;

            return true;
        }
    }

    
}
