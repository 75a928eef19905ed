/*
 * Draws a fixed 16×16 LED as one ellipse with a dim gray outline, filled by a radial gradient from
 * a lighter green at the centre to a deeper green at the rim.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Belrador.Common.Controls.Leds
{
    /// <summary>
    /// A round green LED drawn as a vector shape.
    /// </summary>
    public class GreenVectorLed : UserControl
    {
        public GreenVectorLed()
        {
            Width = 16;
            Height = 16;
            Content = new Ellipse
            {
                Stroke = Brushes.DimGray,
                StrokeThickness = 1,
                Fill = new RadialGradientBrush(Color.FromRgb(0xB0, 0xFF, 0xB0), Color.FromRgb(0x00, 0xC0, 0x00))
            };
        }
    }
}
