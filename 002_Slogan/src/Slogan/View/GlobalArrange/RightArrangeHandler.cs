/*
 * Looks for a free slot to the right of the arranged windows, mirroring the left handler. Spans
 * are sorted by left edge, and each window's right edge plus 16 is a candidate. A candidate is
 * kept only if the current window then fits before the next span with a 16-unit gap or, after the
 * last span, inside the work area. This handler runs before the left one, so right placement wins
 * when both fit.
 */
using System.Linq;
using System.Windows;
using System.Collections.Generic;

namespace Slogan.View.GlobalArrange
{
    public class RightArrangeHandler : AbstractGlobalArrangeHandler
    {
        private const double horizontalInterval = 16;

        public override void Handle(GlobalArrangeContext context)
        {
            log.Debug($"[GlobalArrange], enter RightArrangeHandler");
            var currentWindow = context.CurrentWindow;
            var arrangeLeft = GetArrangeLeft(context);
            if (arrangeLeft == null)
            {
                this.next?.Handle(context);
            }
            else
            {
                currentWindow.Left = arrangeLeft.Value;
                currentWindow.Top = (SystemParameters.WorkArea.Height - currentWindow.Height) / 2;
            }
        }

        private double? GetArrangeLeft(GlobalArrangeContext context)
        {
            double? arrangeLeft = null;
            SortedSet<(double left, double width)> arrangeWindowsBoundaries = new SortedSet<(double left, double width)>();

            // With more than one window, cast windows and entries not implementing
            // IGlobalArrageWindow are dropped, and the filtered sequence stays in the context for
            // the left and overlap handlers.
            if (context.ArrangeWindows.Count() > 1)
                context.ArrangeWindows = context.ArrangeWindows.Where(x => x is IGlobalArrageWindow globalArrageWindow && globalArrageWindow.WindowType != ArrangeWindowType.CastWindow);


            foreach (var window in context.ArrangeWindows)
            {
                var left = window.Left;
                var width = window.Width;
                var globalArrageWindow = window as IGlobalArrageWindow;
                if (globalArrageWindow != null && globalArrageWindow.WindowType == ArrangeWindowType.MainWindow)
                {
                    // A main window's effective bounds exclude its margin on both sides.
                    left = left + context.MainWindowEffectMargin;
                    width = width - 2 * context.MainWindowEffectMargin;
                }
                arrangeWindowsBoundaries.Add((left, width));
            }

            var leftPoints = new List<double>();
            for (int i = 0; i < arrangeWindowsBoundaries.Count; i++)
            {
                var point = arrangeWindowsBoundaries.ElementAt(i).left + arrangeWindowsBoundaries.ElementAt(i).width;
                var candidateLeft = point + horizontalInterval;
                // Example: spans (100,600) and (1400,400), current width 500, work-area right
                // 1920: i=0 gives 716, and 716+500+16=1232 fits before 1400; i=1 gives 1816, but
                // 2316 exceeds 1920; result 716.
                if (i == arrangeWindowsBoundaries.Count - 1)
                {
                    if (candidateLeft + context.CurrentWindow.Width <= SystemParameters.WorkArea.Right)
                    {
                        leftPoints.Add(candidateLeft);
                    }
                }
                else
                {
                    var nextIndex = i + 1;
                    var term1 = arrangeWindowsBoundaries.ElementAt(nextIndex).left;
                    if (candidateLeft + context.CurrentWindow.Width + horizontalInterval <= term1)
                    {
                        leftPoints.Add(candidateLeft);
                    }
                }
            }

            var targetWindow = context.ArrangeWindows.Last();
            var left2 = targetWindow.Left + targetWindow.Width + horizontalInterval;
            // A slot directly right of the last listed window, computed from its raw Left and
            // Width, is preferred; otherwise the leftmost accepted candidate is used.
            if (leftPoints.Contains(left2))
            {
                arrangeLeft = left2;
            }
            else if (leftPoints.Count > 0)
            {
                arrangeLeft = leftPoints[0];
            }

            return arrangeLeft;
        }
    }
}
