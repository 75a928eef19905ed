/*
 * Base for every board component: it adds a board number, a fixed key and a name that can be
 * changed later on top of the event-publishing bindable base. Equality and ToString both rest on
 * the name and the board number only.
 */
using Belrador.MVVM.Events;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using System.Diagnostics;

namespace Belrador.SL2.Models.Base
{
    [DebuggerStepThrough]
    internal abstract class ComponentBase<TEvent, TEventArgs, TValue> : GenericPubBindableBase<TEvent, TEventArgs, TValue>, IEquatable<ComponentBase<TEvent, TEventArgs, TValue>>, IComponentBase
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue>, IPropertyChangedEventArgs, new()
    {
        #region Constructors

        /// <summary>
        /// Passes a null event aggregator and leaves Key and Name null and BoardNumber 0.
        /// </summary>
        public ComponentBase() : base(null)
        { }

        public ComponentBase(IEventAggregator eventAggregator, byte boardNumber, string key, string name) : base(eventAggregator)
        {
            Key = key;
            Name = name;
            BoardNumber = boardNumber;
        }

        #endregion

        #region Properties

        public byte BoardNumber { get; }

        public string Key { get; }

        public string Name { get; private set; }

        #endregion

        #region IEquatable Implementation

        /// <summary>
        /// Key and value take no part, so two components with the same name on the same board
        /// compare equal.
        /// </summary>
        public virtual bool Equals(ComponentBase<TEvent, TEventArgs, TValue> other)
        {
            if (Name == other.Name)
            {
                if (BoardNumber == other.BoardNumber)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// E.g. board 3 with the name Heater gives "3 Heater".
        /// </summary>
        public override string ToString() => $"{BoardNumber.ToString()} {Name}";

        /// <summary>
        /// Only Name can change after construction; Key stays fixed, while equality and ToString
        /// follow the new name.
        /// </summary>
        internal void SetName(string name) => Name = name;
    }
}
