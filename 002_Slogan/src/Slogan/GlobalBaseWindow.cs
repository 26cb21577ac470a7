/*
 * Base window that adds attribute-driven behaviour to its subclasses. On Loaded it applies every
 * SetCornerForWindowAttribute found on the concrete type, positions windows that implement
 * IGlobalArrageWindow through GlobalArrangeChain, and runs the first OpenWindowAnimationAttribute.
 * On Closing it delays the close for the first CloseWindowAnimationAttribute: it cancels the
 * close, animates, and then calls Close again. A static list shared by all instances holds the
 * arranged windows that are still open; Loaded adds to it and Closed removes from it.
 */
using Slogan.View.Animation;
using Slogan.View.GlobalArrange;
using Slogan.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Slogan
{
    public class GlobalBaseWindow : Window
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GlobalBaseWindow));
        /// <summary>
        /// Shared by every instance and kept in load order. Each new arranged window sees this list
        /// through GlobalArrangeContext before it is added itself.
        /// </summary>
        private static readonly List<Window> s_globalArrangeWindows = new List<Window>();

        /// <summary>
        /// Drives the two-pass close: Animate on the first Closing, Animating while the close
        /// animation runs, and Animated once it has finished so that the second Close goes through.
        /// The state never returns to Animate.
        /// </summary>
        private AnimationState closeAnimationState = AnimationState.Animate;

        public GlobalBaseWindow()
        {
            Loaded += GlobalBaseWindow_Loaded;
            Closing += GlobalBaseWindow_Closing;
            Closed += GlobalBaseWindow_Closed;
        }

        private void GlobalBaseWindow_Closed(object sender, EventArgs e)
        {
            if (s_globalArrangeWindows.Contains(this))
            {
                s_globalArrangeWindows.Remove(this);
            }
        }

        private void GlobalBaseWindow_Closing(object sender, CancelEventArgs e)
        {
            // Only types carrying a CloseWindowAnimationAttribute (inherited ones count) are
            // delayed; other windows close at once.
            var attributes = GetType().GetCustomAttributes(typeof(CloseWindowAnimationAttribute), true) as CloseWindowAnimationAttribute[];
            if (attributes.Length > 0)
            {
                string desc = string.Empty;

                AnimationState oldState = closeAnimationState;
                switch (closeAnimationState)
                {
                    case AnimationState.Animate:
                        desc = string.Format("{0} close animation begin", sender);
                        // The first close is cancelled and Close is called again from the
                        // animation's completion callback; that second call re-enters this handler
                        // with state Animated and is let through.
                        e.Cancel = true;
                        closeAnimationState = AnimationState.Animating;
                        attributes[0].Animate(this, () =>
                        {
                            closeAnimationState = AnimationState.Animated;
                            log.Debug(string.Format("[Animation][{0}], {1} close animation end, {2}.{3} = {4}",
                                sender.GetHashCode(), sender, nameof(CloseWindowAnimationAttribute), nameof(CloseWindowAnimationAttribute.Enable), attributes[0].Enable));
                            Close();
                        });
                        break;
                    // Further close requests while the animation runs are refused, so the window
                    // isn't closed halfway through it.
                    case AnimationState.Animating:
                        e.Cancel = true;
                        desc = "set e.Cancel = true to avoid close";
                        break;
                    case AnimationState.Animated:
                        desc = "do nothing";
                        break;
                    default:
                        break;
                }

                log.Debug(string.Format("[Animation][{0}], {1} = {2}, {3}", sender.GetHashCode(), nameof(closeAnimationState), oldState, desc));
            }
        }

        private void GlobalBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 设置窗口角状态
            Window window = sender as Window;
            try
            {
                // Corner errors are caught and logged so they don't stop the arranging or the open
                // animation below.
                var setWindowCornerAttribute = window.GetType().GetCustomAttributes(typeof(SetCornerForWindowAttribute), true) as SetCornerForWindowAttribute[];
                foreach (var item in setWindowCornerAttribute)
                {
                    item.SetCorner(window);
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("[UI], SetCorner error, window:[{0}]", window), ex);
            }

            // 全局窗口自动定位
            var arrangeWindow = sender as IGlobalArrageWindow;
            if (arrangeWindow != null)
            {
                // The list passed here is the shared one, which does not yet hold this window.
                var context = new GlobalArrangeContext()
                {
                    ArrangeWindows = s_globalArrangeWindows,
                    CurrentWindow = window,
                    MainWindowEffectMargin = 10.0
                };

                try
                {
                    GlobalArrangeChain.Arrange(context);
                }
                catch (Exception ex)
                {
                    log.Error("[GlobalArrange], execute arrange error, ", ex);
                }
                // Added even when Arrange threw, so Closed still removes it.
                s_globalArrangeWindows.Add(window);
            }
            // Only the first open animation attribute runs, and its callback only logs.
            var attributes = GetType().GetCustomAttributes(typeof(OpenWindowAnimationAttribute), true) as OpenWindowAnimationAttribute[];
            if (attributes.Length > 0)
            {
                log.Debug(string.Format("[Animation][{0}], {1} open animation begin", sender.GetHashCode(), sender));
                attributes[0].Animate(this, () =>
                {
                    log.Debug(string.Format("[Animation][{0}], {1} open animation end, Enable = {2}", sender.GetHashCode(), sender, attributes[0].Enable));
                });
            }
        }
    }
}
