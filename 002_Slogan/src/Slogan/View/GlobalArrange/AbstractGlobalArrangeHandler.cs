/*
 * Base for a chain of window-placement steps: each handler gets the shared GlobalArrangeContext
 * and either positions the window itself or forwards to the handler set through Next.
 */
using System.Collections.Generic;
using System.Windows;

namespace Slogan.View.GlobalArrange
{
    public abstract class AbstractGlobalArrangeHandler
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger("GlobalArrangeHandler");

        /// <summary>
        /// Null for the last handler, so next?.Handle then ends the chain quietly.
        /// </summary>
        protected AbstractGlobalArrangeHandler next;

        public void Next(AbstractGlobalArrangeHandler next)
        {
            this.next = next;
        }

        public abstract void Handle(GlobalArrangeContext context);
    }

    public class GlobalArrangeContext
	{
        public IEnumerable<Window> ArrangeWindows { get; set; }
        public Window CurrentWindow { get; set; }
        public double MainWindowEffectMargin { get; set; }
    }
}
