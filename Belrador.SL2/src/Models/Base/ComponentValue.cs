/*
 * Stores a component's current value and publishes it through the event aggregator as a TEventArgs
 * whenever it changes, but only after publishing has been switched on. SetValue is the only write
 * path: it records the value, raises property change notifications, then publishes. Refresh
 * republishes the current value without any change.
 */
using Belrador.MVVM.Events;
using Belrador.MVVM.Models;
using Belrador.SL2.Interfaces;
using Prism.Events;
using System;

namespace Belrador.SL2.Models.Base
{
    internal abstract class ComponentValue<TEvent, TEventArgs, TValue> : ComponentBase<TEvent, TEventArgs, TValue>, IEquatable<ComponentValue<TEvent, TEventArgs, TValue>>, IRefreshable, ICanPublishEvents
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue>, IPropertyChangedEventArgs, new()
    {
        private TValue _Value;

        #region Constructors

        public ComponentValue() : base()
        { }

        public ComponentValue(IEventAggregator eventAggregator, byte boardNumber, string key, string name) : base(eventAggregator, boardNumber, key, name)
        {

        }

        #endregion

        #region ValueComponent Properties

        /// <summary>
        /// False until SetCanPublishEvents(true) is called, so values set during construction are
        /// stored but not published.
        /// </summary>
        public virtual bool CanPublishEvents { get; private set; }

        public virtual TValue Value => _Value;

        #endregion

        #region Value Methods

        public virtual bool Equals(ComponentValue<TEvent, TEventArgs, TValue> other)
        {
            if(Name == other.Name)
            {
                if(BoardNumber == other.BoardNumber)
                {
                    if(Value.Equals(other.Value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Publish Methods

        public virtual void Refresh() => PublishEvent(Value);

        public virtual void SetCanPublishEvents(bool value) => CanPublishEvents = value;

        public virtual bool SetValue(TValue value)
        {
            // Name is passed as the property name; when the new value equals the stored one, false
            // comes back and nothing further is raised or published.
            var isValueChanged = SetProperty(ref _Value, value, Name);
            if (isValueChanged)
            {
                // Value is raised as well because the change was reported above under the
                // component's Name.
                base.RaisePropertyChanged(nameof(Value));
                PublishEvent(value);
            }
            return isValueChanged;
        }
        
        private void PublishEvent(TValue value)
        {
            if (!CanPublishEvents)
            {
                return;
            }
            // The order must match a TEventArgs constructor taking value, board number, name and
            // key; Activator.CreateInstance throws if no constructor fits these arguments.
            var args = new object[] { value, BoardNumber, Name, Key };
            RaiseEvent((TEventArgs)Activator.CreateInstance(typeof(TEventArgs), args));
        }

        #endregion
    }
}
