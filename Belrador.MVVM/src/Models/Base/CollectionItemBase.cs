/*
 * Bindable item whose identity is a Guid made in the constructor: equality, the == and !=
 * operators and the hash code all compare that Guid, not the other property values.
 */
using Prism.Mvvm;
using System;

namespace Belrador.MVVM.Models.Base
{
    [Serializable]
    public class CollectionItemBase : BindableBase, IEquatable<CollectionItemBase>, ICollectionItem
    {
        public CollectionItemBase()
        {
            Guid = Guid.NewGuid();
        }

        // Not written to files (it has no public setter): a loaded item gets a new identity.
        [System.Xml.Serialization.XmlIgnore]
        public Guid Guid { get; private set; }

        /// <summary>
        /// MemberwiseClone copies the Guid, so the clone equals its source; any referenced objects
        /// are shared, not copied.
        /// </summary>
        public virtual CollectionItemBase ShallowClone()
        {
            return (CollectionItemBase)MemberwiseClone();
        }

        /// <summary>
        /// Two nulls are equal, and a null never equals a non-null; otherwise the typed Equals
        /// decides.
        /// </summary>
        public static bool operator !=(CollectionItemBase item1, CollectionItemBase item2)
        {
            if (ReferenceEquals(item1, null))
            {
                return !ReferenceEquals(item2, null);
            }

            return !item1.Equals(item2);
        }

        public static bool operator ==(CollectionItemBase item1, CollectionItemBase item2)
        {
            if (ReferenceEquals(item1, null))
            {
                return ReferenceEquals(item2, null);
            }

            return item1.Equals(item2);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Here the exact runtime types must match, while the typed Equals below compares Guids
            // alone.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals(obj as CollectionItemBase);
        }

        public bool Equals(CollectionItemBase other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return Guid.Equals(other.Guid);
        }

        /// <summary>
        /// Stable for the item's lifetime because the Guid is set only in the constructor or copied
        /// by ShallowClone.
        /// </summary>
        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }
    }
}
