/*
 * Event arguments that pair a bool with a Guid, which TreeItem fills with its new IsSelected
 * value, its Id, and its Filter text in the property-name slot.
 */
using Belrador.MVVM.Events;
using Norlanex.Infrastructure.Enums;
using System;

namespace Norlanex.Modules.LeakTest.Events
{
    public class TreeItemSelectedEventArgs: GenericChangedEventArgs<bool, Guid>
    {
        #region Constructors

        public TreeItemSelectedEventArgs() : base()
        {
        }

        public TreeItemSelectedEventArgs(bool value, Guid id, string propertyName = null, object sender = null) : base(value, id, propertyName, sender)
        {
        }

        #endregion
    }
}
