/*
 * Placement for an empty screen: when no listed window reports itself visible, the current window
 * is centred in the work area; otherwise the context goes on to the next handler.
 */
using System.Collections.Generic;
using System.Windows;

namespace Slogan.View.GlobalArrange
{
    public class CenterArrangeHandler : AbstractGlobalArrangeHandler
    {
        /// <summary>
        /// Only windows implementing IGlobalArrageWindow count; plain Window entries are ignored
        /// even if shown.
        /// </summary>
        private bool ExistsVisibleWindow(IEnumerable<Window> arrangeWindows)
        {
            var exists = false;
            foreach (var window in arrangeWindows)
            {
                var globalArrageWindow = window as IGlobalArrageWindow;
                if (globalArrageWindow != null && globalArrageWindow.IsVisible())
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        public override void Handle(GlobalArrangeContext context)
        {
            log.Debug($"[GlobalArrange], enter CenterArrangeHandler");
            var exists = ExistsVisibleWindow(context.ArrangeWindows);
            if (exists)
            {
                this.next?.Handle(context);
            }
            else
            {
                var currentWindow = context.CurrentWindow;
                // Example: a 1920×1040 work area and an 800×600 window give Left 560 and Top 220.
                currentWindow.Left = (SystemParameters.WorkArea.Width - currentWindow.Width) / 2;
                currentWindow.Top = (SystemParameters.WorkArea.Height - currentWindow.Height) / 2;
            }
        }
    }
}
