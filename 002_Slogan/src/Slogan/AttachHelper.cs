/*
 * Declares attached WPF properties that styles and templates can set on any element: an icon
 * image, an inner opacity, a corner radius, a visibility and a brush named PenColor. Each one is
 * registered with DependencyProperty.RegisterAttached and paired with a static Get and Set
 * accessor, which the XAML attached-property syntax calls. The values are stored on each target
 * element, not in this class.
 */
using System.Windows;
using System.Windows.Media;

namespace Slogan
{
    /// <summary>
    /// Holds only static registrations and needs no instance, because XAML refers to the properties
    /// by owner type, for example AttachHelper.Icon.
    /// </summary>
    public class AttachHelper
    {

        //Icon
        public static readonly DependencyProperty IconProperty = DependencyProperty.RegisterAttached("Icon", typeof(ImageSource), typeof(AttachHelper), new PropertyMetadata(null));
        public static ImageSource GetIcon(DependencyObject obj)
        {
            // Returns null when no icon was set, because the registered default is null.
            return (ImageSource)obj.GetValue(IconProperty);
        }
        public static void SetIcon(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(IconProperty, value);
        }


        //InnerOpcaity
        public static readonly DependencyProperty InnerOpacityProperty = DependencyProperty.RegisterAttached("InnerOpacity", typeof(double), typeof(AttachHelper), new PropertyMetadata(1.0));
        public static double GetInnerOpacity(DependencyObject obj)
        {
            // Defaults to 1.0, fully opaque, when the element has no value set.
            return (double)obj.GetValue(InnerOpacityProperty);
        }
        public static void SetInnerOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(InnerOpacityProperty, value);
        }



        //CornerRadius
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(AttachHelper), new PropertyMetadata(new CornerRadius(0)));

        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            // Defaults to CornerRadius(0), which gives square corners.
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }
        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        //Visibility
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.RegisterAttached("Visibility", typeof(Visibility), typeof(AttachHelper), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Defaults to Collapsed, so anything bound to this stays hidden and takes no layout space
        /// until it is set.
        /// </summary>
        public static Visibility GetVisibility(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(VisibilityProperty);
        }

        public static void SetVisibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(VisibilityProperty, value);
        }

        /// <summary>
        /// Holds a Brush, not a Color, and defaults to the shared Brushes.Transparent.
        /// </summary>
        public static readonly DependencyProperty PenColorProperty = DependencyProperty.RegisterAttached("PenColor", typeof(Brush), typeof(AttachHelper), new PropertyMetadata(Brushes.Transparent));

        public static Brush GetPenColor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(PenColorProperty);
        }
        public static void SetPenColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(PenColorProperty, value);
        }

    }
}
