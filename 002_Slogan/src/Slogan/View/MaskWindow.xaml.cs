/*
 * Shows a transparent overlay window whose content can be shifted vertically by margins. Once
 * loaded it changes its own Win32 extended style and brings itself to the foreground. Pressing
 * Escape broadcasts a DragEnterEscCancelMessage through the MVVM Light messenger to any registered
 * listener.
 */
using log4net;
using Slogan.Entity.Message;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using static System.Net.Mime.MediaTypeNames;

namespace Slogan.View
{
    /// <summary>
    /// MaskWindow.xaml 的交互逻辑
    /// </summary>
	public partial class MaskWindow : BaseWindow
    {
        public MaskWindow()
        {
            InitializeComponent();
            this.Loaded += MaskWindow_Loaded;

        }

        /// <summary>
        /// Applies the top offset at construction; the parameterless constructor keeps the margin
        /// from XAML.
        /// </summary>
        public MaskWindow(double top)
        {
            InitializeComponent();
            MarginTop=top;
            MainGrid.Margin = new Thickness(0, MarginTop, 0, 0);
            this.Loaded += MaskWindow_Loaded;
        }
        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]

        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);

        [DllImport("user32.dll", SetLastError = true)]
        private extern static int SetForegroundWindow(IntPtr handler);
        /// <summary>
        /// 位置
        /// </summary>
        public double MarginTop { get; set; }
        protected ILog log = log4net.LogManager.GetLogger(typeof(MaskWindow));
        /// <summary>
        /// 位置
        /// </summary>
        /// <param name="top">位置</param>
        /// <param name="bottom">位置</param>
        public void ChangeTop(double top, double bottom = 0)
        {
            // Reapplies both margins on every call, with bottom defaulting to 0, then asks
            // MastCtrl to refresh its layout.
            MainGrid.Margin = new Thickness(0, top, 0, bottom);
            MastCtrl.ResetUI();
        }
        /// <summary>
        /// 加载遮单
        /// </summary>
        /// <param name="sender">遮单</param>
        /// <param name="e">遮单</param>
        private void MaskWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr frameHandle = new WindowInteropHelper(this).Handle;
            // Index -20 selects the extended window style. The three flags make the window a tool
            // window, layered and transparent to mouse input, replacing its previous extended
            // style.
            SetWindowLong(frameHandle, -20, 0x00000080 | 0x00080000 | 0x00000020); //设置窗体透明
            // The handle exists only after the window is loaded, which is why this runs in the
            // Loaded handler.
            SetForegroundWindow(frameHandle);
        }

        private void BaseWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            log.Debug("BaseWindow_KeyDown==========="+e.Key.ToString());
            if(e.Key==System.Windows.Input.Key.Escape)
            {
                // Sent with no payload; any registered recipient of this message type is notified.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DragEnterEscCancelMessage>(new DragEnterEscCancelMessage());
            }
        }
    }
}
