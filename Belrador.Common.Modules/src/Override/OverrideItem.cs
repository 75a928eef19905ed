/*
 * Holds one override entry and its child entries as an XML-serializable tree. The tree is either
 * built empty by the serializer or copied recursively from an IOverrideItemParameters tree. Only
 * Comport and IsOverrideEnabled raise change notifications; the identity fields are plain
 * properties. Children exposes ChildItems through the parameters interface, and the GetChild and
 * HasChild overloads search direct children only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Belrador.Ftdi;
using Prism.Mvvm;

namespace Belrador.Common.Modules.Override
{
    /// <summary>
    /// An override entry as saved in the override file: the entry's identity plus the operator's
    /// override flag and COM port. Equality compares the identity only (as OverrideItemParameters
    /// does), so a loaded entry matches its map entry whatever its override settings.
    /// </summary>
    public sealed class OverrideItem : BindableBase, IOverrideItemParameters, IEquatable<IOverrideItemParameters>
    {
        private byte _Comport;
        private bool _IsOverrideEnabled;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; ChildItems then starts empty.
        /// </summary>
        public OverrideItem()
        {
        }

        /// <summary>
        /// Copies the identity fields and recursively copies the whole child tree; Comport and
        /// IsOverrideEnabled stay at 0 and false. A null parameters or null Children throws.
        /// </summary>
        public OverrideItem(IOverrideItemParameters parameters)
        {
            BoardNumber = parameters.BoardNumber;
            DeviceName = parameters.DeviceName;
            DisplayName = parameters.DisplayName;
            Index = parameters.Index;
            IsParent = parameters.IsParent;
            LayoutLocation = parameters.LayoutLocation;
            Port = parameters.Port;
            ChildItems = parameters.Children.Select(q => new OverrideItem(q)).ToList();
        }

        /// <summary>
        /// Returned by the lookups when nothing matches, instead of null.
        /// </summary>
        public static OverrideItem BlankOverrideItem { get; } = new OverrideItem();

        public byte BoardNumber { get; set; }

        public List<OverrideItem> ChildItems { get; set; } = new List<OverrideItem>();

        /// <summary>
        /// Ignored by XmlSerializer so the tree is written once, through ChildItems. Each read
        /// builds a new list, so adding to it leaves ChildItems unchanged.
        /// </summary>
        [XmlIgnore]
        public List<IOverrideItemParameters> Children => ChildItems.Cast<IOverrideItemParameters>().ToList();

        public byte Comport
        {
            get { return _Comport; }
            // Prism's SetProperty stores the value and raises PropertyChanged only when it differs
            // from the current one.
            set { SetProperty(ref _Comport, value); }
        }

        public string DeviceName { get; set; }

        public string DisplayName { get; set; }

        public byte Index { get; set; }

        public bool IsOverrideEnabled
        {
            get { return _IsOverrideEnabled; }
            set { SetProperty(ref _IsOverrideEnabled, value); }
        }

        public bool IsParent { get; set; }

        public LayoutLocation LayoutLocation { get; set; }

        public FtdiChannel Port { get; set; }

        /// <summary>
        /// FirstOrDefault gives null when no direct child matches, and grandchildren are not
        /// searched; the HasChild overloads test for that null.
        /// </summary>
        public OverrideItem GetChild(byte boardNumber) => ChildItems.FirstOrDefault(q => q.BoardNumber == boardNumber);

        public OverrideItem GetChild(string deviceName) => ChildItems.FirstOrDefault(q => q.DeviceName == deviceName);

        public OverrideItem GetChild(FtdiChannel port) => ChildItems.FirstOrDefault(q => q.Port == port);

        public OverrideItem GetChild(string deviceName, byte boardNumber) => ChildItems.FirstOrDefault(q => q.DeviceName == deviceName && q.BoardNumber == boardNumber);

        public bool HasChild(byte boardNumber) => GetChild(boardNumber) != null;

        public bool HasChild(string deviceName) => GetChild(deviceName) != null;

        public bool HasChild(FtdiChannel port) => GetChild(port) != null;

        public bool HasChild(string deviceName, byte boardNumber) => GetChild(deviceName, boardNumber) != null;

        public override bool Equals(object obj)
        {
            // Anything that does not implement IOverrideItemParameters becomes null here and
            // compares unequal.
            return Equals(obj as IOverrideItemParameters);
        }

        public bool Equals(IOverrideItemParameters other)
        {
            if (other is null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }

            // Index, LayoutLocation, Comport and IsOverrideEnabled are left out. Children must
            // match in count, and each child must have an equal among the other's children, in any
            // order. The other's children are turned into OverrideItem, so Except compares them
            // through this method recursively.
            return BoardNumber == other.BoardNumber
                && DeviceName == other.DeviceName
                && DisplayName == other.DisplayName
                && Port == other.Port
                && IsParent == other.IsParent
                && ChildItems.Count == other.Children.Count
                && !ChildItems.Except(other.Children.Select(q => q as OverrideItem ?? new OverrideItem(q))).Any();
        }

        public override int GetHashCode()
        {
            // Uses the same fields as Equals except the children, so equal items always hash
            // alike; null and empty names both add 0. The multiplications wrap under C#'s default
            // unchecked arithmetic.
            var hash = 17;
            hash = (hash * 486187739) + BoardNumber.GetHashCode();
            hash = (hash * 486187739) + (string.IsNullOrEmpty(DeviceName) ? 0 : DeviceName.GetHashCode());
            hash = (hash * 486187739) + (string.IsNullOrEmpty(DisplayName) ? 0 : DisplayName.GetHashCode());
            hash = (hash * 486187739) + Port.GetHashCode();
            return (hash * 486187739) + IsParent.GetHashCode();
        }

        public override string ToString()
        {
            // Returns DisplayName, else DeviceName, else an empty string; an empty DisplayName is
            // not null, so it is returned as is.
            return DisplayName ?? DeviceName ?? string.Empty;
        }
    }
}
