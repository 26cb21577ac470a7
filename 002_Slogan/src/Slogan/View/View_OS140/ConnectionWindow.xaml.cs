/*
 * Shows a notice window asking the user to accept or reject a pairing request from a peer device,
 * then tracks the connection through success, timeout or failure. On load it shows the peer's name
 * and image and starts a 20-second background countdown that rejects the pairing when it runs out.
 * Accepting stops that countdown, calls the native accept API and starts a second 20-second
 * countdown. That second countdown is cut short by a ConnectOkMessage, which shows the success
 * view; if it runs out, the error view is shown instead. The success and error views close
 * themselves after 5 seconds unless the window was already closed, and closing always cancels both
 * countdowns.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using log4net;
using Slogan.Entity.ConMessage;
using Commonlib;
using Slogan.CommManager;
using Slogan.Entity.newUIMessage;

namespace Slogan.View.View_OS140
{
    [SetCornerForWindow("BorderRoot", "16", IsEnabledCorner = false)]
    public partial class ConnectionWindow : BaseWindow
    {
        protected ILog log = LogManager.GetLogger(typeof(ConnectionWindow));
        /// <summary>
        /// Holds the latest window so the constructor can close any earlier one, keeping at most
        /// one open. The Closed handler clears it.
        /// </summary>
        static ConnectionWindow Instance;
        private bool isHidden = false;
        /// <summary>
        /// Set by CloseWin and by the Closed handler. The 5-second auto-close task reads it so it
        /// does not try to close a window that has already gone.
        /// </summary>
        bool manualClosed = false;
        /// <summary>
        /// Cancels the 20-second accept/reject countdown. It is created in the Loaded handler, so
        /// it stays null until the window has loaded.
        /// </summary>
        System.Threading.CancellationTokenSource cts = null;
        /// <summary>
        /// Cancels the 20-second connecting countdown started by AcceptPair. It stays null until
        /// the user accepts.
        /// </summary>
        System.Threading.CancellationTokenSource ctsConnecting = null;

        public ConnectionWindow()
        {
            InitializeComponent();
            this.Loaded += ConnectionWindow_Loaded;
            this.Unloaded += ConnectionWindow_Unloaded;
            Closed += ConnectionWindow_Closed;

            // Registered here rather than in Loaded, unlike the other messages. The Unloaded
            // handler removes every registration for this window.
            Messenger.Default.Register<ConnectOkMessage>(this, ConnectOkAct);
            ThisLevel = NotifyLevel.PHONECALL;
            // Closing the earlier window runs its Closed handler, which also sets Instance to
            // null, before this window takes the slot.
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
            Instance = this;
        }

        private void ConnectionWindow_Closed(object sender, EventArgs e)
        {
            if (cts != null)
            {
                // The using block disposes each token source right after cancelling it. A
                // background countdown then wakes to a cancelled token and returns without
                // touching the closed window.
                using (cts)
                {
                    cts.Cancel();
                }
            }
            if (ctsConnecting != null)
            {
                using (ctsConnecting)
                {
                    ctsConnecting.Cancel();
                }
            }
            Instance = null;
            manualClosed = true;
        }

        private ICommand _rightBtnCommand;
        /// <summary>
        /// This and the following properties raise NotifyPropertyChanged so the XAML bindings pick
        /// up each new state. A state change replaces the texts and commands instead of toggling
        /// flags.
        /// </summary>
        public ICommand RightBtnCommand
        {
            get { return _rightBtnCommand; }
            set { _rightBtnCommand = value; NotifyPropertyChanged("RightBtnCommand"); }
        }

        private ICommand _leftBtnCommand;
        public ICommand LeftBtnCommand
        {
            get { return _leftBtnCommand; }
            set { _leftBtnCommand = value; NotifyPropertyChanged("LeftBtnCommand"); }
        }

        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get { return _closeCommand; }
            set { _closeCommand = value; NotifyPropertyChanged("CloseCommand"); }
        }

        private object _iconImage;
        public object IconImage
        {
            get { return _iconImage; }
            set { _iconImage = value; NotifyPropertyChanged("IconImage"); }
        }

        private string _tipContent;
        public string TipContent
        {
            get { return _tipContent; }
            set { _tipContent = value; NotifyPropertyChanged("TipContent"); }
        }

        private string _txtBtnLeft;
        public string TxtBtnLeft
        {
            get { return _txtBtnLeft; }
            set { _txtBtnLeft = value; NotifyPropertyChanged("TxtBtnLeft"); }
        }

        private string _txtBtnRight;
        public string TxtBtnRight
        {
            get { return _txtBtnRight; }
            set { _txtBtnRight = value; NotifyPropertyChanged("TxtBtnRight"); }
        }


        /// <summary>
        /// Handles a successful connection. Cancelling ctsConnecting stops the connecting countdown
        /// so it does not switch to the error view afterwards.
        /// </summary>
        private void ConnectOkAct(ConnectOkMessage obj)
        {
            ctsConnecting.Cancel();

            TipContent = LANBETECMethod.GetLanguageText("OS140_0015");
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS140_0016");
            RightBtnCommand = new RelayCommand(CloseWin);
            // Clearing the left text and command leaves the right button as the only action, and
            // it closes the window.
            TxtBtnLeft = null;
            LeftBtnCommand = null;
            NoticeManager.Instance.DirectShowNotice(this);
            DataReportHelper.ReportE018(1, 1);
            StartAutoClose();
        }

        /// <summary>
        /// Removes all Messenger registrations held by this window, covering both the constructor's
        /// and the Loaded handler's.
        /// </summary>
        private void ConnectionWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Waits 5 seconds on a pool thread. Unless the window was closed in the meantime, it asks
        /// NoticeManager to close the notice, and CloseWin then runs in that callback.
        /// </summary>
        void StartAutoClose()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(5000);
                if (!manualClosed)
                {
                    NoticeManager.Instance.DirectCloseNotice(this, () =>
                    {
                        CloseWin();
                    });
                }
            });
        }

        /// <summary>
        /// Builds the first view: the image is chosen from the peer device type and the current
        /// theme, and the tip names the peer device.
        /// </summary>
        private void ConnectionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var phoneImagePic = ConstDefine.GetPhoneImageNameByType();
            log.Debug("phoneImagePic:" + phoneImagePic + ",phone type:" + ConstDefine.oafPeerDevType);
            IconImage = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/Static/res/{AppConfigDefined.ThemeName}images/newUI/Phoneimage/{phoneImagePic}.png"));
            // Shows 20 at once so the label matches the countdown's starting value before its
            // thread sets it.
            TxtBtnLeft = string.Format(LANBETECMethod.GetLanguageText("OS140_0011"), 20);
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS140_0012");
            TipContent = string.Format(LANBETECMethod.GetLanguageText("OS140_0010"), ConstDefine.oafPeerDevName);

            LeftBtnCommand = new RelayCommand(RejectPair);
            RightBtnCommand = new RelayCommand(AcceptPair);

            cts = new System.Threading.CancellationTokenSource();
            StartCountdown(cts.Token);

            // Both registrations close the window through the dispatcher, because the message may
            // arrive on a non-UI thread.
            Messenger.Default.Register<CancelBleConnectMessage>(sender, ConnectCanceled);
            Messenger.Default.Register<string>(this, "CloseNoticeMsg", BreakCloseWin);
            NoticeManager.Instance.DirectShowNotice(this);
        }

        private void BreakCloseWin(string key)
        {
            // Only the "Notice_All" key closes this window; any other key sent with the
            // "CloseNoticeMsg" token is ignored.
            if (key == "Notice_All")
            {
                this.Dispatcher.Invoke(() => CloseWin());
            }
        }

        private void ConnectCanceled(CancelBleConnectMessage obj)
        {
            this.Dispatcher.Invoke(() => CloseWin());
        }

        /// <summary>
        /// Runs on a background thread so it cannot keep the process alive. With maxSec starting at
        /// 20, the label reads 20, 19 … 1, one per second. After about 20 seconds the loop ends,
        /// the pairing is rejected, OAFPairType is reset to -1 and the window closes.
        /// </summary>
        private void StartCountdown(System.Threading.CancellationToken token)
        {
            new System.Threading.Thread(() =>
            {
                int maxSec = 20;
                while (maxSec > 0)
                {
                    Dispatcher.Invoke(() => TxtBtnLeft = string.Format(LANBETECMethod.GetLanguageText("OS140_0011"), maxSec));
                    // The token is checked both before and after each sleep, so a cancel from
                    // AcceptPair, RejectPair or Closed stops the thread within one loop pass.
                    if (token.IsCancellationRequested) return;
                    System.Threading.Thread.Sleep(1000);
                    if (token.IsCancellationRequested) return;
                    maxSec--;
                }
                LoadDll.GetInstance().CS_API_ONet_RejectONetPair();
                ConstDefine.OAFPairType = -1;
                Dispatcher.Invoke(() => Close());
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// The commands are nulled first so a second click cannot fire while the view changes.
        /// Cancelling cts keeps the first countdown from rejecting the pairing the user just
        /// accepted.
        /// </summary>
        private void AcceptPair()
        {
            log.Info("button click accept connect");
            RightBtnCommand = null;
            LeftBtnCommand = null;
            cts.Cancel();
            LoadDll.GetInstance().CS_API_ONet_AcceptONetPair();

            TxtBtnLeft = null;
            TipContent = string.Format(LANBETECMethod.GetLanguageText("OS140_0013"), ConstDefine.oafPeerDevName);
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS140_0014");
            // The right button now only hides the notice; the window stays alive and keeps waiting
            // for ConnectOkMessage.
            RightBtnCommand = new RelayCommand(HideWindow);

            ctsConnecting = new System.Threading.CancellationTokenSource();
            StartConnectingCountdown(ctsConnecting.Token);
        }

        private void HideWindow()
        {
            NoticeManager.Instance.DirectCloseNotice(this);
            isHidden = true;
        }

        /// <summary>
        /// Same 20-second shape as StartCountdown but it never updates the label. When it runs out
        /// it reports the outcome, resets OAFPairType to -1 and shows the error view on the UI
        /// thread.
        /// </summary>
        private void StartConnectingCountdown(System.Threading.CancellationToken token)
        {
            new System.Threading.Thread(() =>
            {
                int maxSec = 20;
                while (maxSec > 0)
                {
                    if (token.IsCancellationRequested) return;
                    System.Threading.Thread.Sleep(1000);
                    if (token.IsCancellationRequested) return;
                    maxSec--;
                }
                // ReportE018 takes different arguments per outcome: (1,1) on success, (1,0) here
                // on timeout and (0,0) on rejection.
                DataReportHelper.ReportE018(1, 0);
                ConstDefine.OAFPairType = -1;
                Dispatcher.Invoke(() => GotoError());
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Swaps in the failure icon from resources and offers two choices: the right button opens
        /// the QR flow, the left button closes. It re-shows the notice because the user may have
        /// hidden it, then starts the 5-second auto-close.
        /// </summary>
        private void GotoError()
        {
            IconImage = (System.Windows.Media.DrawingImage)FindResource("Connect_Fail");
            TipContent = LANBETECMethod.GetLanguageText("OS140_0017");
            TxtBtnRight = LANBETECMethod.GetLanguageText("OS140_0019");
            RightBtnCommand = new RelayCommand(GotoQR);
            TxtBtnLeft = LANBETECMethod.GetLanguageText("OS140_0018");
            NoticeManager.Instance.DirectShowNotice(this);
            LeftBtnCommand = new RelayCommand(CloseWin);
            StartAutoClose();
        }

        private void GotoQR()
        {
            // Sends ShowQRMessage before closing so whatever handles the QR view can take over.
            Messenger.Default.Send(new ShowQRMessage());
            CloseWin();
        }

        /// <summary>
        /// Sets manualClosed before Close so a pending auto-close task sees the window as already
        /// closed.
        /// </summary>
        private void CloseWin()
        {
            manualClosed = true;
            Close();
        }

        private void CancelConnect()
        {
            RightBtnCommand = null;
            LeftBtnCommand = null;
            LoadDll.GetInstance().CS_API_CancelBleConn();
            LoadDll.GetInstance().CS_API_ONet_StopAdvertise(0, ConstDefine.PairType, SystemInfoes.GetHostName(), false, 0);
            LoadDll.GetInstance().StopAcceptOAFAccessory("0.0.0.0", 2);
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(3000);
                LoadDll.GetInstance().StartSenselessAdvertise();
            });
            DataReportHelper.ReportE018(0, 0);
            Close();
        }

        /// <summary>
        /// Stops the countdown, then rejects through the native API and resets OAFPairType to -1.
        /// These are the same steps the countdown takes when it runs out, plus a rejection report.
        /// </summary>
        private void RejectPair()
        {
            log.Info("button click reject connect");
            RightBtnCommand = null;
            LeftBtnCommand = null;
            cts.Cancel();
            LoadDll.GetInstance().CS_API_ONet_RejectONetPair();
            ConstDefine.OAFPairType = -1;
            DataReportHelper.ReportE018(0, 0);
            Close();
        }
    }
}
