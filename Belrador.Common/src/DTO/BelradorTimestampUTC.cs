/*
 * A nullable UTC moment that raises change notifications for data binding. Stamp sets it to the
 * current time and Clear sets it to null. It is written to XML as a single TimestampUTC element
 * holding a round-trip string. Two instances are equal when they hold the same moment or are both
 * empty.
 */
using Prism.Mvvm;
using System;
using System.Xml.Serialization;

namespace Belrador.Common.DTO
{
    [Serializable]
    public sealed class BelradorTimestampUTC : BindableBase, IEquatable<BelradorTimestampUTC>
    {
        private DateTimeOffset? _TimestampUTC = null;

        [XmlIgnore]
        public string TimeStampLocal => TimestampUTC?.ToLocalTime().ToString("yyyy-MM-dd HH:mm") ?? "Never";

        [XmlIgnore]
        public DateTimeOffset? TimestampUTC
        {
            get { return _TimestampUTC; }
            // TimeStampLocal is computed and has no setter of its own, so its change is announced
            // here whenever the stored time actually changes.
            private set { if (SetProperty(ref _TimestampUTC, value)) { RaisePropertyChanged("TimeStampLocal"); } }
        }

        public void Stamp() => TimestampUTC = DateTimeOffset.UtcNow;

        public void Clear() => TimestampUTC = null;

        [XmlElement("TimestampUTC")]
        public string TimestampUTCForXML
        {
            get
            {
                if (this.TimestampUTC.HasValue)
                {
                    // The "o" round-trip format keeps the offset and all fractional ticks, so
                    // parsing the text back restores exactly the same value.
                    return TimestampUTC.Value.ToString("o"); // this means ISO 8601 standard format
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // An empty or whitespace element reads back as no time, matching the null written
                // for an unset timestamp.
                if (String.IsNullOrWhiteSpace(value))
                {
                    this.TimestampUTC = null;
                }
                else
                {
                    // DateTimeOffset.Parse throws FormatException when the text cannot be read as
                    // a date and time.
                    this.TimestampUTC = DateTimeOffset.Parse(value);
                }
            }
        }

        public static bool operator !=(BelradorTimestampUTC item1, BelradorTimestampUTC item2) => !(item1 == item2);

        public static bool operator ==(BelradorTimestampUTC item1, BelradorTimestampUTC item2)
        {
            if (item1 is null)
            {
                return item2 is null;
            }

            return item1.Equals(item2);
        }


        public bool Equals(BelradorTimestampUTC other)
        {
            if (other is null) { return false; }

            if (ReferenceEquals(this, other)) { return true; }

            // DateTimeOffset equality compares the UTC instant, so the same moment stored with
            // different offsets counts as equal.
            return this.TimestampUTC == other.TimestampUTC;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) { return false; }

            if (ReferenceEquals(this, obj)) { return true; }


            if (obj is BelradorTimestampUTC timestampUTC) { return this.Equals(timestampUTC); }

            return false;
        }

        public override int GetHashCode()
        {
            // An unset timestamp hashes to 0, consistent with two empty timestamps being equal.
            return this.TimestampUTC.GetHashCode();
        }
    }
}
