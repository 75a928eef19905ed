/*
 * Describes one override entry by board number, device name, display name, port and column, fixed
 * at construction; only the child list and IsParent change, through SetChildren. Equality is by
 * value through the IOverrideItemParameters interface, so an instance can equal any implementation
 * with the same fields. Every Equals overload and both operators route into
 * Equals(IOverrideItemParameters), and GetHashCode hashes the same fields except Children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Belrador.Ftdi;

namespace Belrador.Common.Modules.Override
{
    public sealed class OverrideItemParameters : IEquatable<OverrideItemParameters>, IOverrideItemParameters
    {
        public List<IOverrideItemParameters> Children { get; } = new List<IOverrideItemParameters>();

        public OverrideItemParameters(

            byte index,
            string deviceName,
            byte boardNumber,
            string displayName,
            FtdiChannel port = default(FtdiChannel),
            LayoutLocation layoutLocation = LayoutLocation.Column1
        )
        {
            Index = index;
            DeviceName = deviceName;
            BoardNumber = boardNumber;
            DisplayName = displayName;
            Port = port;
            LayoutLocation = layoutLocation;
        }

        public byte BoardNumber { get; }

        public bool IsParent { get; private set; }

        public string DeviceName { get; }

        public LayoutLocation LayoutLocation { get; }

        public byte Index { get; }

        public string DisplayName { get; }

        public FtdiChannel Port { get; }

        public void SetChildren(IEnumerable<IOverrideItemParameters> children)
        {
            if (children == null || !children.Any())
            {
                throw new ArgumentException("SetChildren: children cannot be null or empty", nameof(children));
            }

            // IsParent feeds GetHashCode, so children should be set before the instance is stored
            // as a dictionary key or set element.
            IsParent = true;
            // Children are sorted by Index before appending; a later call adds to the existing
            // list rather than replacing it.
            Children.AddRange(children.OrderBy(q => q.Index));
        }

        public static bool operator !=(OverrideItemParameters x, OverrideItemParameters y)
        {
            return !(x == y);
        }

        public static bool operator ==(OverrideItemParameters x, OverrideItemParameters y)
        {
            // Two nulls are equal, a null left side against a non-null right side is not, and
            // otherwise Equals decides.
            if (x is null && y is null) { return true; }
            if (x is null) { return false; }
            return x.Equals(y);
        }

        public bool Equals(OverrideItemParameters other)
        {
            return Equals(other as IOverrideItemParameters);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            return obj is IOverrideItemParameters && Equals(obj as IOverrideItemParameters);
        }

        /// <summary>
        /// Index and LayoutLocation take no part here, so entries that differ only in their order
        /// or column compare equal.
        /// </summary>
        public bool Equals(IOverrideItemParameters other)
        {
            if (other is null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }

            if (BoardNumber != other.BoardNumber) { return false; }

            if (DeviceName != other.DeviceName) { return false; }

            if (DisplayName != other.DisplayName) { return false; }

            if (Port != other.Port) { return false; }

            if (IsParent != other.IsParent) { return false; }

            // Children are compared as sets: the counts must match and neither list may hold an
            // element the other lacks, so order is ignored; with no children on either side the
            // count check alone decides.
            if (Children.Count != other.Children.Count) { return false; }

            if (Children.Any() && other.Children.Any())
            {
                if (Children.Except(other.Children).Any()) { return false; }
                if (other.Children.Except(Children).Any()) { return false; }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Combines the fields Equals checks, minus Children; in the default unchecked context
            // the multiplications wrap around instead of throwing, and null or empty names both
            // contribute 0.
            var hash = 17;

            hash = (hash * 486187739) + BoardNumber.GetHashCode();

            hash = (hash * 486187739) + (string.IsNullOrEmpty(DeviceName) ? 0 : DeviceName.GetHashCode());

            hash = (hash * 486187739) + (string.IsNullOrEmpty(DisplayName) ? 0 : DisplayName.GetHashCode());

            hash = (hash * 486187739) + Port.GetHashCode();

            hash = (hash * 486187739) + IsParent.GetHashCode();

            // Children are left out, as in OverrideItem.GetHashCode: Equals compares them as a set,
            // so equal entries, also an OverrideItem and its parameters, share a bucket.
            return hash;
        }
    }

}
