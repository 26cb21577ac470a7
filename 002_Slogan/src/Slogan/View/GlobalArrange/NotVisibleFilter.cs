/*
 * First link of the chain: removes windows whose IsVisible reports false, leaves plain Window
 * entries untouched, then always forwards.
 */
using System.Linq;
using System.Windows;

namespace Slogan.View.GlobalArrange
{
    public class NotVisibleFilter : AbstractGlobalArrangeHandler
    {
        public override void Handle(GlobalArrangeContext context)
        {
            log.Debug($"[GlobalArrange], enter NotVisibleFilter");
            // The foreach keeps walking the sequence it started with; each removal rebuilds a list
            // from the latest context value.
            foreach (var item in context.ArrangeWindows)
            {
                if(item is IGlobalArrageWindow globalArrageWindow && !globalArrageWindow.IsVisible())
				{
                    log.Debug($"[GlobalArrange], {globalArrageWindow} is not visible, remove");
                    context.ArrangeWindows = context.ArrangeWindows.Where(x => x != item).ToList();
                }
            }
            this.next?.Handle(context);
        }
    }
}
