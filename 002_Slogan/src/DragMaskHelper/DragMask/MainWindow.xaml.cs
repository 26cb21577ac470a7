/*
 * Mask window that covers a region described by PosMessageArgs and shows a captured PNG as its
 * background. Commands reach it either through the MVVM Light Messenger or as WM_COPYDATA XML sent
 * to its HWND, and both paths end in ActioinInfo. ActioinInfo switches on arg1 to place and paint
 * the mask, close it, open a file transfer window, or raise ErrorHandler. The window starts
 * off-screen at zero size and only appears where the first F001 command places it. Messenger
 * callbacks are marshalled onto the window's dispatcher, and closing the window unregisters them
 * and shuts that dispatcher down.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using Slogan;
using Commonlib;
using System.IO;
using System.Windows.Media.Effects;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Slogan.View;
using Slogan.View.DragMask;
using System.Windows.Threading;
using System.Text;
using log4net;

namespace DragMaskHelper.DragMask
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("RootBorder", "8", IsEnabledCorner = false)]
    public partial class MainWindow :GlobalBaseWindow
    {
        /// <summary>
        /// Called after a drag with the new content origin, which is the window position plus
        /// effectMargin.
        /// </summary>
        Action<double, double> NotifyLocationChanged;

        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        [DllImport("User32.dll", EntryPoint = "GetWindowLong")]
        public static extern uint GetWindowLong(IntPtr hWnd, int nlndex);
        public string token ="";

        /// <summary>
        /// TOKEN scopes the DragMaskMessage registration and also names the background image file
        /// that ShowBG reads; handle is stored as NotifyLocationChanged.
        /// </summary>
        public MainWindow(string TOKEN,Action<double,double> handle)
        {
            InitializeComponent();
            this.Title = "dragmask_" + LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");
            //先弹到角落
            this.Top = -10000;
            this.Left = -10000;
            this.Width= 0;
            this.Height = 0;
            token = TOKEN;
            // Only DragMaskMessages sent with this same token reach UpdateInfoAct, while show and
            // loading messages are registered without a token and arrive from every sender.
            Messenger.Default.Register<DragMaskMessage>(this, token, UpdateInfoAct);
            Messenger.Default.Register<DragMaskShowMessage>(this, ShowAct);
            Messenger.Default.Register<ShowOtherLoadingMaskMessage>(this, ShowLoadingAct);
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.Closing += MainWindow_Closing;
            NotifyLocationChanged = handle;

        }

        /// <summary>
        /// Reacts only to loading messages from another view (a different ViewToken): the content
        /// stays visible when the F001 that placed this mask set MainView to 1, and is hidden for
        /// any other value, including the initial 0.
        /// </summary>
        private  void ShowLoadingAct(ShowOtherLoadingMaskMessage obj)
        {
            
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (obj.ViewToken != token)
                {
                    if (IsMainView == 1)
                    {
                        
                        ContentGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ContentGrid.Visibility = Visibility.Hidden;
                    }
                    
                }
            }));
        }
        ~MainWindow()
        {
        }

        protected ILog log = LogManager.GetLogger(typeof(MainWindow));
        private void ShowAct(DragMaskShowMessage obj)
        {
            
            // Invoke blocks the sending thread until Show has run on the window's thread; any
            // exception is swallowed.
            this.Dispatcher.Invoke(new Action(() =>
            {                
                try
                {
                    this.Show();
                    log.Debug("DragMaskHelper.DragMask.MainWindow.ShowAct:显示蒙层窗口");
                }
                catch
                {
                }
            }));
        }

        private void UpdateInfoAct(DragMaskMessage obj)
        {
            
            // BeginInvoke queues the command without waiting, so the sender is not blocked and
            // exceptions thrown by ActioinInfo are dropped.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ActioinInfo(obj.UpdateMessageInfo,obj.WindowTag);
                }
                catch
                {
                }
            }));
        }
        
        /// <summary>
        /// Unregister(this) removes every Messenger registration made in the constructor, and the
        /// dispatcher shutdown ends the message loop of the thread that is closing the window.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister(this);
            System.Windows.Threading.Dispatcher.ExitAllFrames();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
        }

        
        /// <summary>
        /// Shows taskbar progress in the normal state at value, read as a fraction from 0 to 1;
        /// failures are ignored.
        /// </summary>
        public void SetProcess(double value)
        {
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
                taskBarItemInfo1.ProgressState = TaskbarItemProgressState.None;
            }
            catch
            {
            }
        }
        /// <summary>
        /// 窗口加载完毕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The extended style is read with GetWindowLong and the flag is OR-ed in, so style
            // bits that are already set are kept.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            //蒙层窗口设为工具窗口
            SetWindowLong(handle, -20, GetWindowLong(handle, -20) | 0x00000080);
            
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook is added as soon as the HWND exists, before Loaded, so WM_COPYDATA commands
            // can arrive early; if the source is not an HwndSource, no hook is installed.
            if (PresentationSource.FromVisual(this) is HwndSource source)
                source.AddHook(new HwndSourceHook(WndProc));            
        }
        /// <summary>
        /// Compared with the tag of an F002 command; the window closes only when the two match.
        /// </summary>
        public string Windowtag{ get; set; }
        public BitmapSource HeaderBitmap { get; set; }
        public BitmapSource FooterBitamp { get; set; }
        /// <summary>
        /// Chooses the branch in SetUI and ShowBG: when true, Body is not resized and Header and
        /// Footer show their bitmaps at pixel size.
        /// </summary>
        public bool IsHardDecode { get; set; }
        public bool IsLandscapeAndMax { get; set; }
        /// <summary>
        /// Set by F001 from MainView and read by ShowLoadingAct, where 1 keeps the content visible.
        /// </summary>
        public int IsMainView = 0;
        /// <summary>
        /// Runs on the window's thread, called either from UpdateInfoAct or from WndProc.
        /// </summary>
        public void ActioinInfo(Slogan.CommManager.PosMessageArgs msg1, string windowTag)
        {
            switch (msg1.arg1)
            {
                case "F001"://蒙层出来
                    // The window is grown by effectMargin on every side of the target rectangle:
                    // top 100, left 200, width 300, height 400 give Top 90, Left 190, Width 320,
                    // Height 420. SetUI must follow these assignments because it reads the new
                    // Height.
                    Top = msg1.top-effectMargin;
                    Left = msg1.left-effectMargin;
                    Width = msg1.width+2*effectMargin;
                    Height = msg1.height+2*effectMargin;
                    SetUI(msg1);
                    ShowBG();
                    IsMainView = msg1.MainView;
                    break;
                case "F002"://蒙层关闭
                    // From WndProc, windowTag is Windowtag itself, so the check passes; from
                    // Messenger, it must match the message's WindowTag. The window is moved
                    // off-screen and shrunk before Close.
                    if (Windowtag == windowTag)
                    {
                        this.Top = -10000;
                        this.Left = -10000;
                        this.Width = 0;
                        this.Height = 0;
                        this.Topmost = false;
                        this.Close();
                    }
                    break;
                // F003 drops Topmost and opens a transfer window for the file named in arg2; arg3
                // holds the size, and TryParse leaves filesize at 0 when arg3 is not a number.
                case "F003":
                    this.Topmost = false;
                    long filesize = 0;
                    try
                    {
                        long.TryParse(msg1.arg3, out filesize);
                    }
                    catch
                    {
                    }
                    ShowProcessBar(msg1.arg2, filesize);  
                    break;
                // F004 raises ErrorHandler by way of a background thread that queues the call back
                // onto the dispatcher.
                case "F004":
                    Thread thread = new Thread(new ThreadStart(() =>
                    {
                        this.FileFailDialog();
                    }));
                    thread.IsBackground = true;
                    thread.Start();
                    break;
            }
        }

        /// <summary>
        /// Width of the border around the target rectangle: F001 subtracts it from the position,
        /// and Window_MouseMove adds it back when reporting.
        /// </summary>
        private double effectMargin = 10;
        /// <summary>
        /// 设置显示的UI
        /// </summary>
        /// <param name="args"></param>
        private void SetUI(Slogan.CommManager.PosMessageArgs args)
        {
            if (!IsHardDecode)
            {
                // Body fills the space between header and footer: with Height 420, header 30 and
                // footer 10, Body.Height is 420-20-30-10 = 360 and its top margin is 30.
                Body.Height = Height - 20 - args.header - args.footer;
                Body.Margin = new Thickness(0, args.header, 0, args.footer);
            }

        }
        /// <summary>
        /// Hides the mask after a 200 ms delay on a background thread by moving it off-screen at
        /// zero size. Unlike F002, it does not close the window, so a later F001 can place it
        /// again.
        /// </summary>
        public void CloseMask()
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(200);
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.Top = -10000;
                    this.Left = -10000;
                    this.Width = 0;
                    this.Height = 0;
                    this.Topmost = false;
                }));
            }));
            thread.IsBackground= true;
            thread.Start();
        }
        /// <summary>
        /// Raised on the window's thread, with this window as sender, when an F004 command arrives.
        /// </summary>
        public EventHandler ErrorHandler;

        private void FileFailDialog()
        {
            try
            {
                
                // BeginInvoke moves the call onto the window's thread, so handlers can touch the
                // UI even though FileFailDialog runs on a worker thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ErrorHandler != null)
                    {
                        ErrorHandler(this, new EventArgs());
                    }
                }));
            }
            catch
            {
            }
        }
        //显示文件传输进度条
        private void ShowProcessBar(string fileName,long filesize)
        {
            System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(() =>
            {
                try
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // arg2 carries the path as Base64 of UTF-8 bytes; the decoding and the
                        // window creation run on the dispatcher, so the worker thread only posts
                        // this work.
                        string file_path = Encoding.UTF8.GetString(Convert.FromBase64String(fileName));

                        Slogan.View.DragMask.NewFiletransWindow newFiletransWindow = new Slogan.View.DragMask.NewFiletransWindow(TargetUC, file_path, "",  filesize, false);

                    }));
                }
                catch
                {
                }
            }));
            thread.IsBackground = true;
            thread.Start();
        }
        const int WM_COPYDATA = 0x004A;
        /// <summary>
        /// WM_COPYDATA carries a COPYDATASTRUCT whose lpdata string is the XML form of
        /// PosMessageArgs, and the decoded command is applied with this window's own tag. handled
        /// stays false and Zero is returned, so WPF still processes every message.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            
            switch (msg)
            {
                case WM_COPYDATA:
                    // 处理消息
                    Slogan.CommManager.COPYDATASTRUCT mystr = (Slogan.CommManager.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(Slogan.CommManager.COPYDATASTRUCT));
                    string receiveStr = mystr.lpdata;
                    Slogan.CommManager.PosMessageArgs msg1 = XmlHelper.Deserialze<Slogan.CommManager.PosMessageArgs>(receiveStr);

                    ActioinInfo(msg1,Windowtag);
                    break;
            }

            return IntPtr.Zero;
        }
        /// <summary>
        /// 显示拖拽背景
        /// </summary>
        private void ShowBG()
        {
            try
            {
                // The background is the PNG named after the token in TempDirectory under the
                // user's temp folder; without that file, the mask keeps its current background.
                string filepath = System.IO.Path.Combine(System.IO.Path.GetTempPath() , "TempDirectory\\"+ token + ".png");
                if(!System.IO.File.Exists(filepath))
                {
                    return;
                }
                if (string.IsNullOrEmpty(filepath) == false)
                {
                    try
                    {
                        BitmapImage myBitmapImage = GetBitmapImage(filepath);
                        // Hard-decode mode draws header and footer from their bitmaps at pixel
                        // size, and draws the body image either as a uniformly scaled background
                        // when IsLandscapeAndMax is true or in imgBody. Otherwise the image fills
                        // MainContent, stretched to its size.
                        if (IsHardDecode)
                        {
                            if (HeaderBitmap != null)
                            {
                                Header.Background = new ImageBrush(HeaderBitmap);
                                Header.Width = (double)(HeaderBitmap.PixelWidth);
                                Header.Height = HeaderBitmap.PixelHeight;
                            }
                            if (FooterBitamp != null)
                            {
                                Footer.Background = new ImageBrush(FooterBitamp);
                                Footer.Width = FooterBitamp.PixelWidth;
                                Footer.Height = FooterBitamp.PixelHeight;
                            }
                            if (IsLandscapeAndMax)
                            {
                                MainContent.Background = new ImageBrush(myBitmapImage) { Stretch = Stretch.Uniform };
                            }
                            else
                            {
                                this.imgBody.Source = myBitmapImage;
                            }

                        }
                        else
                        {


                            MainContent.Background = new ImageBrush(myBitmapImage);
                        }

                    }
                    catch (Exception ioe)
                    {
                        log.Debug("show drag mask bg error:" + ioe.Message);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The file is read fully into memory and decoded at EndInit with OnLoad, so neither the
        /// stream nor the file stays in use afterwards, and Freeze makes the image usable from
        /// other threads. A missing file yields an empty, uninitialised BitmapImage.
        /// </summary>
        public BitmapImage GetBitmapImage(string imagePath)
        {
            BitmapImage bitmapImage = new BitmapImage();

            if (File.Exists(imagePath))
            {
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream ms = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }
            }
            return bitmapImage;
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Only the top 40 pixels of the window act as a drag handle.
            int effectHeigth = 40;
            if (e.GetPosition(this).Y > effectHeigth)
                return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Resizing is disabled during DragMove, which returns when the left button is
                // released. The caller then receives the content origin: Left 190 and Top 90 are
                // reported as 200 and 100. The previous ResizeMode is restored afterwards.
                ResizeMode oldResizeMode = this.ResizeMode;
                this.ResizeMode = ResizeMode.NoResize;
                this.UpdateLayout();
                DragMove();

                if (NotifyLocationChanged != null)
                {
                    NotifyLocationChanged(this.Left + effectMargin, this.Top + effectMargin);
                }
                this.ResizeMode = oldResizeMode;
                this.UpdateLayout();
            }
        }
        
    }
}
