/*
 * An Image subclass that adds a bindable BrushColor dependency property of type SolidColorBrush,
 * defaulting to a new brush; this class itself never draws with that color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValneTo.UI.Controls
{
    public class SvgImage : Image
    {
        private static readonly DependencyProperty _brushColorProperty =
            DependencyProperty.Register("BrushColor", typeof(SolidColorBrush), typeof(SvgImage), new FrameworkPropertyMetadata(new SolidColorBrush()));

        public SolidColorBrush BrushColor
        {
            get => (SolidColorBrush)GetValue(_brushColorProperty);
            set => SetValue(_brushColorProperty, value);
        }
    }
}
