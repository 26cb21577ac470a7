/*
 * Shows a pop-up notice that a file has been saved, with a prompt to open it, and dismisses it by
 * timer, message or drag. NewFileOkAct creates and shows the window on the UI dispatcher. InitVew
 * picks the text by the file type and keeps the file path. On Loaded the window closes at once if
 * the base check refuses it. Otherwise it announces itself, sets the tool-window style through its
 * own User32 imports, and starts a five-second polling loop that closes it when isFouse is false.
 * Any left-button release on the grid first asks Commonlib to open FilePath, then applies the same
 * drag rules as the transfer notice.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Slogan.View.PopWindows
{
    [SetCornerForWindow("bdRoot", "4", IsEnabledCorner = false)]
    public partial class NewFilePop : BaseWindow
    {
        /// <summary>
        /// Win32 extended-style index and tool-window bit, passed to the User32 imports below.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const uint WS_EX_TOOLWINDOW = 0x80;

        /// <summary>
        /// Direct User32 imports that read and write a window's style value; used once in Loaded to
        /// add the tool-window bit.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        [DllImport("User32.dll")]
        public static extern uint GetWindowLong(IntPtr handle, int oldStyle);

        private string _fileResultName;
        public string fileResultName
        {
            get { return _fileResultName; }
            set { _fileResultName = value; NotifyPropertyChanged("fileResultName"); }
        }

        private string _clickFileName;
        public string clickFileName
        {
            get { return _clickFileName; }
            set { _clickFileName = value; NotifyPropertyChanged("clickFileName"); }
        }

        /// <summary>
        /// The whole NewFileOk, kept for binding; the path is also copied into FilePath.
        /// </summary>
        private NewFileOk _fileResult;
        public NewFileOk fileResult
        {
            get { return _fileResult; }
            set { _fileResult = value; NotifyPropertyChanged("fileResult"); }
        }
        /// <summary>
        /// Path passed to ExplorerFile on mouse-up; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// Created with the FileTransferPop type, so this class's entries appear under that logger
        /// name.
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(FileTransferPop));
        /// <summary>
        /// Set true by grid mouse moves and false on mouse leave; read by the auto-close loop.
        /// </summary>
        public bool isFouse = false;
        /// <summary>
        /// Null until Loaded, so CloseFileTranPop does nothing before the window has been shown.
        /// </summary>
        NewFilePop self;
        /// <summary>
        /// InitVew needs the controls made by InitializeComponent, so it runs after it.
        /// </summary>
        public NewFilePop(NewFileOk ft)
        {
            try
            {
                InitializeComponent();
                ThisLevel = NotifyLevel.NORMAL;
                InitVew(ft);
                this.Loaded += NotificationWindow_Loaded;
                this.Closed += NotifyWindow_Closed;
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// A file from the phone was saved (NewFileOk): shows its notice; a click opens it.
        /// Registered by the home window for the whole session.
        /// </summary>
        public static void NewFileOkAct(NewFileOk obj)
        {
            // Moves window creation onto the UI dispatcher so the message can come from any
            // thread; exceptions are logged there.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    new NewFilePop(obj).Show();
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(typeof(NewFilePop)).Error("NewFileOkAct" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Builds the XAML only, without handlers, registration or a file path.
        /// </summary>
        public  NewFilePop()
        {
            InitializeComponent();
        }
        private void InitVew(NewFileOk ft)
        {
            try
            {
                fileResultName = Commonlib.LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT");
                // FileType "0" picks the first tip text; any other value, including null, picks
                // the video tip.
                if (ft.FileType=="0") {
                    FileName.Text = Commonlib.LANBETECMethod.GetLanguageText("NEW_FILE_BU_TIP_ONE");
                }
                else { 
                    FileName.Text = Commonlib.LANBETECMethod.GetLanguageText("NEW_FILE_BU_TIP_VIDEO_ONE");
                }
                clickFileName = Commonlib.LANBETECMethod.GetLanguageText("NEWSTRING_0020");
                fileResult = ft;
                FilePath = ft.FilePath;
                // Joins the shared CloseFileTranPop broadcast, so a close sent from any notice
                // also reaches this one.
                Messenger.Default.Register<CloseFileTranPop>(this, CloseFileTranPop);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closing goes through NoticeManager, which is handed a callback that calls Close.
        /// </summary>
        private void CloseFileTranPop(CloseFileTranPop obj)
        {
            try
            {
                if (self != null)
                {
                    NoticeManager.Instance.DirectCloseNotice(this, () => { self.Close(); });
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If the base check refuses this notice, the window closes right after loading and the
            // timer never starts.
            if (!CanbeShowThisNotify())
            {
                CloseDirect = true;
                this.Close();
            }
            else
            {
                // Announces before registering its own handler, so earlier notices react and this
                // one does not.
                Messenger.Default.Send<NewNotifyWillShowMessage>(new NewNotifyWillShowMessage());
                Messenger.Default.Register<NewNotifyWillShowMessage>(this, WillShowNewMessageAct);
                ConstDefine.CurrentLevel = ThisLevel;
                CurrentTicker = DateTime.Now.Ticks;
                ConstDefine.NotifyTicker = CurrentTicker;
                IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                // Adds the tool-window bit to the existing extended style, keeping its other bits.
                SetWindowLong(windowHandle, GWL_EXSTYLE, GetWindowLong(windowHandle, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);
                try
                {
                   self = this;
                    log.Info("横幅通知时self：" + self.Height + " " + self?.ToString());
                    if (self != null)
                    {
                        NoticeManager.Instance.DirectShowNotice(this);
                        bool showPop = true;
                        // Clearing the captured showPop on Closed stops the loop after its current
                        // sleep when the window is closed some other way.
                        this.Closed += (s, args) => showPop = false;
                        Task.Run(() =>
                        {
                            // Checks every five seconds; the first wake that finds isFouse false
                            // closes the notice and ends the loop.
                            while (showPop)
                            {
                                System.Threading.Thread.Sleep(5000);
                                if (!isFouse)
                                {
                                    NoticeManager.Instance.DirectCloseNotice(this, () => { self.Close(); });
                                    showPop = false;
                                }
                            }
                        });
                    }
                    else
                    {
                        log.Info("横幅通知self is null");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("横幅通知时："+ ex.ToString());
                }
            }
        }

        /// <summary>
        /// The end of the base-class notice animation closes the window.
        /// </summary>
        protected override void NotifyStoryEnd(object sender, EventArgs e)
        {
            this.Close();
            
        }
        bool isGragging = false;
        Point startPosition;

        /// <summary>
        /// Saves the pointer offset from the current translation and captures the mouse so the
        /// release comes back here.
        /// </summary>
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                isGragging = true;
                UIElement element = sender as UIElement;
                Point p = e.GetPosition(this.Parent as UIElement);
                TranslateTransform tf = element.RenderTransform as TranslateTransform;
                startPosition.X = p.X - tf.X;
                element.CaptureMouse();
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Every left-button release, a drag as well as a click, first asks Commonlib to open
        /// FilePath. This sits in its own try so a failure there still lets the drag handling run.
        /// </summary>
        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                //点击文件之后打开文件
                Commonlib.NativeMethods.ExplorerFile(this.FilePath);
            }
            catch 
            {
            }
            try
            {
                UIElement element = sender as UIElement;
                if (isGragging && element != null)
                {
                    Point p = e.GetPosition(this.Parent as UIElement);
                    TranslateTransform tf = element.RenderTransform as TranslateTransform;
                    tf.X = p.X - startPosition.X;
                    // Offsets under 200 either way snap back to 0. Exactly 0 sends
                    // CloseFileTranPop to all notices; 200 or more closes only this window.
                    if (tf.X < 200 && tf.X > 0)
                    {
                        tf.X = 0;
                    }
                    else if (tf.X < 0 && tf.X > -200)
                    {
                        tf.X = 0;
                    }
                    else if (tf.X == 0)
                    {
                        Messenger.Default.Send<CloseFileTranPop>(new CloseFileTranPop());
                    }
                    else
                    {
                        this.Close();
                    }
                }
                // Runs on every release whether or not a drag was in progress.
                isGragging = false;
                element.ReleaseMouseCapture();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Any move over the grid marks the notice as focused for the auto-close loop; the
        /// translation only moves during a drag.
        /// </summary>
        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                isFouse = true;
                UIElement element = sender as UIElement;
                if (isGragging && element != null)
                {
                    Point p = e.GetPosition(this.Parent as UIElement);
                    TranslateTransform tf = element.RenderTransform as TranslateTransform;
                    tf.X = p.X - startPosition.X;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The close image sends the same broadcast that a motionless click on the grid sends.
        /// </summary>
        private void FileClose_Click(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send<CloseFileTranPop>(new CloseFileTranPop());
        }

        /// <summary>
        /// Leaving the window lets the next five-second check close it; this also hides the close
        /// image and stops the base counter.
        /// </summary>
        private void WinMouse_leave(object sender, MouseEventArgs e)
        {
            isFouse = false;
            ImageCLoseUp.Visibility = Visibility.Collapsed;
            ConstDefine.NotifyFocused = false;
                this.StopCounter();
        }

        /// <summary>
        /// Entering marks the shared focus flag and starts the base counter; isFouse waits for a
        /// mouse move.
        /// </summary>
        private void NewFilePopName_MouseEnter(object sender, MouseEventArgs e)
        {

            ConstDefine.NotifyFocused = true;
            this.StartCounter();
        }
    }
}
