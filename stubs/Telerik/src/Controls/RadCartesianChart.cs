// Stand-in for the commercial cartesian chart of the Telerik.Windows.Controls.ChartView namespace.
// The project's XAML only names the chart (no series, axes or legend), so it is a plain control.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>
    /// An empty chart area.
    /// </summary>
    public class RadCartesianChart : Control
    {
    }
}
