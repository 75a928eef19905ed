using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Belrador.Common.Controls.Leds
{
    /// <summary>
    /// A round green LED drawn as a vector shape: bright while <see cref="IsOn"/>, dark otherwise.
    /// </summary>
    public class GreenVectorLed : UserControl
    {
        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(GreenVectorLed),
                new PropertyMetadata(false, (d, e) => ((GreenVectorLed)d).ShowState()));

        private static readonly Brush _OnBrush = Freeze(new RadialGradientBrush(Color.FromRgb(0xB0, 0xFF, 0xB0), Color.FromRgb(0x00, 0xC0, 0x00)));
        private static readonly Brush _OffBrush = Freeze(new RadialGradientBrush(Color.FromRgb(0x30, 0x60, 0x30), Color.FromRgb(0x10, 0x30, 0x10)));

        private readonly Ellipse _Lamp = new Ellipse { Stroke = Brushes.DimGray, StrokeThickness = 1 };

        public GreenVectorLed()
        {
            Width = 16;
            Height = 16;
            Content = _Lamp;
            ShowState();
        }

        /// <summary>
        /// Whether the LED is lit.
        /// </summary>
        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        private void ShowState()
        {
            _Lamp.Fill = IsOn ? _OnBrush : _OffBrush;
        }

        private static Brush Freeze(Brush brush)
        {
            brush.Freeze();
            return brush;
        }
    }
}
