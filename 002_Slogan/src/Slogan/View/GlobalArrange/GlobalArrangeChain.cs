/*
 * Runs every placement request through one fixed handler chain built once in the static
 * constructor. Invisible and horizontally enclosed windows are filtered out first, then the
 * centre, right, left and overlap handlers are tried in that order until one sets a position. The
 * context is shared and changed as it flows, so each handler sees the window list left by the ones
 * before it.
 */
using log4net;
using System.Diagnostics;

namespace Slogan.View.GlobalArrange
{
    public static class GlobalArrangeChain
    {
        private static readonly ILog log = LogManager.GetLogger("GlobalArrangeChain");

        static GlobalArrangeChain()
        {
            BuildChain();
        }

        private static AbstractGlobalArrangeHandler handlerChain;

        private static void BuildChain()
        {
            handlerChain = new NotVisibleFilter();
            AbstractGlobalArrangeHandler horizontalContainedWindowFilter = new HorizontalContainedWindowFilter();
            AbstractGlobalArrangeHandler centerArrangeHandler = new CenterArrangeHandler();
            AbstractGlobalArrangeHandler rightArrangeHandler = new RightArrangeHandler();
            AbstractGlobalArrangeHandler leftArrangeHandler = new LeftArrangeHandler();
            AbstractGlobalArrangeHandler overlapArrangeHandler = new OverlapArrangeHandler();

            handlerChain.Next(horizontalContainedWindowFilter);
            horizontalContainedWindowFilter.Next(centerArrangeHandler);
            centerArrangeHandler.Next(rightArrangeHandler);
            rightArrangeHandler.Next(leftArrangeHandler);
            // Overlap gets no successor, so when it finds no position the window keeps the Left
            // and Top it already had.
            leftArrangeHandler.Next(overlapArrangeHandler);
            log.Debug($"[GlobalArrange], build chain, {nameof(NotVisibleFilter)}→{ nameof(HorizontalContainedWindowFilter)}→{ nameof(CenterArrangeHandler)}→{ nameof(RightArrangeHandler)}→{ nameof(LeftArrangeHandler)}→{ nameof(OverlapArrangeHandler)}");
        }

        public static void Arrange(GlobalArrangeContext context)
        {
            log.Debug($"[GlobalArrange], current window is {context.CurrentWindow}, arrange begin");
            var sw = Stopwatch.StartNew();

            // Runs synchronously and sets Window properties, so it must be called on the thread
            // that owns those windows.
            handlerChain.Handle(context);

			sw.Stop();
            log.Debug($"[Performance] [GlobalArrange], arrange end, elapsed {sw.Elapsed}");
        }
    }
}
