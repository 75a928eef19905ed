/*
 * Holds the fixed values that describe one navigation-bar item, all set in a constructor and
 * read-only afterwards. One constructor takes no monitor and always sets HasHideBehavior to false.
 * The other sets HasHideBehavior to true only when the monitor it receives is non-null.
 * NavBarItemBase reads these values.
 */
using Belrador.Common.Modules.HideBehavior;
using Prism.Mvvm;
using System;
using Belrador.Common.Modules.Navigation.Enums;

namespace Belrador.Common.Modules.Navigation.Item.Base
{
    public abstract class NavBarItemParametersBase : BindableBase, INavBarItemParameters
    {
        public NavBarItemParametersBase(
                NavBarType navBar,
                Guid uniqueId,
                int index,
                string headerLine1,
                string headerLine2 = null )
        {
            NavBar = navBar;
            UniqueId = uniqueId;
            Index = index;
            HeaderLine1 = headerLine1;
            HeaderLine2 = headerLine2;
            // Derived from the second line alone. "Settings" gives true, while null, "" or "   "
            // gives false.
            IsMultiLineHeader = !string.IsNullOrWhiteSpace(headerLine2);
            HasHideBehavior = false;
        }
        public NavBarItemParametersBase(
                        NavBarType navBar,
                        Guid uniqueId,
                        int index,
                        string headerLine1,
                        IHideBehaviorMonitor hideBehaviorMonitor,
                        string headerLine2 = null)
        {
            NavBar = navBar;
            UniqueId = uniqueId;
            Index = index;
            HeaderLine1 = headerLine1;
            HeaderLine2 = headerLine2;
            IsMultiLineHeader = !string.IsNullOrWhiteSpace(headerLine2);

            // A null monitor here behaves exactly like the first constructor: HasHideBehavior is
            // false and HideBehaviorMonitor stays null. So HasHideBehavior true always comes with
            // a non-null monitor.
            if (hideBehaviorMonitor != null)
            {
                HasHideBehavior = true;
                HideBehaviorMonitor = hideBehaviorMonitor;
            }
            else
            {
                HasHideBehavior = false;
            }
        }
        public bool HasHideBehavior { get; }
        public string HeaderLine1 { get; }
        public string HeaderLine2 { get; }
        public IHideBehaviorMonitor HideBehaviorMonitor { get; }
        public int Index { get; }
        public bool IsMultiLineHeader { get; }
        public NavBarType NavBar { get; }
        public Guid UniqueId { get; }
    }
}
