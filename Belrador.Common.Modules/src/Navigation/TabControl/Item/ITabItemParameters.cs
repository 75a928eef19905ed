/*
 * A tab item definition: the view it shows, how it is shown, and its template name.
 */
using Belrador.Common.Modules.Navigation.TabControl.Enums;

namespace Belrador.Common.Modules.Navigation.TabControl.Item
{
    public interface ITabItemParameters<TView>
    {
        string TemplateName { get; }

        TView View { get; }

        ViewType ViewType { get; }
    }
}
