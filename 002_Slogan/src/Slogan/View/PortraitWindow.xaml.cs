/*
 * Holds the state of a WPF window that displays a cast video stream: the video's size and
 * rotation, native window handles, helper threads and timers, connection-status controls and
 * localized menu texts. Win32 and GDI imports let the class synthesize mouse input, bring windows
 * to the front, send messages to other windows and copy a window's pixels into a bitmap. The
 * bounds properties pair each max and min edge so that an unset side falls back to its
 * counterpart, while the height and width limits read live screen metrics. Work from background
 * threads reaches the UI through the window's Dispatcher, as the navigation-message helper shows.
 */
using Google.Protobuf.WellKnownTypes;
using log4net;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;
using Slogan.View.GlobalArrange;
using Slogan.View.ViewControl;
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using System.Windows.Threading;
using DragEventArgs = System.Windows.DragEventArgs;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using RECT = Slogan.View.SubPortraitWindow.RECT;

namespace Slogan.View
{
    public partial class PortraitWindow : BaseWindow, IGlobalArrageWindow
    {
        /// <summary>
        /// 投屏，竖屏状态
        /// </summary>
        public bool IsPotrait => VideoRotation == 0;
        int xz = 0;
        int yz = 0;

        /// <summary>
        /// Rotation reported for the incoming video. IsPotrait is true only while this is 0, so any
        /// nonzero rotation counts as not portrait.
        /// </summary>
        int VideoRotation = 0;
        int VideoWidth = 0;
        int VideoHeight = 0;


        #region SDLMouse
        System.Threading.Timer _timer;

        Point clickPosition;
        Dispatcher dispatcher;
        double screenVedioWidth;
        private string txtSetting;

        /// <summary>
        /// Raises a change notification named TSetting on every assignment, even when the value is
        /// unchanged, so bound UI refreshes.
        /// </summary>
        public string TSetting
        {
            get { return txtSetting; }
            set
            {
                txtSetting = value;
                NotifyPropertyChanged("TSetting");
            }
        }

        IntPtr CurrentHandler;

        /// <summary>
        /// These are the standard Win32 values for the left-button-up mouse flag, the moving-window
        /// message and the horizontal mouse-wheel message.
        /// </summary>
        const int MOUSEEVENTF_LEFTUP = 4;
        const int WM_MOVEING = 534;
        const int WM_MOUSEHWHEEL = 526;

        System.Windows.Media.Brush oldWfBg;
        System.Windows.Media.Brush contentOldBg;
        private System.Windows.Media.Brush maincontentBg;

        private IntPtr sdlhandle;

        /// <summary>
        /// Injects mouse input at the system level rather than into a single window, so it acts on
        /// whatever lies under the cursor.
        /// </summary>
        [DllImport("user32")]
        private static extern int mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
        private static extern int SetForegroundWindow(IntPtr handler);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        #endregion

        /// <summary>
        /// Fills the point with the cursor position in screen pixels, not in WPF device-independent
        /// units.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);//获取鼠标的位置

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);
        /// <summary>
        /// This overload passes a COPYDATASTRUCT by reference, the form used with WM_COPYDATA to
        /// hand a block of data to another process's window.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// The high bit of the result is set while the key is held down at the moment of the call.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int nVirtKey);

