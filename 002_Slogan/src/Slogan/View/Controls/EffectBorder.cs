/*
 * A content control that holds three styling values for its template: a corner radius, a margin
 * kept around the content for an effect, and the effect itself, which is a soft drop shadow by
 * default. TittleBar reads CornerRadius and EffectMargin and sets them to zero when it maximizes a
 * window whose direct content is this control, then puts them back when it restores the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Slogan.View.Controls
{
    public class EffectBorder : ContentControl
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(EffectBorder), new FrameworkPropertyMetadata(new CornerRadius(0)));

        public static readonly DependencyProperty EffectMarginProperty =
            DependencyProperty.Register("EffectMargin", typeof(Thickness), typeof(EffectBorder), new PropertyMetadata(new Thickness(10)));

        /// <summary>
        /// The default shadow is black at 10% opacity, offset 6 units at 270 degrees (straight
        /// down), with a 12-unit blur, and the Performance bias trades quality for speed.
        /// </summary>
        public static readonly DependencyProperty BorderEffectProperty =
            DependencyProperty.Register("BorderEffect", typeof(Effect), typeof(EffectBorder), new PropertyMetadata(new DropShadowEffect
            {
                Color = Colors.Black,
                Opacity = 0.1,
                ShadowDepth = 6,
                BlurRadius = 12,
                Direction = 270,
                RenderingBias = RenderingBias.Performance
            }));

        static EffectBorder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EffectBorder), new FrameworkPropertyMetadata(typeof(EffectBorder)));
            // The Stretch defaults make the content fill the control instead of sizing to itself.
            HorizontalContentAlignmentProperty.OverrideMetadata(typeof(EffectBorder), new FrameworkPropertyMetadata(HorizontalAlignment.Stretch));
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(EffectBorder), new FrameworkPropertyMetadata(VerticalAlignment.Stretch));
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Thickness EffectMargin
        {
            get => (Thickness)GetValue(EffectMarginProperty);
            set => SetValue(EffectMarginProperty, value);
        }

        public Effect BorderEffect
        {
            get => (Effect)GetValue(BorderEffectProperty);
            set => SetValue(BorderEffectProperty, value);
        }
    }
}
