/*
 * Shows a mouse-transparent window that stays centred on the cursor while the left button is held
 * over a PortraitWindow, and hides it once the button is released. Callers take the shared window
 * from Instance and must then call DragOutWindowsInfo with the target window. That call hooks
 * Loaded, which starts a 10 ms timer that re-centres the window on each tick. OnClosing turns
 * every Close into a Hide, so the window object outlives each drag, while the Closed and Unloaded
 * handlers clear the shared instance and stop the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Drawing;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager.JsonMedol;

using Slogan.View;


namespace Slogan.View
{
    /// <summary>
    /// Interaction logic for DragOutWindows.xaml
    /// </summary>
    public partial class DragOutWindows : GlobalBaseWindow
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(DragOutWindows));

        /// <summary>
        /// This stays null until Loaded runs, so the handlers that stop it sit inside try blocks.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timer = null;

        /// <summary>
        /// While this is null, SetCurrentWindow does nothing.
        /// </summary>
        public PortraitWindow mw;
        public string SessionCode;

        /// <summary>
        /// Public and settable through Instance as well, so other code can replace or clear the
        /// shared window.
        /// </summary>
        public static DragOutWindows instance = null;
        private static readonly object locke = new object();

        /// <summary>
        /// Used once in Loaded to replace the window's extended style.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);
        /// <summary>
        /// The argument 1 is the Win32 virtual-key code for the left mouse button.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern short GetAsyncKeyState(int nVirtKey);            //获取鼠标左右键按下状态

        #region   构造函数；
        public DragOutWindows()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the window is shown, or Loaded fires without these handlers
        /// hooked. Each call adds the handlers again.
        /// </summary>
        public void DragOutWindowsInfo(PortraitWindow target)
        {
            mw = target;
            // Positions the window at the cursor right away. If the button is already up, this
            // hides the window immediately.
            SetCurrentWindow();
            this.Loaded += DragWindows_Loaded;
            this.Unloaded += DragOutWindows_Unloaded;
        }
        #endregion

        #region 窗口事件处理 *****************************************************************
        public static DragOutWindows Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once a window exists,
                // and the second test inside the lock stops two threads from both creating one.
                if (instance == null)
                {
                    lock (locke)
                    {
                        if (instance == null)
                        {
                            instance = new DragOutWindows();
                        }
                    }
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        private void DragOutWindows_Unloaded(object sender, RoutedEventArgs e)
        {

            // Because of OnClosing, this Close only hides the window.
            Close();
            try
            {
                // Clearing the shared field makes the next Instance access create a fresh window.
                instance = null;
                

                _timer.Stop();
            }
            catch
            {

            }
        }
        private void DragOutWindows_Closed(object sender, EventArgs e)
        {
            try
            {
                instance = null;
                _timer.Stop();
            }
            catch
            {

            }
        }
        private void DragWindows_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps it subscribed once even if Loaded fires
            // again.
            Closed -= DragOutWindows_Closed;
            Closed += DragOutWindows_Closed;
            //设置窗口为分层窗口并使鼠标穿透
            IntPtr thePtr = new WindowInteropHelper(this).Handle;
            // GWL_EXSTYLE (-20) is replaced outright with WS_EX_TRANSPARENT | WS_EX_LAYERED, so
            // mouse input passes through to the windows beneath.
            SetWindowLong(thePtr, -20, 0x00000020 | 0x00080000);

            _timer = new System.Windows.Threading.DispatcherTimer();
            // A 10 ms interval lets the window follow the cursor closely, about a hundred updates
            // a second.
            _timer.Interval = TimeSpan.FromMilliseconds(10);
            _timer.Tick += _timer_Tick;
            _timer.Start();
        }
        #endregion
        #region   计时器周期性处理;
        private void _timer_Tick(object sender, EventArgs e)
        {
            SetCurrentWindow();
        }
        #endregion
        #region  窗口关闭事件处理 */
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps the same window object for later
            // drags. A cancelled close raises no Closed event.
            e.Cancel = true;
            Hide();
        }
        #endregion
        #region   窗口点击事件处理 */
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Console.WriteLine("Window_MouseLeftButtonDown");
        }
        #endregion
        #region   窗口捕获事件处理 */
        private void SetCurrentWindow()
        {
            if (mw != null)
            {
                short tmp = GetAsyncKeyState(1);    //获取鼠标左键按下状态
                // A result of 0 means the left button is neither down now nor was pressed since
                // the last query, so the drag is over.
                if (tmp == 0)                      //判断左键是否松开
                {
                    //鼠标左键按下离开，关闭虚拟 DragWindows UI
                    try
                    {
                        Close();
                        return;
                    }
                    catch
                    {

                    }
                }

                try
                {
                    System.Drawing.Point cursor;
                    GetCursorPos(out cursor);
                    // PointFromScreen converts the screen cursor into mw's own coordinates, and
                    // adding mw.Left and mw.Top gives a position in the coordinates used for this
                    // window's Left and Top.
                    System.Windows.Point p = mw.PointFromScreen(new System.Windows.Point(cursor.X, cursor.Y));
                    double pL = p.X + mw.Left;
                    double pT = p.Y + mw.Top;
                    if (Left != pL || Top != pT)
                    {
                        // Centres the window on the cursor. For example, p = (100, 50) with mw at
                        // (200, 300) gives (300, 350), so an 80×40 window is placed at Left 260,
                        // Top 330.
                        Left = pL - Width / 2;
                        Top = pT - Height / 2;
                    }
                }
                catch (System.Exception)
                {

                        
                }


            }
        }
        #endregion

        #region   鼠标抬起事件处理 */
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();

        }
        #endregion
    }
}
