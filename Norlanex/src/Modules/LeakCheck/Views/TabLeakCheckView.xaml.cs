/*
 * Code-behind for the leak check tab control, which does nothing beyond loading its XAML layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Norlanex.Modules.LeakCheck.Views
{
    public partial class TabLeakCheckView : UserControl
    {
        #region Constructor/Destructor

        public TabLeakCheckView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
