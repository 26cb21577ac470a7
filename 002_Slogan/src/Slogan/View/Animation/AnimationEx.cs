/*
 * ScaleButton is a Button that scales itself on hover and on click by playing two storyboards
 * against its own ScaleTransform. Its dependency properties pass the target scale and the duration
 * into animations built once in the constructor, through one shared change callback. The two
 * attributes are meant for classes and are inherited by subclasses. Each wraps AnimationWindowEx
 * open or close animations with fixed parameters: scale 0.85 to 1.0, opacity 0 to 1, 400 ms and a
 * centered origin. Their Animate methods are virtual so subclasses can replace these choices.
 */
using System;
using Newtonsoft.Json;
using Slogan.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Slogan.View.Animation
{
    public class ScaleButton : Button
    {
        /// <summary>
        /// Defaults to true. When false, press and release play nothing, but hover enter and leave
        /// still animate.
        /// </summary>
        public static readonly DependencyProperty IsEnabledClickAnimationProperty =
            DependencyProperty.Register(
                "IsEnabledClickAnimation",
                typeof(bool),
                typeof(ScaleButton),
                new PropertyMetadata(true));

        public bool IsEnabledClickAnimation
        {
            get { return (bool)GetValue(IsEnabledClickAnimationProperty); }
            set { SetValue(IsEnabledClickAnimationProperty, value); }
        }

        /// <summary>
        /// Nullable double with default 1.0. Left at 1.0, hover animates from 1 to 1 and shows
        /// nothing, whereas ScaleX set to 1.1 in XAML grows the button by 10% on hover.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
            DependencyProperty.Register(
                "ScaleX",
                typeof(double?),
                typeof(ScaleButton),
                new PropertyMetadata(1.0d, OnPropertyChanged));

        public double? ScaleX
        {
            get { return (double?)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        /// <summary>
        /// The constructor builds the animations before XAML values are applied, so this callback
        /// copies each later value into the existing animation objects. Default values never
        /// trigger it, which is why the constructor reads them directly.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScaleButton button = d as ScaleButton;
            if (e.Property == ScaleXProperty)
            {
                button.scaleX.To = button.ScaleX;
                button.scaleX2.From = button.ScaleX;
            }
            if (e.Property == ScaleYProperty)
            {
                button.scaleY.To = button.ScaleY;
                button.scaleY2.From = button.ScaleY;
            }

            if (e.Property == ScaleDurationMillisecondsProperty)
            {
                // For example, 150 gives all four animations 0.15 s. The default of 0 makes every
                // scale change jump at once.
                Duration duration = new Duration(TimeSpan.FromMilliseconds(button.ScaleDurationMilliseconds));
                button.scaleX.Duration = duration;
                button.scaleX2.Duration = duration;
                button.scaleY.Duration = duration;
                button.scaleY2.Duration = duration;
            }
        }

        public static readonly DependencyProperty ScaleYProperty =
            DependencyProperty.Register(
                "ScaleY",
                typeof(double?),
                typeof(ScaleButton),
                new PropertyMetadata(1.0d, OnPropertyChanged));

        public double? ScaleY
        {
            get { return (double?)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }

        public static readonly DependencyProperty ScaleDurationMillisecondsProperty =
            DependencyProperty.Register(
                "ScaleDurationMilliseconds",
                typeof(double),
                typeof(ScaleButton),
                new PropertyMetadata(0.0d, OnPropertyChanged));

        public double ScaleDurationMilliseconds
        {
            get { return (double)GetValue(ScaleDurationMillisecondsProperty); }
            set { SetValue(ScaleDurationMillisecondsProperty, value); }
        }

        /// <summary>
        /// sbNormalToHover grows from 1 to ScaleX and ScaleY, and sbHoverToNormal shrinks from
        /// those values back to 1.
        /// </summary>
        private readonly Storyboard sbNormalToHover;
        private readonly Storyboard sbHoverToNormal;

        private readonly DoubleAnimation scaleX = null;
        private readonly DoubleAnimation scaleY = null;
        private readonly DoubleAnimation scaleX2 = null;
        private readonly DoubleAnimation scaleY2 = null;

        public ScaleButton()
        {
            this.MouseEnter += ScaleButton_MouseEnter;
            this.MouseLeave += ScaleButton_MouseLeave;
            this.PreviewMouseLeftButtonDown += ScaleButton_PreviewMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp += ScaleButton_PreviewMouseLeftButtonUp;

            sbNormalToHover = new Storyboard();
            scaleX = new DoubleAnimation();
            scaleX.Duration = new Duration(TimeSpan.FromMilliseconds(ScaleDurationMilliseconds));
            // From is fixed at 1, so entering while the shrink is still running restarts the grow
            // from 1 rather than from the current scale.
            scaleX.From = 1d;
            scaleX.To = ScaleX;
            // The path assumes RenderTransform is a ScaleTransform, which the constructor sets.
            // Assigning a different transform type would leave the path unresolvable when Begin
            // runs.
            Storyboard.SetTargetProperty(scaleX, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            sbNormalToHover.Children.Add(scaleX);
            scaleY = new DoubleAnimation();
            scaleY.Duration = new Duration(TimeSpan.FromMilliseconds(ScaleDurationMilliseconds));
            scaleY.From = 1d;
            scaleY.To = ScaleY;
            Storyboard.SetTargetProperty(scaleY, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            sbNormalToHover.Children.Add(scaleY);

            sbHoverToNormal = new Storyboard();
            scaleX2 = new DoubleAnimation();
            scaleX2.Duration = new Duration(TimeSpan.FromMilliseconds(ScaleDurationMilliseconds));
            scaleX2.From = ScaleX;
            scaleX2.To = 1d;
            Storyboard.SetTargetProperty(scaleX2, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            sbHoverToNormal.Children.Add(scaleX2);
            scaleY2 = new DoubleAnimation();
            scaleY2.Duration = new Duration(TimeSpan.FromMilliseconds(ScaleDurationMilliseconds));
            scaleY2.From = ScaleY;
            scaleY2.To = 1d;
            Storyboard.SetTargetProperty(scaleY2, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            sbHoverToNormal.Children.Add(scaleY2);

            // RenderTransformOrigin is relative, so (0.5, 0.5) puts the scale center at the middle
            // of the button and it grows evenly on all sides.
            this.RenderTransform = new ScaleTransform(1, 1, 0.5, 0.5);
            this.RenderTransformOrigin = new Point(0.5, 0.5);
        }

        private void ScaleButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            sbHoverToNormal.Begin(this);
        }

        private void ScaleButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            sbNormalToHover.Begin(this);
        }

        /// <summary>
        /// Press plays the shrink and release plays the grow again. With ScaleX 1.1 the sequence is
        /// hover 1 to 1.1, press 1.1 to 1, release 1 to 1.1, leave 1.1 to 1.
        /// </summary>
        private void ScaleButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsEnabledClickAnimation)
            {
                sbNormalToHover.Begin(this);
            }
        }

        private void ScaleButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsEnabledClickAnimation)
            {
                sbHoverToNormal.Begin(this);
            }
        }
    }

    /// <summary>
    /// AllowMultiple is false and Inherited is true, so a subclass of a decorated class carries the
    /// attribute too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class CloseWindowAnimationAttribute : Attribute
    {
        public bool Enable { get; set; }

        public CloseWindowAnimationAttribute() { Enable = true; }

        public virtual void Animate(FrameworkElement element, Action animationCompleted)
        {
            // When disabled it returns before scheduling anything, so animationCompleted is not
            // invoked in that case.
            if (!Enable) return;
            var param = new AnimationWindowEx.CloseWindowAnimationParam()
            {
                MinScale = 0.85,
                MaxScale = 1.0,
                MinOpacity = 0.0,
                MaxOpacity = 1,
                Duration = TimeSpan.FromMilliseconds(400),
                RenderTransformOrigin = new Point(0.5, 0.5),
                AnimationCompleted = () =>
                {
                    // The ?. lets callers pass null. The callback runs only once the close
                    // animation reports completion.
                    animationCompleted?.Invoke();
                },
            };
            AnimationWindowEx.CloseWindowAnimation(element, param);
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class OpenWindowAnimationAttribute : Attribute
    {
        public bool Enable { get; set; }

        public OpenWindowAnimationAttribute() { Enable = true; }

        /// <summary>
        /// Unlike the close attribute, the completion callback is optional here and defaults to
        /// null.
        /// </summary>
        public virtual void Animate(FrameworkElement element,Action animationCompleted=null)
        {
            if (!Enable) return;
            var param = new AnimationWindowEx.OpenWindowAnimationParam()
            {
                MinScale = 0.85,
                MaxScale = 1.0,
                MinOpacity = 0.0,
                MaxOpacity = 1,
                Duration = TimeSpan.FromMilliseconds(400),
                RenderTransformOrigin = new Point(0.5, 0.5),
                AnimationCompleted = () =>
                {
                    animationCompleted?.Invoke();
                },
            };
            // Uses the same fixed values as the close attribute, but they go through
            // OpenWindowAnimationParam to the open animation.
            AnimationWindowEx.OpenWindowAnimation(element, param);
        }
    }

}
