/*
 * A title-bar control that closes, minimizes and maximizes or restores the window it sits in. It
 * does this by catching Click events that bubble up from buttons in its template and choosing the
 * action by the button's Name. Maximizing saves the window's EffectBorder corner radius and effect
 * margin in private fields and sets both to zero, so the maximized window has no rounded corners
 * or shadow gap. Restoring writes the saved values back, and IsMaximized decides which of the two
 * the next click does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Slogan.View.Controls;

namespace Slogan.View.Controls
{

    [TemplatePart(Name = "PART_CloseBtn", Type = typeof(Button))]
    public class TittleBar : ContentControl
    {
        #region Dependency Properties
        public static readonly DependencyProperty ButtonForegroundProperty =
            DependencyProperty.Register(nameof(ButtonForeground), typeof(Brush), typeof(TittleBar), new PropertyMetadata(new SolidColorBrush(Colors.Black) { Opacity = 0.85 }));

        public static readonly DependencyProperty IsMaximizedProperty =
            DependencyProperty.Register(nameof(IsMaximized), typeof(bool), typeof(TittleBar), new PropertyMetadata(false));

        public static readonly DependencyProperty MinMaxButtonVisibilityProperty =
            DependencyProperty.Register(nameof(MinMaxButtonVisibility), typeof(Visibility), typeof(TittleBar), new PropertyMetadata(Visibility.Visible));
        #endregion

        /// <summary>
        /// These hold the values saved at maximize and written back at the next restore; they stay
        /// at their zero defaults until the first maximize.
        /// </summary>
        private CornerRadius _windowCorner;
        private Thickness _effectMargin;

        static TittleBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TittleBar), new FrameworkPropertyMetadata(typeof(TittleBar)));
        }

        public TittleBar()
        {
            // One handler on the bar catches Click from every ButtonBase inside it, so the
            // template buttons need no wiring of their own.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnClick));
        }

        protected virtual void OnClick(object sender, RoutedEventArgs e)
        {
            // This is null when the bar is not hosted in a window, and then clicks do nothing.
            var window=Window.GetWindow(this);
            if (window == null) return;
            var button = e.OriginalSource as Button;
            // Clicks whose source is not a Button, or is a button with some other name, match no
            // case and are ignored.
            switch (button?.Name)
            {
                case "PART_CloseBtn":
                    window.Close();
                    break;
                case "PART_MinimizeBtn":
                    window.WindowState = WindowState.Minimized;
                    break;
                case "PART_MaximizeBtn":
                    if (IsMaximized)
                    {
                        // Only a window whose Content is itself an EffectBorder gets its corners
                        // and margin changed; any other window just changes state.
                        if (window.Content is EffectBorder effectBorder)
                        {
                            effectBorder.CornerRadius = _windowCorner;
                            effectBorder.EffectMargin = _effectMargin;
                        }
                        window.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        if (window.Content is EffectBorder effectBorder)
                        {
                            _windowCorner = effectBorder.CornerRadius;
                            _effectMargin = effectBorder.EffectMargin;
                            effectBorder.CornerRadius = new CornerRadius(0);
                            effectBorder.EffectMargin=new Thickness(0);
                        }
                        window.WindowState = WindowState.Maximized;
                    }
                    IsMaximized = !IsMaximized;
                    break;
            }
        }

        public Brush ButtonForeground
        {
            get => (Brush)GetValue(ButtonForegroundProperty);
            set => SetValue(ButtonForegroundProperty, value);
        }

        public bool IsMaximized
        {
            get => (bool)GetValue(IsMaximizedProperty);
            set => SetValue(IsMaximizedProperty, value);
        }

        public Visibility MinMaxButtonVisibility
        {
            get => (Visibility)GetValue(MinMaxButtonVisibilityProperty);
            set => SetValue(MinMaxButtonVisibilityProperty, value);
        }
    }
}
