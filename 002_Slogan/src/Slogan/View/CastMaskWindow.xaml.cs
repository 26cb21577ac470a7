/*
 * Shows a topmost mask window whose content grid can be pushed down by a top offset, so a bar
 * above it stays uncovered; the offset is set at construction or later through ChangeTop. Once
 * loaded, the window's native handle gets a fixed style value through SetWindowLong and is brought
 * to the foreground.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Slogan.View
{
	/// <summary>
	/// CastMaskWindow.xaml 的交互逻辑
	/// </summary>
	public partial class CastMaskWindow : BaseWindow
    {

        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, UInt32 newStyle);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        public double MarginTop { get; set; }

        public CastMaskWindow()
        {
            InitializeComponent();
            txtbox.Text = Commonlib.LANBETECMethod.GetLanguageText("UnLock_Screen");
            this.Loaded += new RoutedEventHandler(MaskWindow_Loaded);
            this.Topmost = true;
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one neither fills the text box nor sets
        /// Topmost; it only offsets the grid, e.g. top 40 starts the grid 40 units below the
        /// window's top edge.
        /// </summary>
        public CastMaskWindow(double top)
        {
            InitializeComponent();
            this.MarginTop = top;
            MainGrid.Margin = new Thickness(0, MarginTop, 0, 0);
            this.Loaded += new RoutedEventHandler(MaskWindow_Loaded);
        }

        /// <summary>
		/// 更新锁屏窗口的顶部
		/// </summary>
		/// <param name="top">工具条高度</param>
		public void ChangeTop(double top)
        {
            MainGrid.Margin = new Thickness(0, top, 0, 0);
        }


        private void MaskWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // The native handle only exists once the window has a source, which is why this runs
            // in Loaded rather than in a constructor.
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, -20, 524320);
            SetForegroundWindow(hwnd);
        }
	}
}
