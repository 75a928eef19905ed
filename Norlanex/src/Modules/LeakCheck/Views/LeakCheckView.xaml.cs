/*
 * Code-behind for the leak check user control, which only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Norlanex.Modules.LeakCheck.Views
{
    public partial class LeakCheckView : UserControl
    {
        #region Constructor/Destructor

        public LeakCheckView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
