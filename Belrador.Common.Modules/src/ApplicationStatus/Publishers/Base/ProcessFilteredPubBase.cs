/*
 * Shared base for publishers whose values belong to a named process. It stores one value and
 * publishes it through the aggregator, with the process name as filter and the group kept here.
 * Each subclass builds the args in CreateEventArgs.
 */
using System.Diagnostics;
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Belrador.MVVM.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Publishers.Base
{
    [DebuggerStepThrough]
    public abstract class ProcessFilteredPubBase<TEvent, TEventArgs, TValue> : GenericPubBindableBase<TEvent, TEventArgs,
        TValue, string> where TEvent : PubSubEvent<TEventArgs>, new() where TEventArgs : ProcessFilteredEventArgsBase<TValue>, IPropertyChangedEventArgs, new()
    {
        private TValue _Value;

        public ProcessFilteredPubBase(IEventAggregator eventAggregator) : base(eventAggregator)
        {

        }

        /// <summary>
        /// processName goes to the base as the filter. The one-argument constructor leaves
        /// ProcessGroup null.
        /// </summary>
        public ProcessFilteredPubBase(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator,processName)
        {
            ProcessGroup = processGroup;
        }

        protected string ProcessGroup { get; private set; }

        public TValue Value => _Value;

        public virtual void ClearValue()
        {
            TValue value = default(TValue);
            _Value = value;
            RaiseOnPropertyChanged(value);
        }

        /// <summary>
        /// Publishes on every call, even when the value is unchanged. The return value tells
        /// whether it changed.
        /// </summary>
        public virtual bool SetValue(TValue value)
        {
            var result = SetProperty(ref _Value, value);
            RaiseOnPropertyChanged(value);
            return result;
        }
    }
}
