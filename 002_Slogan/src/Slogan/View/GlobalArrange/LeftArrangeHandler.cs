/*
 * Looks for a free slot to the left of the arranged windows. Their horizontal spans are sorted by
 * left edge, and for each span the position that puts the current window 16 units before it
 * becomes a candidate. A candidate is kept only if it clears the work-area left edge or the
 * previous span plus 16. The chosen spot is applied with the window centred vertically; with none,
 * the context goes on to the overlap handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Slogan.View.GlobalArrange
{
    public class LeftArrangeHandler : AbstractGlobalArrangeHandler
    {
        private const double horizontalInterval = 16;

        public override void Handle(GlobalArrangeContext context)
        {
            log.Debug($"[GlobalArrange], enter LeftArrangeHandler");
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
            // Sorted by left, then width; two windows with identical left and width collapse into
            // one entry.
            SortedSet<(double left, double width)> arrangeWindowsBoundaries = new SortedSet<(double left, double width)>();

            // With more than one window, cast windows and entries not implementing
            // IGlobalArrageWindow are dropped, and the lazily filtered sequence is stored back in
            // the context for later handlers.
            if (context.ArrangeWindows.Count() > 1)
                context.ArrangeWindows = context.ArrangeWindows.Where(x =>  x is IGlobalArrageWindow globalArrageWindow && globalArrageWindow.WindowType != ArrangeWindowType.CastWindow);
            
            foreach (var window in context.ArrangeWindows)
            {
                var left = window.Left;
                var width = window.Width;
                var globalArrageWindow = window as IGlobalArrageWindow;
                if (globalArrageWindow != null && globalArrageWindow.WindowType == ArrangeWindowType.MainWindow)
                {
                    // Main windows are narrowed by the margin on both sides, so their effective
                    // edges are used.
                    left = left + context.MainWindowEffectMargin;
                    width = width - 2 * context.MainWindowEffectMargin;
                }
                arrangeWindowsBoundaries.Add((left, width));
            }

            var leftPoints = new List<double>();
            for (int i = 0; i < arrangeWindowsBoundaries.Count; i++)
            {
                var point = arrangeWindowsBoundaries.ElementAt(i).left;
                var candidateLeft = point - horizontalInterval - context.CurrentWindow.Width;
                if (i == 0)
                {
                    // Example: spans (400,600) and (1200,300), current width 300, work-area left
                    // 0: i=0 gives 84, accepted; i=1 gives 884, rejected because the previous
                    // right edge 1000 plus 16 is larger; result 84.
                    if (SystemParameters.WorkArea.Left <= candidateLeft)
                    {
                        leftPoints.Add(candidateLeft);
                    }
                }
                else
                {
                    var previousIndex = i - 1;
                    var term1 = arrangeWindowsBoundaries.ElementAt(previousIndex).left + arrangeWindowsBoundaries.ElementAt(previousIndex).width;
                    if (term1 + horizontalInterval <= candidateLeft)
                    {
                        leftPoints.Add(candidateLeft);
                    }
                }
            }

            var targetWindow = context.ArrangeWindows.Last();
            var left2 = targetWindow.Left - horizontalInterval - targetWindow.Width;
            // A candidate equal to the last listed window's Left minus 16 minus that window's raw
            // Width is preferred; otherwise the leftmost accepted candidate is used.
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
