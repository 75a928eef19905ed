/*
 * Serializable settings containers: a list of entries created empty, each naming a board number, a
 * setting name and an untyped value.
 */
using System;
using System.Collections.Generic;

namespace Belrador.SL2.Models.Serializable
{
    public sealed class SettingsCollection
    {
        #region Constructors

        public SettingsCollection()
        {
            Settings = new List<SettingsItem>();
        }

        #endregion

        #region Properties

        public List<SettingsItem> Settings { get; }

        #endregion
    }

    public sealed class SettingsItem
    {
        #region Properties

        public byte BoardNumber { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Typed as object, so the concrete type depends on what was stored or on how it is
        /// deserialized.
        /// </summary>
        public Object Value { get; set; }

        #endregion
    }
}
