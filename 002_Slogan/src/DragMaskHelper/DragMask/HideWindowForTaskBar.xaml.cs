/*
 * Window used for its taskbar entry: SetProcess and StopProcess drive the progress indicator of
 * taskBarItemInfo1, and any failure while doing so is ignored.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;
using Slogan;
using Commonlib;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Messaging;
namespace DragMaskHelper.DragMask
{
    /// <summary>
    /// HideWindowForTaskBar.xaml 的交互逻辑
    /// </summary>
    public partial class HideWindowForTaskBar :GlobalBaseWindow
    {
        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        [DllImport("User32.dll", EntryPoint = "GetWindowLong")]
        public static extern uint GetWindowLong(IntPtr hWnd, int nlndex);
        public HideWindowForTaskBar()
        {
            InitializeComponent();
            this.Loaded += HideWindowForTaskBar_Loaded;
        }

        private void HideWindowForTaskBar_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        //设置进度条
        public void SetProcess(double value)
        {
            // Switching to the Normal state makes the indicator visible, and TaskbarItemInfo reads
            // value as a fraction from 0 to 1.
            try
            {
                taskBarItemInfo1.ProgressState = TaskbarItemProgressState.Normal;
                taskBarItemInfo1.ProgressValue = value;
            }
            catch
            {
            }
        }

        public void StopProcess()
        {
            try
            {
                // None removes the indicator from the taskbar button until SetProcess shows it
                // again.
                taskBarItemInfo1.ProgressState = TaskbarItemProgressState.None;
            }
            catch
            {
            }
        }
    }
}
