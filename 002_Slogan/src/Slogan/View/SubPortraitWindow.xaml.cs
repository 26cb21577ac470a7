/*
 * Partial window class that holds the native entry points and the state behind a window showing
 * cast video from a device. The Win32 and GDI imports cover window capture, window bounds, cursor
 * position, key state, foreground switching and WM_COPYDATA messages. Screen-size properties read
 * SystemParameters on every get, and the AppName, TSetting and Displayid setters store the value
 * before raising NotifyPropertyChanged, so bound views read the new value. Threads, timers, native
 * callback delegates and connection-state controls are held as fields, together with references to
 * the named layout elements, including hosted WinForms controls for the video and menus.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.CommManager;
using Slogan.View.ViewControl;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Slogan.View
{
    public partial class SubPortraitWindow : BaseWindow, View.GlobalArrange.IGlobalArrageWindow
    {
        #region:P/Invoke 自画

        /// <summary>
        /// Returns a device context for the whole window, including title bar and borders, not only
        /// the client area.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
        public static extern nint GetWindowDC(nint hwnd);

        /// <summary>
        /// SetLastError is true, so after a zero handle Marshal.GetLastWin32Error can report why no
        /// window matched the class and name.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern nint FindWindow(string lpWindowClass, string lpWindowName);

        /// <summary>
        /// Asks the target window to draw itself into hdcBlt; with nFlags 0 the whole window is
        /// copied, not only its client area.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PrintWindow")]
        public static extern bool PrintWindow(nint hwnd, nint hdcBlt, uint nFlags);

        /// <summary>
        /// Fills the RECT in screen coordinates; a nonzero return means success.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern nint GetWindowRect(nint hWnd, ref RECT rect);

        /// <summary>
        /// The bitmap matches the format of hdc, so a window image can be copied into it without
        /// conversion.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")]
        public static extern nint CreateCompatibleBitmap(nint hdc, int nWidth, int nHeight);

        /// <summary>
        /// A memory DC cannot be drawn into until a bitmap is selected into it with SelectObject.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        public static extern nint CreateCompatibleDC(nint hdc);

        /// <summary>
        /// Returns the object that was selected before; putting it back before deleting the DC
        /// leaves the GDI objects in a consistent state.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern nint SelectObject(nint hdc, nint hgdiobj);

        /// <summary>
        /// DeleteDC and DeleteObject release GDI handles; each created DC and bitmap needs its own
        /// call, or the process keeps using up its GDI handle quota.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        public static extern int DeleteDC(nint hdc);

        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        private static extern int DeleteObject(nint o);

        /// <summary>
        /// Sequential layout matches the native RECT, so GetWindowRect can fill it by ref. The
        /// field order left, top, right, bottom must stay as is. Width is right minus left, so left
        /// 100 and right 460 give 360 pixels. PortraitWindow uses it too.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]//声明结构体类型，使用顺序结构
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        #endregion

        #region //Drag 2X


        //当鼠标点击拖拽
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", SetLastError = true)]
        private static extern int SetForegroundWindow(nint handler);

        /// <summary>
        /// 获取光标位置
        /// </summary>

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);
        /// <summary>
        /// SendMessage发送消息到指定窗口
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern bool SendMessage(nint hWnd, int Msg, nint wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// The high-order bit of the result is set while the key is held down at the moment of the
        /// call, whatever the message queue holds.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
        private static extern short GetAsyncKeyState(int nVirtKey);
        #endregion

        #region 鼠标滚轮

        /// <summary>
        /// Win32 message for horizontal wheel movement, separate from the vertical wheel message.
        /// </summary>
        const int WM_MOUSEHWHEEL = 0x020e;
        /// <summary>
        /// Win32 WM_COPYDATA, which hands the drag helper its data.
        /// </summary>
        const int WM_COPYDATA = 0x004A;
        #endregion

        /// <summary>
        /// 1000是相对坐标的最大值，要用这个值作为除数，否则相对坐标将变为0
        /// </summary>
        int xz = 1000, yz = 1000;

        /// <summary>
        /// 接受视频数据的 视频窗口 高度
        /// </summary>
        double screenVedioHeight;

        /// <summary>
        /// 接受视频数据的 视频窗口 长度
        /// </summary>
        double _screenVedioWidth;
        /// <summary>
        /// 视频窗体缓存
        /// </summary>
        int VideoRotation = 0;
        /// <summary>
        /// Both start at 0, which stands for a size that has not been reported yet.
        /// </summary>
        int VideoWidth = 0;
        int VideoHeight = 0;
        /// <summary>
        /// A System.Threading.Timer runs its callback on a thread-pool thread, so any UI work it
        /// does has to go through the dispatcher.
        /// </summary>
        System.Threading.Timer _timer = null;

        /// <summary>
        /// True only while VideoRotation is 0; any other rotation value counts as landscape.
        /// </summary>
        public bool IsPotrait => VideoRotation == 0;
        /// <summary>
        /// The getter reads the primary screen height on each call, while the setter writes
        /// _maxHeight, which this getter does not read.
        /// </summary>
        private double maxHeight
        {
            get
            {
                //整个屏幕的高度
                return SystemParameters.PrimaryScreenHeight;
            }
            set
            {
                _maxHeight = value;
            }
        }
        /// <summary>
        /// Same pattern as maxHeight: reads the live primary screen width, and assignments go to
        /// _maxWidth.
        /// </summary>
        private double maxWidth
        {
            get
            {
                return SystemParameters.PrimaryScreenWidth;
            }
            set
            {
                _maxWidth = value;
            }
        }
        /// <summary>
        /// Read-only view of isMax for other classes.
        /// </summary>
        public bool IsMax { get => isMax; }

        /// <summary>
        /// WorkArea leaves out the taskbar: on a screen 1080 units high with a 40-unit taskbar at
        /// the bottom, H is 1040 while maxHeight is 1080.
        /// </summary>
        private double W
        {
            get
            {
                return SystemParameters.WorkArea.Width;
            }
            set
            {
                _W = value;
            }
        }
        private double H
        {
            get
            {
                return SystemParameters.WorkArea.Height;
            }
            set
            {
                _H = value;
            }
        }
        public SubReqEvent29CastParam subReqEvent29CastParam { get; private set; }
        /// <summary>
        /// Logs the old and new value before storing it, so a change from 0 to 360 is logged as
        /// [0]→[360].
        /// </summary>
        private double ScreenVedioWidth
        {
            get { return _screenVedioWidth; }
            set
            {
                log.Debug(string.Format("{0} changed, [{1}]→[{2}]",
                                        "ScreenVedioWidth", _screenVedioWidth, value));
                _screenVedioWidth = value;
            }
        }

        Point clickPosition;

        System.Windows.Threading.Dispatcher dispatcher;

        /// <summary>
        /// The notification is raised after the field is written, so a binding refreshed by it sees
        /// the new id.
        /// </summary>
        public int Displayid
        {
            get { return displayid; }
            set
            {
                displayid = value;
                this.NotifyPropertyChanged("Displayid");
            }
        }
        private string txtSetting;
        /// <summary>
        /// 顶部底层应用布的设备名称
        /// </summary>
        public string TSetting
        {
            get { return txtSetting; }
            set
            {
                txtSetting = value;
                this.NotifyPropertyChanged("TSetting");
            }
        }
        /// <summary>
        /// A default IntPtr is the zero handle until a real one is assigned.
        /// </summary>
        nint CurrentHandler = new IntPtr();
        CommManager.CommSynergy CurrentObj;
        private int displayid;
        public string PackageName { get; set; }
        private string appName;
        public string AppName
        {
            get { return appName; }
            set
            {
                appName = value;
                this.NotifyPropertyChanged("AppName");
            }
        }

        System.Windows.Media.Brush oldWfBg;
        System.Windows.Media.Brush contentOldBg;
        System.Windows.Media.Brush maincontentBg;

        /// <summary>
        /// Zero until a handle is assigned.
        /// </summary>
        private nint sdlhandle = IntPtr.Zero;

        /// <summary>
        /// 投屏时的坐标按原始分辨率计算
        /// </summary>
        Point mousePoint = new Point();


        DateTime startTime;
        MaskWindow maskWindows = null;
        /// <summary>
        /// 轮询检测投屏状态的线程，双向投屏使用
        /// </summary>
        Thread dispatcherT;

        AnimationForPortraitWindow animationForPortraitWindow;

        CastOwnerWindow castOwnerWindow;

        /// <summary>
        /// Holding a callback delegate in a field keeps it reachable; if it is handed to native
        /// code, the collector cannot free it while it may still be called.
        /// </summary>
        private CommSynergy.heyCastInitCallBack hcb;
        private CommSynergy.MulitGetSizeCallBack mulitSizeCB;
        private CommSynergy.MulitGetRotationCallBack mulitRotaCB;

        /// <summary>
        /// 初始化投屏需要的东西
        /// </summary>
        Thread t;
        Thread retryConnectThread;

        PortDefineClass PortClass;



        /// <summary>
        /// These relay values can be changed only inside this class.
        /// </summary>
        public bool IsRelay { get; private set; }
        public int RelaySize { get; private set; }
        public int RelayWinSize { get; private set; }

        #region 测试代码

        /// <summary>
        /// Reads the width inside a try with an empty catch, so the getter still returns if
        /// touching Width throws; the result is _temp plus 2, so a _temp of 0 gives 2.
        /// </summary>
        private int tempW
        {
            get
            {
                try
                {
                    this.Width = this.Width;
                    if (Math.Abs(this.Width - this.Width) > 0)
                    {
                        _temp = Convert.ToInt32(Math.Abs(this.Width - this.Width));
                        if (Math.Abs(this.Width - this.Width) % 1 > 0)
                        {
                            _temp = _temp + 1;
                        }
                    }
                }
                catch
                {

                }
                return _temp + 2;
            }
        }
        /// <summary>
        /// Works like tempW but adds 1 to _temph, so a _temph of 0 gives 1.
        /// </summary>
        private int tempH
        {
            get
            {
                try
                {
                    this.Height = this.Height;
                    if (Math.Abs(this.Height - this.Height) > 0)
                    {
                        _temph = Convert.ToInt32(Math.Abs(this.Height - this.Height));
                        if (Math.Abs(this.Height - this.Height) % 1 > 0)
                        {
                            _temph = _temph + 1;
                        }
                    }
                }
                catch
                {

                }
                return _temph + 1;
            }

        }

        /// <summary>
        /// Double.MinValue marks an unset bound. If _maxTop is unset, maxTop returns _minTop: with
        /// _maxTop unset and _minTop 40, both maxTop and minTop read 40. If both are unset, both
        /// read Double.MinValue.
        /// </summary>
        double maxTop
        {
            get
            {
                if (_maxTop == Double.MinValue)
                {
                    return _minTop;
                }
                else
                {
                    return _maxTop;
                }
            }
            set
            {
                _maxTop = value;
            }
        }

        /// <summary>
        /// Same fallback as maxTop, applied to the left edge with _maxLeft and _minLeft.
        /// </summary>
        double maxLeft
        {
            get
            {
                if (_maxLeft == Double.MinValue)
                {
                    return _minLeft;
                }
                else
                {
                    return _maxLeft;
                }
            }
            set
            {
                _maxLeft = value;
            }
        }

        /// <summary>
        /// Mirror of maxTop: an unset _minTop falls back to _maxTop.
        /// </summary>
        double minTop
        {
            get
            {
                if (_minTop == Double.MinValue)
                {
                    return _maxTop;
                }
                else
                {
                    return _minTop;
                }
            }
            set
            {
                _minTop = value;
            }
        }

        /// <summary>
        /// Mirror of maxLeft: an unset _minLeft falls back to _maxLeft.
        /// </summary>
        double minLeft
        {
            get
            {
                if (_minLeft == Double.MinValue)
                {
                    return _maxLeft;
                }
                else
                {
                    return _minLeft;
                }
            }
            set
            {
                _minLeft = value;
            }
        }

        #endregion

        /// <summary>
        /// Two positions kept as a pair for pointer movement: one where the press happened and one
        /// for the latest move.
        /// </summary>
        Point downP;
        Point moveP;

        public DragWindows window;
        #region//图片拖拽类事件
        /// <summary>
        /// Name of the Windows clipboard format that carries a dragged URL as ANSI text.
        /// </summary>
        const string CFSTR_INETURLA = "UniformResourceLocator"; //Win32 Const
        #endregion

        public bool ismouseOver;
        public bool ismouseOverTop;

        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so its handler can touch controls
        /// directly.
        /// </summary>
        System.Windows.Threading.DispatcherTimer hidetimer;

        /// <summary>
        /// 保持投屏连接
        /// </summary>
        Thread goonT;

        string _TxtMenu;
        string _TxtMenuTop;
        string _TxtMenuauto;
        string _TxtMenufluent;
        string _TxtmenuhighDef;
        string _TxtmenuhighQ;
        string _TWinTop;
        string _TNotNotice;
        string _TWinRight;
        string _TClipBoar;
        string _TBrokeCon;

        /// <summary>
        /// Starts false, so the input label is not shown until this flag is set.
        /// </summary>
        private bool showInputLb = false;

        private CommSynergy.UIBCDataCallBack uibcDataCB;

        /// <summary>
        /// One control for each connection state: reconnecting, connected, reconnect failed and
        /// connection broken.
        /// </summary>
        ConnectionReturnUserCtrl startReconnect;
        NewConnectionUserCtrl connectSuccess;
        ConnectionFailUserCtrl reconnectFail;
        ConnectionBreakUserCtrl connectAutoBreak;

        Thread ReconndispatcherT;

        /// <summary>
        /// References to named elements of the window's layout; WinScreen has this class's own
        /// type.
        /// </summary>
        internal SubPortraitWindow WinScreen;
        internal System.Windows.Controls.Grid GridMain;
        internal System.Windows.Controls.Grid SPGrid;
        internal System.Windows.Controls.Grid ContentMenuGrid;
        internal System.Windows.Controls.Grid ContentGrid;
        internal System.Windows.Controls.TextBox PhoneInput;
        internal PopupEx InputPopup;
        internal System.Windows.Controls.Grid TBRoot;
        internal System.Windows.Controls.TextBlock InputLabel;
        /// <summary>
        /// VideoCtrl1 is a WinForms PictureBox inside this host, so the video area gets its own
        /// Win32 window handle.
        /// </summary>
        internal System.Windows.Forms.Integration.WindowsFormsHost wfhtp;
        internal System.Windows.Forms.PictureBox VideoCtrl1;
        /// <summary>
        /// A hosted WinForms control paints over WPF content in its area, so the right menu is
        /// itself a WinForms host that wraps WPF elements through an ElementHost, which lets it
        /// appear above the video.
        /// </summary>
        internal System.Windows.Forms.Integration.WindowsFormsHost RightMenu;
        internal System.Windows.Forms.Integration.ElementHost RightMenuIn;
        internal System.Windows.Controls.Grid HpBottmGrid;
        internal System.Windows.Controls.Image HpImCastNaBack;
        internal System.Windows.Controls.Image HpImCastNaMain;
        internal System.Windows.Controls.Image HpImCastNaApp;
        internal System.Windows.Forms.Integration.WindowsFormsHost TopMenu;
        internal System.Windows.Forms.Integration.ElementHost TopMenuIn;
        /// <summary>
        /// The TopMenuIn elements repeat the title-bar set held further down (TopGrid, ImKeep,
        /// TxtAppName, MinWin, MaxWin, GrColse), one set inside the hosted top menu and one in
        /// plain WPF.
        /// </summary>
        internal System.Windows.Controls.Grid TopMenuInTopGrid;
        internal System.Windows.Controls.Image TopMenuInImKeep;
        internal System.Windows.Controls.TextBlock TopMenuInTxtAppName;
        internal System.Windows.Controls.Grid TopMenuInMinWin;
        internal System.Windows.Controls.Image TopMenuInImMin;
        internal System.Windows.Controls.Grid TopMenuInMaxWin;
        internal System.Windows.Controls.Image TopMenuInImmax;
        internal System.Windows.Controls.Grid TopMenuInGrColse;
        internal System.Windows.Controls.Image TopMenuInImColse;
        internal System.Windows.Controls.Grid BackgroundBG;
        internal System.Windows.Controls.TextBlock txtbox;
        internal System.Windows.Controls.Grid TopGrid;
        internal System.Windows.Controls.Image ImKeep;
        internal System.Windows.Controls.TextBlock TxtAppName;
        internal System.Windows.Controls.Grid MinWin;
        internal System.Windows.Controls.Image ImMin;
        internal System.Windows.Controls.Grid MaxWin;
        internal System.Windows.Controls.Image Immax;
        internal System.Windows.Controls.Grid GrColse;
        internal System.Windows.Controls.Image ImColse;
        internal System.Windows.Controls.Grid BottomGrid;
        internal System.Windows.Controls.Image ImCastNaApp;
        internal System.Windows.Controls.Image ImCastNaMain;
        internal System.Windows.Controls.Image ImCastNaBack;
        /// <summary>
        /// Paired with BottomGrid; it holds no child references of its own here.
        /// </summary>
        internal System.Windows.Controls.Grid BottomGridMask;
        internal System.Windows.Controls.Grid ReconnectGrid;
        internal System.Windows.Controls.Image DragFile;
        internal System.Windows.Controls.Grid MaskGrid;
    }
}