        /// <summary>
        /// GDI imports for copying a window image: get the window DC, create a compatible memory DC
        /// and bitmap, select the bitmap, then call PrintWindow to draw into it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, UInt32 nFlags);
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hwnd);
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        /// <summary>
        /// Memory DCs from CreateCompatibleDC are freed with DeleteDC, and bitmaps from
        /// CreateCompatibleBitmap are freed with DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int DeleteDC(IntPtr hdc);


        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        Point mousePoint;
        DateTime startTime;

        MaskWindow maskWindows;
        System.Threading.Thread dispatcherT;
        System.Threading.Thread checkTT;
        AnimationForPortraitWindow animationForPortraitWindow;
        CastOwnerWindow castOwnerWindow;

        CommSynergy.heyCastInitCallBack hcb;
        CommSynergy.MulitGetSizeCallBack mulitSizeCB;
        CommSynergy.MulitGetRotationCallBack mulitRotaCB;
        CommSynergy.UIBCDataCallBack uibcDataCB;
        private Thread t;

        private Thread retryConnectThread;

        //传输文件
        Point downP;
        Point moveP;

        public DragWindows window = null;
        const string CFSTR_INETURLA = "UniformResourceLocator";
        private FilePreviewMessage filepreviewmessage = null;
        private DragDropEffects LastEffect = DragDropEffects.None;

        /// <summary>
        /// Static, so one flag is shared by every PortraitWindow instance rather than kept per
        /// window.
        /// </summary>
        public static bool ismouseOver = false;//鼠标是否悬浮在投屏窗口
        private DispatcherTimer hidetimer = null;

        private Thread goonT;

        #region 多语言
        private string _TxtMenu = "";
        private string _TxtMenuTop = "";
        private string _TxtMenuauto = "";
        private string _TxtMenufluent = "";
        private string _TxtmenuhighDef = "";
        private string _TxtmenuhighQ = "";
        private string _TWinTop = "";
        private string _TNotNotice = "";
        private string _TWinRight = "";
        private string _TClipBoar = "";
        private string _TBrokeCon = "";
        private bool showInputLb;
        #endregion

        public SubReqEvent29CastParam subReqEvent29CastParam { get; private set; }
        private Thread checkWifiThread;

        //当前已连接，可投屏
        ViewControl.NewConnectionUserCtrl connectSuccess;
        //重新连接
        private Thread ReconndispatcherT;
        ViewControl.ConnectionFailUserCtrl reconnectFail;
        /// <summary>
        /// 开始重新连接页面
        /// </summary>
        ViewControl.ConnectionReturnUserCtrl startReconnect;
        ViewControl.ConnectionBreakUserCtrl connectAutoBreak;

        /// <summary>
        /// 设置投屏菜单栏显示
        /// </summary>
        public bool FromIcon { get; set; }
        private string appName;
        /// <summary>
        /// 是否是手机投屏过来的
        /// </summary>
        public bool IsCastFromPhone { get; private set; } = false;

        #region 窗体改变大小
        /// <summary>
        /// double.MinValue marks an edge as unset. If _maxTop is unset, maxTop returns _minTop, and
        /// minTop mirrors this, so when only one side has been stored both getters return that
        /// value.
        /// </summary>
        private double maxTop
        {
            get { return (_maxTop == double.MinValue ? _minTop : _maxTop); }
            set { _maxTop = value; }
        }
        private double maxLeft
        {
            get { return (_maxLeft == double.MinValue ? _minLeft : _maxLeft); }
            set { _maxLeft = value; }
        }
        private double minTop
        {
            get { return (_minTop == double.MinValue ? _maxTop : _minTop); }
            set { _minTop = value; }
        }
        private double minLeft
        {
            get { return (_minLeft == double.MinValue ? _maxLeft : _minLeft); }
            set { _minLeft = value; }
        }
        /// <summary>
        /// The getter always reports the primary screen height, whatever was assigned; the assigned
        /// value goes only into _maxHeight.
        /// </summary>
        private double maxHeight
        {
            get { return SystemParameters.PrimaryScreenHeight; }
            set { _maxHeight = value; }
        }

        private double maxWidth
        {
            get { return SystemParameters.PrimaryScreenWidth; }
            set { _maxWidth = value; }
        }

        public bool IsMax => isMax;

        /// <summary>
        /// The work area excludes the taskbar, so on a 1080-pixel-high screen with a 40-pixel
        /// taskbar H is 1040.
        /// </summary>
        private double W
        {
            get { return SystemParameters.WorkArea.Width; }
            set { _W = value; }
        }
        private double H
        {
            get { return SystemParameters.WorkArea.Height; }
            set { _H = value; }
        }
        /// <summary>
        /// Returns _temp plus a margin of 2. When a size difference is found, it is converted with
        /// Convert.ToInt32 and bumped by one if it has a fraction; for example, 3.4 converts to 3
        /// and then becomes 4, giving a result of 6. Any exception keeps the previous _temp.
        /// </summary>
        private int tempW
        {
            get
            {
                try
                {
                    this.Width = this.Width;
                    if (Math.Abs(this.Width - Width) > 0)
                    {
                        _temp = Convert.ToInt32(Math.Abs(this.Width - Width));
                        if (Math.Abs(this.Width - Width) % 1 > 0)
                            _temp++;
                    }
                }
                catch
                {

                }
                return _temp+2;
            }
        }

        /// <summary>
        /// Same calculation as tempW, applied to height and stored in _tempH.
        /// </summary>
        private int tempH
        {
            get
            {
                try
                {
                    this.Height = this.Height;
                    if (Math.Abs(this.Height - Height) > 0)
                    {
                        _tempH = Convert.ToInt32(Math.Abs(this.Height - Height));
                        if (Math.Abs(this.Height - Height) % 1 > 0)
                            _tempH++;
                    }
                }
                catch
                {

                }
                return _tempH+2;
            }
        }
        #endregion

        /// <summary>
        /// Callers may be on worker threads, so the UI update is posted to the window's Dispatcher
        /// with BeginInvoke and runs asynchronously; the method returns before the message is
        /// shown.
        /// </summary>
        private void ShowVirtualNavigationMessageThread(VirtualNavigationMessage obj) 
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowVirtualNavigationMessage(obj);
                // Runs after the message is shown, so ActualHeight includes any layout change the
                // message caused. This centres the window vertically in the work area; for
                // example, a height of 1040 and an ActualHeight of 800 give a Top of 120.
                Top = (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
            }), null);
        }
    }
}
