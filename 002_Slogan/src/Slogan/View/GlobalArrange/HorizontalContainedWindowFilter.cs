/*
 * Drops windows whose horizontal span lies strictly inside another window's span, so only outer
 * edges remain for the later left and right slot search.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Slogan.View.GlobalArrange
{
    public class HorizontalContainedWindowFilter: AbstractGlobalArrangeHandler
    {
        public override void Handle(GlobalArrangeContext context)
        {
            log.Debug($"[GlobalArrange], enter HorizontalContainedWindowFilter");
            // Main windows are not used as containers, so a window lying over the main window is
            // kept; it can still be removed if another window encloses it.
            var boundaries = new List<(double left, double right)>();
            foreach (var item in context.ArrangeWindows)
            {
                if(item is IGlobalArrageWindow globalArrageWindow && globalArrageWindow.WindowType == ArrangeWindowType.MainWindow)
                {
                }
                else
                {
                    var left = item.Left;
                    var width = item.ActualWidth;
                    var right = left + width;
                    boundaries.Add((left, right));
                }
            }

            foreach(var item in context.ArrangeWindows)
            {
                var currentLeft = item.Left;
                var currentWidth = item.ActualWidth;
                var currentRight = currentLeft + currentWidth;
                var currentBoundary = (currentLeft, currentRight);
                // Strict comparisons mean equal spans never remove each other and a window never
                // contains itself; e.g. span (0,800) removes a window spanning (100,400).
                var contains = boundaries.Exists(x => x.left < currentBoundary.Item1 && x.right > currentBoundary.Item2);
                if (contains)
                {
                    log.Debug($"[GlobalArrange], {item} is horizontal contained, remove");
                    // The foreach keeps walking the sequence it started with; each removal
                    // rebuilds a list from the latest context value.
                    context.ArrangeWindows = context.ArrangeWindows.Where(x => x != item).ToList();
                }
            }
            this.next?.Handle(context);
        }
    }
}
