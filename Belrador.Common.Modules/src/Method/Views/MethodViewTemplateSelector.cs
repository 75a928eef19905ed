/*
 * Picks a WPF DataTemplate for items implementing IMethodViewItem by looking up the item's
 * TemplateName in the application-level resources. Other item types, and any exception during the
 * lookup, fall back to the base selector. A resource under that name that is not a DataTemplate
 * yields null rather than the fallback.
 */
namespace Belrador.Common.Modules.Method.Views {
    using System.Windows;
    using System.Windows.Controls;
    using Belrador.Common.Modules.Method.ViewItem;

    public class MethodViewTemplateSelector : DataTemplateSelector {
        #region Constructors

        public MethodViewTemplateSelector() { }

        #endregion Constructors

        #region Methods

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            try {
                if (item is IMethodViewItem methodViewItem) {
                    return Application.Current.Resources[methodViewItem.TemplateName] as DataTemplate;
                }
            }
            catch (System.Exception) { }

            return base.SelectTemplate(item, container);
        }

        #endregion Methods
    }
}
