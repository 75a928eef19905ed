/*
 * Base view model that subscribes to one Prism event and decides, through CanAcceptIncoming,
 * whether an event from a given process name and group should be handled. The filter is fixed at
 * construction. It sets what to compare (name, group or both, exactly or by substring) and whether
 * a match accepts or rejects the event. Name and group lists are copied in upper case, and
 * incoming values are upper-cased too, so matching ignores case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.ViewModels.New
{
    public abstract class ProcessStateViewModelBase<TEvent, TEventArgs> : SubViewModelBase<TEvent, TEventArgs> where TEvent : PubSubEvent<TEventArgs>, new() where TEventArgs : EventArgs, new()
    {
        /// <summary>
        /// Chains with auto-subscribe off, then subscribes on a background thread itself. No filter
        /// is set, so every event is accepted.
        /// </summary>
        public ProcessStateViewModelBase(IEventAggregator eventAggregator) : this(eventAggregator, ThreadOption.BackgroundThread, false)
        {
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        public ProcessStateViewModelBase(IEventAggregator eventAggregator, ThreadOption threadOption, bool autoSubscribeToEvent) : this(eventAggregator, threadOption, autoSubscribeToEvent, ProcessFilterOn.None, ProcessFilterBehavior.None, null, null)
        {

        }

        /// <summary>
        /// Same pattern as the first constructor but with filtering. Subscription runs after the
        /// chained constructor has stored the filter and the lists.
        /// </summary>
        public ProcessStateViewModelBase(IEventAggregator eventAggregator, ProcessFilterOn filterOn, ProcessFilterBehavior filterBehavior, IEnumerable<string> processNames, IEnumerable<string> processGroups) : this(eventAggregator, ThreadOption.BackgroundThread, false, filterOn, filterBehavior, processNames, processGroups)
        {
            SubscribeToEventAggregator(ThreadOption.BackgroundThread);
        }

        public ProcessStateViewModelBase(IEventAggregator eventAggregator, ThreadOption threadOption, bool autoSubscribeToEvent, ProcessFilterOn filterOn, ProcessFilterBehavior filterBehavior, IEnumerable<string> processNames, IEnumerable<string> processGroups) : base(eventAggregator, threadOption, autoSubscribeToEvent)
        {
            ProcessFilterOn = filterOn;
            ProcessFilterBehavior = filterBehavior;

            // A null list becomes an empty list, so exact and substring checks find no match. A
            // null entry inside a list makes ToUpper throw NullReferenceException while the list
            // is built.
            if (processNames == null)
                ProcessNames = new List<string>();
            else
                ProcessNames = new List<string>(processNames.Select(q => q.ToUpper()));

            if (processGroups == null)
                ProcessGroups = new List<string>();
            else
                ProcessGroups = new List<string>(processGroups.Select(q => q.ToUpper()));
        }

        protected ProcessFilterBehavior ProcessFilterBehavior { get; }
        protected ProcessFilterOn ProcessFilterOn { get; }

        protected IEnumerable<string> ProcessGroups { get; }

        protected IEnumerable<string> ProcessNames { get; }

        /// <summary>
        /// Returns true for ProcessFilterOn.None. It also returns true when a mode is paired with a
        /// behavior not handled below, such as None, because control falls through to the final
        /// return. For a recognised mode, AcceptMatch returns the match and RejectMatch returns its
        /// negation.
        /// </summary>
        protected bool CanAcceptIncoming(string processName, string processGroup)
        {
            if (ProcessFilterOn == ProcessFilterOn.None) return true;

            if (ProcessFilterOn == ProcessFilterOn.NameExact)
            {
                var isMatch = HasProcessName(processName);
                if (ProcessFilterBehavior == ProcessFilterBehavior.AcceptMatch) return isMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.RejectMatch) return !isMatch;
            }

            if (ProcessFilterOn == ProcessFilterOn.GroupExact)
            {
                var isMatch = HasProcessGroup(processGroup);
                if (ProcessFilterBehavior == ProcessFilterBehavior.AcceptMatch) return isMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.RejectMatch) return !isMatch;
            }

            // Both name and group must match. With names [LOAD] and groups [IMPORT], the name Load
            // in group Export gives no match, so the event is accepted only under RejectMatch.
            if (ProcessFilterOn == ProcessFilterOn.NameAndGroupExact)
            {
                var isNameMatch = HasProcessName(processName);
                var isGroupMatch = HasProcessGroup(processGroup);
                var isMatch = isNameMatch && isGroupMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.AcceptMatch) return isMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.RejectMatch) return !isMatch;
            }


            // The substring test looks inside the incoming name. With names [LOAD], BulkLoader
            // matches because BULKLOADER contains LOAD, but the name Lo does not match.
            if (ProcessFilterOn == ProcessFilterOn.NameContains)
            {
                var isMatch = HasProcessNameThatContains(processName);
                if (ProcessFilterBehavior == ProcessFilterBehavior.AcceptMatch) return isMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.RejectMatch) return !isMatch;
            }

            if (ProcessFilterOn == ProcessFilterOn.GroupContains)
            {
                var isMatch = HasProcessGroupThatContains(processGroup);
                if (ProcessFilterBehavior == ProcessFilterBehavior.AcceptMatch) return isMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.RejectMatch) return !isMatch;
            }

            if (ProcessFilterOn == ProcessFilterOn.NameAndGroupContains)
            {
                var isNameMatch = HasProcessNameThatContains(processName);
                var isGroupMatch = HasProcessGroupThatContains(processGroup);
                var isMatch = isNameMatch && isGroupMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.AcceptMatch) return isMatch;
                if (ProcessFilterBehavior == ProcessFilterBehavior.RejectMatch) return !isMatch;
            }

            return true;
        }

        /// <summary>
        /// A null or whitespace name never matches, so under RejectMatch an event without a process
        /// name is accepted.
        /// </summary>
        protected bool HasProcessName(string processName)
        {
            if (string.IsNullOrWhiteSpace(processName)) return false;
            var name = processName.ToUpper();


            // Whole-string match against the upper-cased list: Load matches LOAD, but Loader does
            // not.
            return ProcessNames?.Contains(name) ?? false;
        }

        protected bool HasProcessGroup(string processGroup)
        {
            if (string.IsNullOrWhiteSpace(processGroup)) return false;
            var group = processGroup.ToUpper();

            return ProcessGroups?.Contains(group) ?? false;
        }

        protected bool HasProcessNameThatContains(string processName)
        {
            if (string.IsNullOrWhiteSpace(processName)) return false;
            var name = processName.ToUpper();
            // An empty list always gives false, because the loop finds nothing.
            if (ProcessNames == null) return false;

            foreach (var processNameItem in ProcessNames)
            {
                if (name.Contains(processNameItem)) return true;

            }

            return false;
        }

        /// <summary>
        /// Same substring rule as for names, applied to the group list.
        /// </summary>
        protected bool HasProcessGroupThatContains(string processGroup)
        {
            if (string.IsNullOrWhiteSpace(processGroup)) return false;
            var group = processGroup.ToUpper();
            if (ProcessGroups == null) return false;
            foreach (var processGroupItem in ProcessGroups)
            {
                if (group.Contains(processGroupItem)) return true;
            }

            return false;
        }
    }

}
