/*
 * Extends UnicardComponent with a gain and a zero calibration value, each a separate value
 * component built with the same event aggregator, board, key and name as its owner.
 * GetCalibrationItem copies key, board and both current values into a serializable
 * CalibrationItem. Equality here adds the current value to the name and board check of the base.
 */
using Belrador.Common.Functions.Formats.Numerics;
using Belrador.MVVM.Events;
using Prism.Events;
using System;
using Serialize = Belrador.SL2.Models.Serializable;

namespace Belrador.SL2.Models.Base
{
    internal abstract class ComponentCalibration<TEvent, TEventArgs, TValue> : UnicardComponent<TEvent, TEventArgs, TValue>, IEquatable<ComponentCalibration<TEvent, TEventArgs, TValue>>, ICalibrationItems, ICalibrationSetValue<TValue>
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : GenericChangedEventArgs<TValue>, IPropertyChangedEventArgs, new()
    {
        #region Calibration Private Fields

        /// <summary>
        /// Exposed to callers only through the ICalibrationItem&lt;int&gt; properties below.
        /// </summary>
        private readonly Zero _Zero;
        private readonly Gain _Gain;

        #endregion

        #region Constructors

        public ComponentCalibration(IEventAggregator eventAggregator, byte boardNumber, string key, string name) : base(eventAggregator, boardNumber, key, name)
        {
            _Gain = new Gain(eventAggregator, boardNumber, key, name);
            // Per Zero's constructor, the zero starts at 180 and can publish events right away.
            _Zero = new Zero(eventAggregator, boardNumber, key, name);
        }

        #endregion

        #region Calibration Properties

        public ICalibrationItem<int> Gain
        {
            get
            {
                return _Gain;
            }
        }
        
        public ICalibrationItem<int> Zero
        {
            get
            {
                return _Zero;
            }
        }

        #endregion

        #region Calibration Methods

        /// <summary>
        /// Unlike ComponentBase, equal name and board are not enough; the current values must also
        /// be equal.
        /// </summary>
        public virtual bool Equals(ComponentCalibration<TEvent, TEventArgs, TValue> other)
        {
            if (Name == other.Name)
            {
                if (BoardNumber == other.BoardNumber)
                {
                    if (Value.Equals(other.Value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gain and zero are read when this is called, so the item is a snapshot and later
        /// calibration changes do not reach it.
        /// </summary>
        internal Serialize.CalibrationItem GetCalibrationItem() => new Serialize.CalibrationItem
        {
            Key = Key,
            BoardNumber = BoardNumber,
            Gain = Gain.Value,
            Zero = Zero.Value,
        };

        #endregion
    }
}
