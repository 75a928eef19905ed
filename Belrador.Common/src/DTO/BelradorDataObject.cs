/*
 * A bindable data holder with a name, type, version and value of type T. When TrackChanges is on,
 * a real change to Value stamps LastChanged with the current UTC time and raises HasChanged.
 * Callers can stage an edit in TempValue and commit it with UpdateValue, which goes through the
 * same Value setter. Equality and hashing look only at Name, Value, Type and Version, so
 * timestamps and staged edits never affect comparisons. BelradorDataObjectParameters carries only
 * the identifying Type, Name and Version, with no value.
 */
using Belrador.MVVM.Interfaces;
using Prism.Mvvm;
using System;
using System.Xml.Serialization;

namespace Belrador.Common.DTO
{
    public class BelradorDataObject<T> : BindableBase, IEquatable<BelradorDataObject<T>>, IBelradorDataObject, IDeepCloneable, IDeepCloneable<BelradorDataObject<T>>
    {
        private bool _HasChanged;
        private BelradorTimestampUTC _LastChanged = null;
        private string _Name;
        private T _TempValue;
        private T _Value;
        private string _Type;
        private string _Version;


        public BelradorDataObject() { }

        // copy constructor
        private BelradorDataObject(IBelradorDataObject copyFrom)
        {
            Name = copyFrom.Name;
            // The cast throws InvalidCastException when the source's value is not a T.
            Value = (T)copyFrom.Value;
            Version = copyFrom.Version;
            // The clone gets its own timestamp, so stamping it leaves the original's alone.
            LastChanged = copyFrom.LastChanged == null ? null : new BelradorTimestampUTC { TimestampUTCForXML = copyFrom.LastChanged.TimestampUTCForXML };
            Type = copyFrom.Type;
        }

        [XmlIgnore]
        public bool HasChanged
        {
            get { return _HasChanged; }
            private set { SetProperty(ref _HasChanged, value); }
        }

        public BelradorTimestampUTC LastChanged
        {
            get { return _LastChanged; }
            // This setter turns HasChanged on only when the assigned timestamp differs in value.
            // Stamp() on the existing instance does not pass through here, so the Value setter
            // sets HasChanged itself.
            set { if (SetProperty(ref _LastChanged, value)) { HasChanged = true; } }
        }

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        [XmlIgnore]
        public T TempValue
        {
            get { return _TempValue; }
            set { SetProperty(ref _TempValue, value); }
        }

        [XmlIgnore]
        public bool TrackChanges { get; set; }

        public T Value
        {
            get { return _Value; }
            set
            {
                // Prism's SetProperty returns true only when the new value differs under
                // EqualityComparer<T>.Default. Assigning the same value again therefore neither
                // notifies nor stamps.
                var changed = SetProperty(ref _Value, value);
                if (TrackChanges && changed)
                {
                    // The timestamp is created lazily on the first tracked change. Assigning it
                    // here also goes through the LastChanged setter.
                    if (LastChanged == null)
                    {
                        LastChanged = new BelradorTimestampUTC();
                    }

                    LastChanged.Stamp();
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// The explicit interface view boxes value-type values so callers that do not know T can
        /// read and compare them.
        /// </summary>
        object IBelradorDataObject.Value
        {
            get { return this.Value; }
        }

        public string Version
        {
            get { return _Version; }
            set { SetProperty(ref _Version, value); }
        }

        public string Type
        {
            get { return _Type; }
            set { SetProperty(ref _Type, value); }
        }

        public static bool operator !=(BelradorDataObject<T> item1, BelradorDataObject<T> item2) => !(item1 == item2);

        /// <summary>
        /// Two null references compare equal, and a null compares unequal to any instance, so
        /// neither side ever has Equals called on null.
        /// </summary>
        public static bool operator ==(BelradorDataObject<T> item1, BelradorDataObject<T> item2)
        {
            if (item1 is null)
            {
                return item2 is null;
            }

            return item1.Equals(item2);
        }

        public BelradorDataObject<T> DeepClone() => new BelradorDataObject<T>(this);

        object IDeepCloneable.DeepClone() => this.DeepClone();

        /// <summary>
        /// Value is compared with object.Equals on boxed values. For example, an int 5 and a long 5
        /// from objects of different T are not equal, because Int32.Equals(object) requires the
        /// same type.
        /// </summary>
        public bool Equals(IBelradorDataObject other)
        {
            if (other is null) { return false; }

            if (ReferenceEquals(this, other)) { return true; }

            // Equality uses the fields GetHashCode uses: Name, Value, Type and Version.
            // LastChanged and TempValue play no part.
            return Name == other.Name && object.Equals(Value, other.Value) && Type == other.Type && Version == other.Version;
        }
        public bool Equals(BelradorDataObject<T> other)
        {
            if (other is null) { return false; }

            if (ReferenceEquals(this, other)) { return true; }

            return Name == other.Name && object.Equals(Value, other.Value) && Type == other.Type && Version == other.Version;
        }
        /// <summary>
        /// The typed overload is tried first, then any other IBelradorDataObject, so objects with a
        /// different T can still compare equal by their fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null) { return false; }

            if (ReferenceEquals(this, obj)) { return true; }

            if (obj is BelradorDataObject<T> dataObject) { return this.Equals(dataObject); }

            if (obj is IBelradorDataObject iBelradorDataObject) { return this.Equals(iBelradorDataObject); }

            return false;



        }
        public override int GetHashCode()
        {
            unchecked
            {
                // This combines the four equality fields with a fixed seed and multiplier,
                // counting a null field as 0. Inside unchecked, overflow wraps instead of
                // throwing. The fields are settable, so changing one after the object is used as a
                // hash key changes its hash.
                int hash = 1816595785;
                hash = hash * -1521134295 + (Name?.GetHashCode() ?? 0);
                hash = hash * -1521134295 + (Value == null ? 0 : Value.GetHashCode());
                hash = hash * -1521134295 + (Type?.GetHashCode() ?? 0);
                hash = hash * -1521134295 + (Version?.GetHashCode() ?? 0);

                return hash;
            }
        }

        /// <summary>
        /// This is the only way to clear the flag. LastChanged keeps its time, so a later
        /// HasChanged of false does not mean the object was never edited.
        /// </summary>
        public void ResetHasChanged() => this.HasChanged = false;

        /// <summary>
        /// The commit goes through the Value setter, so tracking rules apply. TempValue keeps its
        /// content afterwards.
        /// </summary>
        public void UpdateValue() => this.Value = this.TempValue;
    }

    public sealed class BelradorDataObjectParameters : IBelradorDataObjectParameters
    {
        public BelradorDataObjectParameters() { }

        public string Type { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
