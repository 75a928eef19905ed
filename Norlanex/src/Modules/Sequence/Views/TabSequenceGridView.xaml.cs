/*
 * Code-behind for the sequence grid tab; it only loads the XAML-defined view.
 */
using System.Windows.Controls;

namespace Norlanex.Modules.Sequence.Views
{
    public partial class TabSequenceGridView : UserControl
    {                  
        public TabSequenceGridView()
        {
            InitializeComponent();
        }        
    }
}
