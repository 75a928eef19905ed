/*
 * Picks a tab's content template by looking up the item's TemplateName among the application-wide
 * resources, falling back to the base selector for any other item.
 */
using Belrador.Common.Modules.Navigation.TabControl.Item;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Selectors
{
    public class TabContentTemplateSelector : DataTemplateSelector
    {

        /***************************************************************************/

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {


            try
            {

                // A null or non-ITabItem item throws here and ends in the base fallback.
                if ((item is ITabItem tabItem) == false)
                    throw new ArgumentNullException("Item must be of type ITabITem");

                // A missing key or a non-template resource gives null, which is returned as is
                // rather than falling back.
                return Application.Current.Resources[tabItem.TemplateName] as DataTemplate;

            }
            catch(Exception)
            {

            }



            return base.SelectTemplate(item, container);

        }


    }
}
