/*
 * Prism pub-sub event through which TreeItem publishes a TreeItemSelectedEventArgs whenever its
 * selection state changes.
 */
using Prism.Events;

namespace Norlanex.Modules.LeakTest.Events
{
    public class TreeItemSelectedEvent : PubSubEvent<TreeItemSelectedEventArgs>
    {
        #region Constructor/Destructor

        public TreeItemSelectedEvent()
        {
        }

        #endregion
    }
}
