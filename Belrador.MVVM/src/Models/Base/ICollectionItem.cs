using System;

namespace Belrador.MVVM.Models.Base
{

    /// <summary>
    /// An entity identified by its Guid, so equality and hashing can follow the Guid rather than
    /// the current field values.
    /// </summary>
    public interface ICollectionItem
    {
        #region -- Methods ------------------------------------
        /// <summary>Returns the Guid that is used for identifying entities.</summary>
        Guid Guid { get; }

        /// <summary>Clone the entity and its child properties however do not clone
        /// the entities children entites.</summary>
        CollectionItemBase ShallowClone();

        /// <summary>
        /// The Equals and GetHashCode members are redeclared so the contract makes identity-based
        /// equality explicit.
        /// </summary>
        bool Equals(CollectionItemBase other);
        bool Equals(object obj);
        int GetHashCode();
        #endregion -- Methods ------------------------------------
    }
}
