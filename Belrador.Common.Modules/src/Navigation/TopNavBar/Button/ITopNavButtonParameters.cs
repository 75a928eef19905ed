/*
 * A top nav button definition: checked and unchecked images, button type, unique name, whether it
 * is the bar's last button, and whether it navigates to a left nav.
 */
using System.Windows.Media;
using Belrador.Common.Modules.Navigation.Button.Base;
using Belrador.Common.Modules.Navigation.TopNavBar.Enums;

namespace Belrador.Common.Modules.Navigation.TopNavBar.Button
{
    public interface ITopNavButtonParameters<TView> : INavButtonParameters<TView>
    {
        ImageSource ButtonCheckedImage { get; }

        ImageSource ButtonUncheckedImage { get; }

        bool IsLastButton { get; }

        bool NavigatesToLeftNav { get; }

        TopNavButtonType TopNavButtonType { get; }

        string UniqueName { get; }
    }
}
