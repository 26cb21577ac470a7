/*
 * Final placement step: positions the current window relative to the last listed window, even if
 * the two overlap. Next to a main window it sits inside that window's effective right edge and is
 * centred vertically; next to a cast window it is cascaded 86 units right and down. Both
 * coordinates must be found, or nothing is moved.
 */
using System.Linq;
using System.Windows;

namespace Slogan.View.GlobalArrange
{
    public class OverlapArrangeHandler : AbstractGlobalArrangeHandler
    {
        private const double horizontalIntervalForMainWindow = 86;//间隔为86像素
        private const double horizontalIntervalForCastWindow = 86;//间隔为86像素
        private const double verticalIntervalForCastWindow = 86;//间隔为86像素

        public override void Handle(GlobalArrangeContext context)
        {
            log.Debug($"[GlobalArrange], enter OverlapArrangeHandler");
            var currentWindow = context.CurrentWindow;
            var arrangeLeft = GetArrangeLeft(context);
            var arrangeTop = GetArrangeTop(context);
            // No successor is ever set for this handler, so this branch leaves the window where it
            // was.
            if (arrangeLeft == null || arrangeTop == null)
            {
                this.next?.Handle(context);
            }
            else
            {
                currentWindow.Left = arrangeLeft.Value;
                currentWindow.Top = arrangeTop.Value;
            }
        }

        private double? GetArrangeLeft(GlobalArrangeContext context)
        {
            double? arrangeLeft = null;
            // The list may already be narrowed by the right and left handlers, which drop cast
            // windows when more than one window is listed.
            Window refWindow = context.ArrangeWindows.Last();
            if (refWindow is IGlobalArrageWindow globalArrageWindow)
            {
                switch(globalArrageWindow.WindowType)
				{
                    case ArrangeWindowType.MainWindow:
                        var refLeft = refWindow.Left + refWindow.Width - context.MainWindowEffectMargin;
                        var candidateLeft = refLeft - horizontalIntervalForMainWindow;
                        // Example: main window Left 100, Width 1000, margin 20, current width 400:
                        // 100+1000−20 is 1080, minus 86 is 994, minus 400 gives 594, so the
                        // current right edge sits 86 inside.
                        arrangeLeft = candidateLeft - context.CurrentWindow.Width;
                        break;
					case ArrangeWindowType.CastWindow:
                        arrangeLeft = refWindow.Left + horizontalIntervalForCastWindow;
                        break;
                    // Other window types, and entries not implementing IGlobalArrageWindow, yield
                    // null.
                    default:
                        break;
                }
            }

            return arrangeLeft;
		}

        private double? GetArrangeTop(GlobalArrangeContext context)
        {
            double? arrangeTop = null;
            Window refWindow = context.ArrangeWindows.Last();
            if (refWindow is IGlobalArrageWindow globalArrageWindow)
            {
                switch (globalArrageWindow.WindowType)
                {
                    case ArrangeWindowType.MainWindow:
                        arrangeTop = (SystemParameters.WorkArea.Height - context.CurrentWindow.Height) / 2;
						break;
                    case ArrangeWindowType.CastWindow:
                        arrangeTop = refWindow.Top + verticalIntervalForCastWindow;
                        break;
                    default:
                        break;
                }
            }

            return arrangeTop;
        }
    }
}
