/*
 * Shows a corner popup that handles files sent from a phone: it offers each incoming transfer for
 * acceptance, tracks progress, and reports success, failure or cancellation. Transfer events
 * arrive through the three callback interfaces, which the constructor and the Loaded handler
 * register with the client managers. Each event rewrites the bound text, button and progress
 * properties and swaps the RelayCommands behind the two buttons. onReceiveFile blocks its caller
 * on a ManualResetEvent until ConfirmRecv, CancelRecv or onReceiveFileFail releases it, and
 * acceptance starts a 50 ms timer that polls the socket client's byte count. The flags
 * onReceiving, hasDeal, isCanceled, waitConfirmContinueOrCancelRecv and hasCloseConnect, together
 * with the shared ConstDefine.OShareIsReceiving and OvmConstant.bTransfering, decide which later
 * callbacks still act, and CloseConnection tears the link down only once until hasCloseConnect is
 * cleared again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Commonlib;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using ovmWebSocketService;
using Slogan.Entity.Message;
using OShare_WPF;
using System.Windows.Controls;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// OShareReceiverWindow.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("BorderRoot", "16", IsEnabledCorner = false)]
    public partial class OShareReceiverWindow : BaseWindow, WebSocketClientHandler.IOShareReceiveFileCallback2, WebSocketClient.IOShareReceiveFileCallback4, IOShareReceiveFileCallback
    {
        private const string TAG = "OShareReceiverWindow：";
        /// <summary>
        /// Folder opened by OpenDirectory; the Loaded handler may replace it and creates it if it
        /// is absent.
        /// </summary>
        private string receiveFilePath = @"D:\receiver";
        /// <summary>
        /// Gaps in pixels between the popup and the right and bottom edges of the work area, used
        /// both at load and as the end point of the slide-in.
        /// </summary>
        private int offsetH = 24;
        private int offsetV = 18;

        protected ILog log = LogManager.GetLogger(typeof(OShareReceiverWindow));

        private object _tumbnailPath;

        /// <summary>
        /// True once the user has answered the current offer through ConfirmRecv or CancelRecv.
        /// CancelRecv uses it to choose between cancelling a running task and refusing through
        /// OperateRet, and CloseWindow clears it so that BeginCloseAnimation always takes its
        /// closing branch.
        /// </summary>
        private bool hasDeal = false;

        /// <summary>
        /// Task id from the latest offer, passed to onCancel when a transfer that was already
        /// accepted is cancelled.
        /// </summary>
        private string currentTaskId;

        /// <summary>
        /// Byte count announced by onReceiveFile; it is the divisor of every percentage shown.
        /// </summary>
        private long totalSize;
        /// <summary>
        /// Sum of the deltas from onReceiveFileProgress; reset on accept and on success.
        /// </summary>
        private long receivedSize;

        /// <summary>
        /// The command and text properties below are plain notifying properties for the XAML
        /// bindings; the flow methods replace the commands to change what each button does.
        /// </summary>
        private ICommand _rightBtnCommand;
        public ICommand RightBtnCommand
        {
            get
            {
                return _rightBtnCommand;
            }
            set
            {
                _rightBtnCommand = value;
                NotifyPropertyChanged("RightBtnCommand");
            }
        }
        /// <summary>
        /// Blocks the thread that delivered onReceiveFile until the user decides or the transfer
        /// fails; ConfirmRecv, CancelRecv and onReceiveFileFail set it.
        /// </summary>
        private ManualResetEvent mre;

        /// <summary>
        /// True from acceptance, or from the first counted progress event, until CloseConnection,
        /// onReceiveFileError or onReceiveFileFail. New offers and conflict prompts are turned away
        /// while it is set, and the poll timer stops itself once it is false.
        /// </summary>
        private bool onReceiving;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the bound properties are
        /// set off the UI thread on every tick.
        /// </summary>
        private System.Timers.Timer progressTimer = null;

        /// <summary>
        /// Device id of the pending conflict prompt, set by onRecvP2PConflict and cleared when the
        /// user refuses.
        /// </summary>
        private string confirmedDeviceId;
        /// <summary>
        /// Set while the cancel confirmation is shown; onReceiveFileProgress ignores progress while
        /// it is true.
        /// </summary>
        private bool waitConfirmContinueOrCancelRecv = false;

        private ICommand _leftBtnCommand;
        public ICommand LeftBtnCommand
        {
            get
            {
                return _leftBtnCommand;
            }
            set
            {
                _leftBtnCommand = value;
                NotifyPropertyChanged("LeftBtnCommand");
            }
        }

        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
            set
            {
                _closeCommand = value;
                NotifyPropertyChanged("CloseCommand");
            }
        }

        public object TumbnailPath
        {
            get
            {
                return _tumbnailPath;
            }

            set
            {
                _tumbnailPath = value;
                NotifyPropertyChanged("TumbnailPath");
            }
        }

        private string _tipContent;
        public string TipContent
        {
            get
            {
                return _tipContent;
            }

            set
            {
                _tipContent = value;
                NotifyPropertyChanged("TipContent");
            }
        }

        private string _txtBtnLeft;
        public string TxtBtnLeft
        {
            get
            {
                return _txtBtnLeft;
            }

            set
            {
                _txtBtnLeft = value;
                NotifyPropertyChanged("TxtBtnLeft");
            }
        }

        private string _txtBtnRight;
        public string TxtBtnRight
        {
            get
            {
                return _txtBtnRight;
            }

            set
            {
                _txtBtnRight = value;
                NotifyPropertyChanged("TxtBtnRight");
            }
        }

        private string _txtProgress;
        public string TxtProgress
        {
            get
            {
                return _txtProgress;
            }

            set
            {
                _txtProgress = value;
                NotifyPropertyChanged("TxtProgress");
            }
        }


        private double _progressValue;
        public double ProgressValue
        {
            get
            {
                return _progressValue;
            }

            set
            {
                _progressValue = value;
                NotifyPropertyChanged("ProgressValue");
            }
        }

        private double _progressbarvalue;
        public double ProgressBarValue
        {
            get
            {
                return _progressbarvalue;
            }

            set
            {
                _progressbarvalue = value;
                NotifyPropertyChanged("ProgressBarValue");
            }
        }

        private Visibility _progressBarVisibility;
        public Visibility ProgressBarVisibility
        {
            get
            {
                return _progressBarVisibility;
            }

            set
            {
                _progressBarVisibility = value;
                NotifyPropertyChanged("ProgressBarVisibility");
            }
        }


        /// <summary>
        /// Set by CancelRecv so that later progress events are ignored; reset on accept, on
        /// continue, on success and on failure.
        /// </summary>
        private bool isCanceled;
        /// <summary>
        /// Static slot that registerReceiveCallback fills.
        /// </summary>
        private static IOShareReceiveFileCallback oShareReceiveFileCallback;

        public OShareReceiverWindow()
        {
            this.InitializeComponent();
            this.Loaded += OShareReceiverWindow_Loaded;


            // Registration with OShareClientManager happens at construction, while the socket
            // client callbacks are registered only once the window has loaded.
            OShareClientManager.getInstance().registerIOShareReceFileCallback(this);

            progressTimer = new System.Timers.Timer();
            progressTimer.Interval = 50;
            progressTimer.Elapsed += ProgressTimer_Elapsed;
        }

        /// <summary>
        /// Each tick pushes the socket client's running byte count to the UI while a receive is
        /// active. The first tick after onReceiving turns false stops the timer, so the end paths
        /// that only clear the flag still stop it.
        /// </summary>
        private void ProgressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (onReceiving)
            {
                onReceiveProgress(WebSocketClient.getInstance().mTempFileSize);
            }
            else
            {
                log.Debug("stop receive timer");
                progressTimer.Stop();
            }
        }

        /// <summary>
        /// Message id of the most recent offer, stored even when that offer is turned away as busy.
        /// </summary>
        private int msgID = -1;

        //on pc receive side
        private void onReceiveProgress(long mTempFileSize)
        {
            // Percentage of the announced total: 5,242,880 of 10,485,760 bytes gives 50 and the
            // text "5.0 MB / 10.0 MB". The product is a double, so a zero total gives NaN or
            // infinity rather than an exception.
            ProgressValue = mTempFileSize * 100.0 / totalSize;
            TxtProgress = GetSizeText(mTempFileSize) + " / " + GetSizeText(totalSize);
        }

        private void OShareReceiverWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window stays loaded but hidden until an offer or a conflict needs it. The
            // position uses BorderRoot's measured size, so the popup rests just inside the
            // bottom-right corner of the work area.
            this.Visibility = Visibility.Hidden;
            Top = SystemParameters.WorkArea.Bottom - BorderRoot.ActualHeight - offsetV;
            Left = SystemParameters.WorkArea.Right - BorderRoot.ActualWidth - offsetH;
            // CloseCommand is bound only after load, at the same point as the socket client
            // callbacks.
            CloseCommand = new RelayCommand(CloseWindow);
            WebSocketClientHandler.registerIOShareReceiveFileCallback(this);

            WebSocketClient.getInstance().registerIOShareReceiveFileCallback2(this);
            // Accepting a phone's connection request (ConnectRequest) stops a running receive
            // first.
            Messenger.Default.Register<Slogan.Entity.OS13Message.AbortOShareConnectionMessage>(this, msg => Dispatcher.Invoke(() =>
            {
                if (onReceiving)
                {
                    CancelRecv();
                }
            }));
            // The folder is created up front so that OpenDirectory always has a folder to open. It
            // moves to a receiver folder in the user profile when its drive is missing.
            if (!Directory.Exists(Path.GetPathRoot(receiveFilePath)))
                receiveFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "receiver");
            if (!Directory.Exists(receiveFilePath))
            {
                Directory.CreateDirectory(receiveFilePath);
            }
        }

        /// <summary>
        /// Called when a phone offers files. While a receive runs, the offer only gets a message
        /// box and the method returns at once. Otherwise the popup shows accept and refuse buttons
        /// and this thread waits on a fresh ManualResetEvent; an event left from an earlier offer
        /// is set first, so an earlier waiter is released before it is replaced.
        /// </summary>
        public void onReceiveFile(string taskId, int fileCount, long size, string tumbnailPath, string senderName, string fileType, string deviceId, int msgid)
        {
            msgID = msgid;
            log.Debug("receive event:");
            if (this.onReceiving)
            {
                System.Windows.MessageBox.Show($"{senderName}发来文件数：{fileCount}，但是正在接收文件！");
                log.Debug("receiving now; end...");
                return;
            }

            // A count of one uses the singular text; any other count uses the plural one.
            if (fileCount == 1)
            {
                TipContent = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0056"), senderName, fileCount);
            }
            else { TipContent = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0056_1"), senderName, fileCount); }


            // Before acceptance only the total size is shown, with no received part.
            TxtProgress = GetSizeText(size);
            totalSize = size;

            TxtBtnLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0062");
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0063");
            currentTaskId = taskId;

            LeftBtnCommand = new RelayCommand(ConfirmRecv);
            RightBtnCommand = new RelayCommand(CancelRecv);

            ShowWithAnimation();
            if (mre != null)
            {
                mre.Set();
            }
            // The caller stays blocked here until ConfirmRecv, CancelRecv or onReceiveFileFail
            // sets this event.
            mre = new ManualResetEvent(false);
            mre.WaitOne();
        }

        /// <summary>
        /// Maps a MIME type to a drawing resource. Blank input and unknown types give the generic
        /// icon, and the type is lower-cased first. Audio, video, image and the older Office types
        /// match by prefix, the rest exactly. For example "Image/PNG" becomes "image/png" and picks
        /// imageDrawingImage.
        /// </summary>
        private object GetTumbnail(string fileType)
        {
            if (string.IsNullOrWhiteSpace(fileType))
            {
                return FindResource("otherDrawingImage");
            }
            object ret = null;
            fileType = fileType.ToLower();

            if (fileType.StartsWith("audio/"))
            {
                ret = FindResource("musicDrawingImage");
            }
            else if (fileType.StartsWith("video/"))
            {
                ret = FindResource("videoDrawingImage");
            }
            else if (fileType.StartsWith("image/"))
            {
                ret = FindResource("imageDrawingImage");
            }
            else if (fileType.StartsWith("application/vnd.ms-excel") || fileType == "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                ret = FindResource("xlsDrawingImage");
            }
            else if (fileType.StartsWith("application/vnd.ms-word") || fileType == "application/vnd.openxmlformats-officedocument.wordprocessingml.document")
            {
                ret = FindResource("docDrawingImage");
            }
            else if (fileType.StartsWith("application/vnd.ms-powerpoint"))
            {
                ret = FindResource("pptDrawingImage");
            }
            else if (fileType == "text/plain")
            {
                ret = FindResource("txtDrawingImage");
            }
            else if (fileType == "text/html")
            {
                ret = FindResource("htmlDrawingImage");
            }
            else if (fileType == "application/epub+zip")
            {
                ret = FindResource("ebookDrawingImage");
            }
            else if (fileType == "application/zip")
            {
                ret = FindResource("zipDrawingImage");
            }
            else if (fileType == "application/vnd.android.package-archive")
            {
                ret = FindResource("apkDrawingImage");
            }
            else if (fileType == "application/java-archive")
            {
                ret = FindResource("jarDrawingImage");
            }
            else if (fileType == "text/txt")
            {
                ret = FindResource("lrcDrawingImage");
            }
            else if (fileType == "application/pdf")
            {
                ret = FindResource("pdfDrawingImage");
            }
            else if (fileType == "application/rar")
            {
                ret = FindResource("rarDrawingImage");
            }
            else if (fileType == "text/f-vcard")
            {
                ret = FindResource("vcardDrawingImage");
            }
            else if (fileType == "application/x-bittorrent")
            {
                ret = FindResource("torrentDrawingImage");
            }
            else
            {
                ret = FindResource("otherDrawingImage");
            }

            return ret;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds each reported chunk to receivedSize unless the user is confirming a cancel or has
        /// cancelled, so bytes reported during the confirmation are never counted. The first
        /// counted event switches to the receiving layout if onReceiving was still false.
        /// </summary>
        public async Task onReceiveFileProgress(int progress)
        {
            if (!waitConfirmContinueOrCancelRecv && !isCanceled)
            {
                if (!onReceiving)
                {
                    onReceiving = true;
                    ConstDefine.OShareIsReceiving = true;
                    TipContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0057");
                    TxtBtnLeft = null;
                    TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0064");
                    RightBtnCommand = new RelayCommand(ConfirmCancel);

                    ProgressBarVisibility = Visibility.Visible;
                }
                receivedSize += progress;
                ProgressValue = receivedSize * 100.0 / totalSize;
                TxtProgress = GetSizeText(receivedSize) + " / " + GetSizeText(totalSize);
            }
        }

        public void onReceiveFileSuccess()
        {
            // After CancelRecv or CloseWindow has closed the connection, one success event is
            // swallowed and the flag is cleared again. StartProgressBarTimer also clears it when a
            // transfer is accepted.
            if (hasCloseConnect)
            {
                hasCloseConnect = false;
                return;
            }

            progressTimer.Stop();
            // CloseConnection also clears onReceiving, so the poll timer stays stopped and the
            // next offer is accepted.
            CloseConnection();
            ConstDefine.OShareIsReceiving = false;
            waitConfirmContinueOrCancelRecv = false;
            isCanceled = false;
            TipContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0059");
            TxtBtnLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0066");
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");
            RightBtnCommand = new RelayCommand(ClickOk);
            LeftBtnCommand = new RelayCommand(OpenDirectory);

            TxtProgress = null;
            ProgressValue = 0;
            log.Debug("Progress Value=0");
            receivedSize = 0;

            // Visibility is set through the application dispatcher because this callback may
            // arrive on a thread other than the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() => { this.Visibility = Visibility.Visible; return this.Visibility; });
        }

        /// <summary>
        /// Acts only during a receive. It shows the given message and error code with a single OK
        /// button and clears the receiving flags. The poll timer stops on its next tick because
        /// onReceiving is now false, and the connection is not closed here.
        /// </summary>
        public void onReceiveFileError(int errCode, string message)
        {
            if (this.onReceiving == false)
            {
                return;
            }
            TipContent = message;
            TxtBtnLeft = null;
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");
            RightBtnCommand = new RelayCommand(ClickOk);
            TxtProgress = "错误码：" + errCode;
            ProgressValue = 0;
            log.Debug("Progress Value=0");
            onReceiving = false;
            ConstDefine.OShareIsReceiving = false;
            waitConfirmContinueOrCancelRecv = false;
        }

        public void onReceiveFileFail(int status)
        {
            OvmConstant.bTransfering = false;

            // Returns only when every receive and prompt flag is idle. A failure that arrives
            // during an offer, during the cancel confirmation or after a cancel is therefore still
            // reported.
            if (this.onReceiving == false && this.isCanceled != true && this.waitConfirmContinueOrCancelRecv != true && ConstDefine.OShareIsReceiving == false)
            {
                return;
            }

            onReceiving = false;
            ConstDefine.OShareIsReceiving = false;
            isCanceled = false;
            waitConfirmContinueOrCancelRecv = false;
            // Releases a thread still blocked in onReceiveFile.
            mre?.Set();

            // Statuses 1 to 4 each have their own text; any other value, including the -1 from
            // ReceiveError, uses the generic failure text.
            if (status == 1)
            {
                TipContent = "传输错误";
                TxtBtnLeft = null;
                TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");

                TxtProgress = null;
                ProgressValue = 0;
                log.Debug("Progress Value=0");
            }
            else if (status == 2)
            {
                TipContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0061");
                TxtBtnLeft = null;
                TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");

                TxtProgress = null;
                ProgressValue = 0;
                log.Debug("Progress Value=0");
            }
            else if (status == 3)
            {
                TipContent = "超时"; ;
                TxtBtnLeft = null;
                TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");

                TxtProgress = null;
                ProgressValue = 0;
                log.Debug("Progress Value=0");
            }
            else if (status == 4)
            {
                TipContent = "空间不足";
                TxtBtnLeft = null;
                TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");

                TxtProgress = null;
                ProgressValue = 0;
                log.Debug("Progress Value=0");
            }
            else
            {
                TipContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0059_1");
                TxtBtnLeft = null;
                TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");

                TxtProgress = null;
                ProgressValue = 0;
                log.Debug("Progress Value=0");
            }
            RightBtnCommand = new RelayCommand(ClickOk);

            System.Windows.Application.Current.Dispatcher.Invoke(() => { this.Visibility = Visibility.Visible; return this.Visibility; });

            // The connection is closed last; CloseConnection clearing onReceiving again does not
            // disturb the failure layout already set.
            CloseConnection();
        }

        /// <summary>
        /// Shown when a device conflict must be resolved before receiving. It is skipped during a
        /// receive; otherwise the accept and refuse buttons lead to ConfirmRecvWithConflict and
        /// RefuseRecvWithConflict, and the progress area is hidden.
        /// </summary>
        public void onRecvP2PConflict(string deviceName, string deviceId)
        {
            if (this.onReceiving)
            {
                log.Error("receiving now ... cannot receive another ");
                return;
            }
            log.Debug("enter onRecvP2PConflict");
            this.Dispatcher.Invoke(() =>
            {
                this.Visibility = Visibility.Visible;
                TipContent = string.Format(LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0091"), deviceName);
                TxtBtnLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0062");
                TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0063");
                LeftBtnCommand = new RelayCommand(ConfirmRecvWithConflict);
                confirmedDeviceId = deviceId;
                RightBtnCommand = new RelayCommand(RefuseRecvWithConflict);

                ProgressBarVisibility = Visibility.Collapsed;
                TxtProgress = null;

                ShowWithAnimation();
            });
        }

        /// <summary>
        /// Clearing hasDeal first makes BeginCloseAnimation take its closing branch. Every close
        /// button therefore slides the popup out, clears bTransfering and closes the connection.
        /// </summary>
        private void CloseWindow()
        {
            hasDeal = false;
            BeginCloseAnimation();
        }

        /// <summary>
        /// Makes CloseConnection act once. CloseConnection sets it; it is cleared when a transfer
        /// is accepted and by the success handler when that handler skips an event.
        /// </summary>
        private bool hasCloseConnect = false;

        private void Storyboard_Completed1(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Accepting a conflict disconnects the current peer first and continues on a pool thread,
        /// while the popup slides away at once.
        /// </summary>
        private void ConfirmRecvWithConflict()
        {
            log.Debug("click Recv");
            AbortP2P(ContinueGo);
            CloseAnimation();
        }

        private void ContinueGo()
        {
            log.Debug("OShareClientManager.acceptRecvConflictContinue");
            OShareClientManager.acceptRecvConflictContinue();
            log.Debug("OShareClientManager.acceptRecvConflictContinue end");
        }

        private void AbortP2P(Action action)
        {
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(new DisconnectOAFPeerMessage() { HomeOafPeerInfo = ConstDefine.CurrentpDevice });
                    log.Debug("DisconnectOAFPeerMessage send");
                    // The action runs only 500 ms after the disconnect message is sent, on this
                    // pool thread; any exception is logged and not rethrown.
                    Thread.Sleep(500);
                    action?.Invoke();
                }
                catch (Exception e)
                {
                    log.Error(e.ToString());
                }
            });
        }

        private void RefuseRecvWithConflict()
        {
            confirmedDeviceId = null;
            log.Debug("OShareClientManager.rejectRecvConflictContinue");
            OShareClientManager.rejectRecvConflictContinue();
            log.Debug("OShareClientManager.rejectRecvConflictContinue end");
            CloseWindow();
        }

        /// <summary>
        /// Accept button for an offer. The flags are set before the event is released, so the
        /// released thread already sees onReceiving as true. The layout switch and OperateRet = 1
        /// run on a pool task, and StartProgressBarTimer is not awaited.
        /// </summary>
        private void ConfirmRecv()
        {
            hasDeal = true;
            onReceiving = true;
            ConstDefine.OShareIsReceiving = true;
            receivedSize = 0;
            waitConfirmContinueOrCancelRecv = false;
            isCanceled = false;
            Task.Run(() => {
                try
                {
                    log.Debug("receive files ...");
                    ProgressBarValue = 0;
                    StartProgressBarTimer();
                    WebSocketClientHandler.OperateRet = 1;
                }
                catch { }
            });
            mre.Set();
        }

        /// <summary>
        /// Switches to the receiving layout and starts the poll timer; it has no await, so it runs
        /// synchronously. Clearing hasCloseConnect here lets the coming success or failure close
        /// the connection again.
        /// </summary>
        private async Task StartProgressBarTimer()
        {
            hasCloseConnect = false;
            ConstDefine.OShareIsReceiving = true;
            TipContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0057");
            TxtBtnLeft = null;
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0064");
            RightBtnCommand = new RelayCommand(ConfirmCancel);

            ProgressBarVisibility = Visibility.Visible;

            progressTimer.Start();
        }

        /// <summary>
        /// Replaces the cancel button with a confirm step: the right button cancels and the left
        /// one continues. The timer still updates ProgressValue, but onReceiveFileProgress ignores
        /// chunks until ContinueRecv.
        /// </summary>
        private void ConfirmCancel()
        {
            waitConfirmContinueOrCancelRecv = true;
            TipContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0060");
            TxtBtnLeft = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0067");
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0068");
            RightBtnCommand = new RelayCommand(CancelRecv);
            LeftBtnCommand = new RelayCommand(ContinueRecv);
            ProgressBarVisibility = Visibility.Collapsed;
            TxtProgress = null;
        }

        /// <summary>
        /// Used to refuse an offer, to confirm a cancel, and by the abort message. Before any
        /// answer it marks the offer handled and sets OperateRet to 2; after acceptance it asks the
        /// socket client to cancel the task. In both cases the connection is closed, the cancelled
        /// layout is shown and a waiting onReceiveFile is released.
        /// </summary>
        private void CancelRecv()
        {
            OvmConstant.bTransfering = false;
            if (hasDeal)
            {
                WebSocketClient.getInstance().onCancel(currentTaskId);
            }
            else
            {
                hasDeal = true;
                WebSocketClientHandler.OperateRet = 2;
            }
            CloseConnection();
            {
                isCanceled = true;
                TxtProgress = "";
                TipContent = "已取消接收";
                TxtBtnLeft = null;
                TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0065");
                RightBtnCommand = new RelayCommand(ClickOk);
                ProgressBarVisibility = Visibility.Collapsed;
                ProgressValue = 0;
                log.Debug("Progress Value=0");
                if (mre != null)
                {
                    mre.Set();
                }
            }
        }

        /// <summary>
        /// Starts at the primary screen's right edge and slides Left to its resting place in 0.5 s.
        /// It runs through the window dispatcher, so callbacks from other threads can call it.
        /// </summary>
        private void ShowWithAnimation()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Left = SystemParameters.PrimaryScreenWidth;
                this.Visibility = Visibility.Visible;
                DoubleAnimation left = new DoubleAnimation()
                {
                    From = Left,
                    To = SystemParameters.WorkArea.Right - BorderRoot.ActualWidth - offsetH,
                    Duration = new Duration(TimeSpan.FromSeconds(0.5)),
                    AutoReverse = false
                };


                Storyboard.SetTarget(left, this);
                Storyboard.SetTargetProperty(left, new PropertyPath("Left"));
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(left);
                storyboard.Completed += Storyboard_Completed;
                storyboard.Begin(this);


            }));
        }

        /// <summary>
        /// Clears the flags and restores the receiving layout that ConfirmCancel replaced.
        /// </summary>
        private void ContinueRecv()
        {
            waitConfirmContinueOrCancelRecv = false;
            isCanceled = false;
            TipContent = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0057");
            TxtBtnLeft = null;
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0064");
            RightBtnCommand = new RelayCommand(ConfirmCancel);
            ProgressBarVisibility = Visibility.Visible;
            TxtProgress = GetSizeText(receivedSize) + " / " + GetSizeText(totalSize);
        }

        /// <summary>
        /// Does nothing while hasDeal is set; otherwise it clears bTransfering, slides the popup
        /// out and closes the connection.
        /// </summary>
        public void BeginCloseAnimation()
        {
            if (hasDeal)
            {
            }
            else
            {
                OvmConstant.bTransfering = false;
                CloseAnimation();
                CloseConnection();
            }
        }

        /// <summary>
        /// If the download manager's bReceive holds 321, it is switched to 2, the download thread
        /// is killed and the failure path runs with status -1. Otherwise the popup closes only when
        /// the offer has not been answered.
        /// </summary>
        public void ReceiveError()
        {
            OvmConstant.bTransfering = false;
            if (HttpDownloadManager.getInstance().bReceive == 321)
            {
                HttpDownloadManager.getInstance().bReceive = 2;
                log.Debug("bReceive = OShareConstant.TRANSFER_CANCEL");
                HttpDownloadManager.getInstance().killDownloadThread();
                onReceiveFileFail(-1);
            }
            else
            {
                if (hasDeal) { return; }
                CloseAnimation();
                CloseConnection();
                log.Debug("CloseAnimation,CloseConnection");
            }
        }

        /// <summary>
        /// Slides the popup to the right screen edge in 0.3 s, after which Storyboard_Completed1
        /// hides it. Unlike ShowWithAnimation, it does not go through the dispatcher.
        /// </summary>
        private void CloseAnimation()
        {
            DoubleAnimation left = new DoubleAnimation()
            {
                From = Left,
                To = SystemParameters.PrimaryScreenWidth,
                Duration = new Duration(TimeSpan.FromSeconds(0.3)),
                AutoReverse = false
            };


            Storyboard.SetTarget(left, this);
            Storyboard.SetTargetProperty(left, new PropertyPath("Left"));
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(left);
            storyboard.Completed += Storyboard_Completed1;
            storyboard.Begin(this);
        }

        /// <summary>
        /// Guarded by hasCloseConnect, so the message context and the PC connection are closed
        /// once. It also clears onReceiving, which stops the poll timer on its next tick.
        /// </summary>
        public void CloseConnection()
        {
            log.Debug("enter CloseConnection");
            if (!hasCloseConnect)
            {
                WebSocketClient.getInstance().CloseMessageCTX();
                onReceiving = false;
                hasCloseConnect = true;

                OShareServerManager.ClosePCOVMConnect();
            }
        }

        private void ClickOk()
        {
            CloseWindow();
        }

        /// <summary>
        /// Opens the receive folder, which the Loaded handler made sure exists, then closes the
        /// popup.
        /// </summary>
        private void OpenDirectory()
        {
            Process.Start(receiveFilePath);
            CloseWindow();
        }
        /// <summary>
        /// 获取文件带单位文件大小值
        /// </summary>
        /// <param name="size">文件的长度</param>
        /// <returns>返回的带单位的文件大小值</returns>
        private string GetSizeText(long size)
        {           
            // The thresholds look decimal but the divisors are powers of 1024. For example, 999
            // gives "999 B", 1,500 gives "1 KB", 1,024,000 gives "1.0 MB" and 1,048,576,000 gives
            // "0.98 GB"; fewer decimals are shown as the value grows.
            if (size < 1000)
                return string.Format("{0} B", size.ToString("0"));
            if(size < 1024000)
                return string.Format("{0} KB", (size / (float)1024).ToString("0"));//将其转换成KB
            if(size<104857600)
                return string.Format("{0} MB", (size / (float)(1024 * 1024)).ToString("0.0"));//将其转换成MB
            if(size<1048576000)
                return string.Format("{0} MB", (size / (float)(1024 * 1024)).ToString("0"));//将其转换成MB
            if(size<10737418240)
                return string.Format("{0} GB", (size / (float)(1024 * 1024 * 1024)).ToString("0.00"));//将其转换成GB
            if(size<107374182400)
                return string.Format("{0} GB", (size / (float)(1024 * 1024 * 1024)).ToString("0.0"));//将其转换成GB
            if(size<1073741824000)
                return string.Format("{0} GB", (size / (float)(1024 * 1024 * 1024)).ToString("0"));//将其转换成GB
            return string.Format("{0} TB", (size / (float)(1024 * 1024 * 1024)).ToString("0.00"));
        }

        /// <summary>
        /// Replaces the single static callback; a later call overwrites an earlier one.
        /// </summary>
        public static void registerReceiveCallback(IOShareReceiveFileCallback rf)
        {
            oShareReceiveFileCallback = rf;
        }
    }
}
