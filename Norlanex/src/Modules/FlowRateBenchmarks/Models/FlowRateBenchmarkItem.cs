/*
 * Holds one flow-rate benchmark reading (channel, restrictor, position, flow rate, timestamp) as a
 * bindable, XML-serializable item. Setters go through SetProperty, and the two enum-like setters
 * also raise change notification for their display-string counterparts. Equality is by value over
 * all five stored properties, and ==, !=, Equals(object) and GetHashCode all lead to the typed
 * Equals, so they agree.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using Belrador.MVVM.Models.Base;
using Belrador.Common.Utils;

using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;

using BelradorFP.Enums;
using BelradorFP.Extensions;

namespace Norlanex.Modules.FlowRateBenchmarks.Models
{
    /// <summary>
    /// The XML type name is set to FlowRateBenchmark, so serialized data uses that name rather than
    /// the class name; renaming the class keeps stored XML readable.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "FlowRateBenchmark")]
    public class FlowRateBenchmarkItem : CollectionItemBase , IFlowRateBenchmarkItem, IEquatable<FlowRateBenchmarkItem>
    {

        #region private fields

        private Channel _Channel;
        private double _FlowRate;
        private int _Position;
        private RestrictorTypes _Restrictor;
        private DateTime _TimeStamp;

        #endregion private fields


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor, so this must stay even though it
        /// is empty.
        /// </summary>
        public FlowRateBenchmarkItem()
        {
            
        }

        internal FlowRateBenchmarkItem(FlowRateBenchmarkItem copyFrom)
        {
            ClassCopyUtil.CopyFromOther<FlowRateBenchmarkItem, FlowRateBenchmarkItem>(copyFrom, this);
        }


        public Channel Channel
        {
            get { return _Channel; }
            set
            {
                // ChannelAsString is derived from Channel, so its notification is raised only when
                // SetProperty reports a change; bindings to the display text then refresh together
                // with Channel.
                if (SetProperty(ref _Channel, value))
                {
                    RaisePropertyChanged("ChannelAsString");
                }
            }
        }

        /// <summary>
        /// Read-only and recomputed from Channel on each get, so it is excluded from XML and needs
        /// no backing field.
        /// </summary>
        [XmlIgnore]
        public string ChannelAsString
        {
            get { return Channel.GetDisplayName(); }
        }

        public double FlowRate
        {
            get { return _FlowRate; }
            set { SetProperty(ref _FlowRate, value); }
        }

        public int Position
        {
            get { return _Position; }
            set { SetProperty(ref _Position, value); }
        }

        public RestrictorTypes Restrictor
        {
            get { return _Restrictor; }
            set
            {
                if (SetProperty(ref _Restrictor, value))
                {
                    RaisePropertyChanged("RestrictorAsString");
                }
            }
        }

        [XmlIgnore]
        public string RestrictorAsString
        {
            get { return Restrictor.GetDisplayName(); }
        }

        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
            set { SetProperty(ref _TimeStamp, value); }
        }




        #region overrides

        
        /// <summary>
        /// Defined as the negation of == so the two operators can never disagree.
        /// </summary>
        public static bool operator !=(FlowRateBenchmarkItem a, FlowRateBenchmarkItem b)
        {
            return !(a == b);
        }

        public static bool operator == (FlowRateBenchmarkItem a, FlowRateBenchmarkItem b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            
            // Casting to object compares references directly; using == here would call this
            // operator again and recurse.
            if (((object)a == null) || ((object)b == null))
                return false;

            return a.Equals(b);
        }

        public bool Equals(FlowRateBenchmarkItem other)
        {
            // This goes through the overloaded ==, which ends without recursion because that
            // operator's null checks cast to object.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other.Channel != this.Channel)
            {
                return false;
            }

            if (other.Restrictor != this.Restrictor)
            {
                return false;
            }

            // DateTime comparison uses ticks only, so two stamps for the same instant value but
            // different Kind still count as equal.
            if (other.TimeStamp != this.TimeStamp)
            {
                return false;
            }

            if (other.FlowRate != this.FlowRate)
            {
                return false;
            }

            if (other.Position != this.Position)
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // as yields null for objects of other types, which then compare unequal instead of
            // throwing.
            FlowRateBenchmarkItem item = obj as FlowRateBenchmarkItem;
            if (item == null)
            {
                return false;
            }

            return Equals(item);
        }

        public override int GetHashCode()
        {
            // Each step multiplies by 23 and adds the next field's hash, so field order matters;
            // unchecked lets the product wrap on overflow instead of throwing.
            int hashOfMembers = 17;
            unchecked
            {
                hashOfMembers = hashOfMembers * 23 + this.Channel.GetHashCode();
                hashOfMembers = hashOfMembers * 23 + this.Restrictor.GetHashCode();
                hashOfMembers = hashOfMembers * 23 + this.TimeStamp.GetHashCode();
                hashOfMembers = hashOfMembers * 23 + this.FlowRate.GetHashCode();
                hashOfMembers = hashOfMembers * 23 + this.Position.GetHashCode();
            }
            
            return hashOfMembers;
        }

        public override string ToString()
        {
            // N4 gives four decimals with group separators in the current culture, e.g. 1234.5
            // becomes 1,234.5000 under en-US.
            return string.Format("Channel {0}, Restrictor {1}, Position {2}, FlowRate {3}, TimeStamp: {4}", this.Channel.GetDisplayName(), this.Restrictor.GetDisplayName(), this.Position.ToString(), this.FlowRate.ToString("N4"), this.TimeStamp.ToString());
        }

        #endregion overrides
    }
}
