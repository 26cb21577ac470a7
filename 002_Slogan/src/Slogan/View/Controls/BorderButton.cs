/*
 * A Button subclass that adds a CornerRadius dependency property, which defaults to square corners
 * (0), and makes WPF look up its default style by its own type instead of Button's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Slogan.View.Controls
{
    public class BorderButton : Button
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(BorderButton), new PropertyMetadata(new CornerRadius(0)));

        static BorderButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BorderButton), new FrameworkPropertyMetadata(typeof(BorderButton)));
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
