/*
 * Picks the WPF style for a left nav bar item from the item's LeftNavItemType, using one settable
 * Style property for each type. Any of these properties left unassigned makes its type get a null
 * style.
 */
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.StyleSelector
{
    public class LeftNavBarItemStyleSelector : System.Windows.Controls.StyleSelector
    {
        #region Public Properties
        public Style SingleLineCommand { get; set; }
        public Style MultiLineCommand { get; set; }
        public Style ItemContainer { get; set; }
        public Style SubCommand { get; set; }
        public Style TouchSubCommand { get; set; }
        public Style Navigation { get; set; }
        public Style ViewToggle { get; set; }
        public Style ViewToggleCommand { get; set; }
        public Style Separator { get; set; }
        public Style Spacer { get; set; }
        #endregion

        #region Methods
        public override Style SelectStyle(object item, DependencyObject container)
        {
            try
            {
                // Any item that is not an ILeftNavBarItem throws here, and the empty catch below
                // turns that into a fall-through to the base selector.
                if (!(item is ILeftNavBarItem leftNavItem))
                {
                    throw new ArgumentNullException("Item must be of type ILeftNavBarItem");
                }

                switch (leftNavItem.LeftNavItemType)
                {
                    case LeftNavItemType.SingleLineCommand:
                        return SingleLineCommand;
                    case LeftNavItemType.MultiLineCommand:
                        return MultiLineCommand;
                    case LeftNavItemType.ItemContainer:
                        return ItemContainer;
                    case LeftNavItemType.SubCommand:
                        return SubCommand;
                    case LeftNavItemType.TouchSubCommand:
                        return TouchSubCommand;
                    case LeftNavItemType.Navigation:
                        return Navigation;
                    case LeftNavItemType.ViewToggle:
                        return ViewToggle;
                    case LeftNavItemType.ViewToggleCommand:
                        return ViewToggleCommand;
                    case LeftNavItemType.Separator:
                        return Separator;
                    case LeftNavItemType.Spacer:
                        return Spacer;
                    // Any enum value not listed above gets the single-line command style.
                    default:
                        return SingleLineCommand;
                }
            }
            catch (Exception)
            {
            }

            // Reached only when something in the try threw, such as a non-ILeftNavBarItem item.
            // The base StyleSelector then decides the style.
            return base.SelectStyle(item, container);
        }
        #endregion
    }
}
