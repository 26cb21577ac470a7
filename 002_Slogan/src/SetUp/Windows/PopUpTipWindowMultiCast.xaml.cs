/*
 * Shows a modal prompt, used when two sub portrait windows are already open, that asks the user
 * which one to close before a new one opens. On load it takes the two windows from the shared
 * ConstDefine list, orders them by open time, registers for several messenger messages and forces
 * itself to the foreground as topmost. Confirming closes the selected window, and a background
 * poll on ConstDefine.IsCloseDone then sends an OpenNewWindowMessage back to this dialog, which
 * closes it with true. Cancelling, app exceptions, peer disconnects, launcher notices and
 * sub-window close notices all close it with false.
 */
using Commonlib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan;
using Slogan.Entity.Message;
using Slogan.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SetUp.Windows
{
    /// <summary>
    /// PopUpTipWindowMultiCast.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class PopUpTipWindowMultiCast :BaseWindow
    {
        /// <summary>
        /// 日志
        /// </summary>
        protected ILog log = LogManager.GetLogger(typeof(PopUpTipWindowMultiCast));
        private string _Lab_Tip;
        public string Lab_Tip
        {
            get
            {
                return _Lab_Tip;
            }
            set
            {
                _Lab_Tip = value;
                NotifyPropertyChanged("Lab_Tip");
            }
        }

        //提示语
        private string _Txt_Str1;
        public string Txt_Str1
        {
            get
            {
                return _Txt_Str1;
            }
            set
            {
                _Txt_Str1 = value;
                NotifyPropertyChanged("Txt_Str1");
            }
        }

        //按钮文字
        private string _Btn_Str1;
        public string Btn_Str1
        {
            get
            {
                return _Btn_Str1;
            }
            set
            {
                _Btn_Str1 = value;
                NotifyPropertyChanged("Btn_Str1");
            }
        }

        private string _Btn_Str2;
        public string Btn_Str2
        {
            get
            {
                return _Btn_Str2;
            }
            set
            {
                _Btn_Str2 = value;
                NotifyPropertyChanged("Btn_Str2");
            }
        }

        SubPortraitWindow subWinFirst = null;
        public SubPortraitWindow SubWinFirst
        {
            get
            {
                return this.subWinFirst;
            }
            set
            {
                this.subWinFirst = value;
                this.NotifyPropertyChanged("SubWinFirst");
            }
        }
        SubPortraitWindow subWinSecond = null;
        public SubPortraitWindow SubWinSecond
        {
            get
            {
                return this.subWinSecond;
            }
            set
            {
                this.subWinSecond = value;
                this.NotifyPropertyChanged("SubWinSecond");
            }
        }

        List<SubPortraitWindow> subWindowList = null;
        /// <summary>
        /// 构造方法
        /// </summary>
        public PopUpTipWindowMultiCast()
        {
            InitializeComponent();

            Lab_Tip = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0100");
            Txt_Str1 = LANBETECMethod.GetLanguageText("OS121NEWSTRING_0101");

            Btn_Str1 = LANBETECMethod.GetLanguageText("BUTTON_2");
            Btn_Str2 = LANBETECMethod.GetLanguageText("NewCloseWindow_05");

            Loaded += PopUpWindow_Loaded;
            Unloaded += PopUpWindow_Unloaded;
            Closed += PopUpTipWindow_Closed;
        }

        /// <summary>
        /// Makes a close without an explicit choice read as false rather than null to the caller.
        /// </summary>
        private void PopUpTipWindow_Closed(object sender, EventArgs e)
        {
            //默认状态设置为False
            if (DialogResult == null)
            {
                DialogResult = false;
            }
        }
        /// <summary>
        /// Fills SubWinFirst and SubWinSecond only when the shared list holds exactly two windows;
        /// any other count leaves both null. Any exception, such as a null list, is logged and not
        /// rethrown.
        /// </summary>
        private void InitInfo()
        {
            try
            {
                subWindowList = ConstDefine.subPortraitWindowslist;
                if (subWindowList.Count == 2)
                {
                    // The smaller OpenTime becomes the first window: with [0] opened at 10 and [1]
                    // at 5, First is [1] and Second is [0]. On a tie First is [0] and Second is
                    // [1], so the two never point at the same window.
                    this.SubWinFirst = subWindowList[0].OpenTime > subWindowList[1].OpenTime ? subWindowList[1] : subWindowList[0];
                    this.SubWinSecond = subWindowList[0].OpenTime > subWindowList[1].OpenTime ? subWindowList[0] : subWindowList[1];
                }
            }
            catch (Exception ex)
            {
                log.Error("多开提示窗口获取已打开窗口失败："+ex.ToString());
            }
        }

       
        /// <summary>
        /// 根据资源获取路径
        /// </summary>
        /// <param name="imageSource"></param>
        /// <returns></returns>
        private string GetImagePath(ImageSource imageSource)
        {
            var btmSource = imageSource as BitmapImage;
            if (btmSource != null)
            {
                var fileStream = btmSource.StreamSource as System.IO.FileStream;
                if (fileStream != null)
                {
                    return fileStream.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops every messenger registration made in the Loaded handler, so this closed dialog
        /// stops receiving messages. If a worker thread is held in t it is aborted, and any
        /// exception from the abort is ignored.
        /// </summary>
        private void PopUpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
            if (t != null) {
                try {
                    t.Abort();
                } catch {

                }
            }
            
        }


        private void PopUpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Activated += PopUpTipWindowMultiCast_Activated;
            Messenger.Default.Register<CloseSubDiplayIdWindow>(this, CloseSubWindow);
            Messenger.Default.Register<TipShowSrcIconMessage>(this, this.IsOnLauncher);
            Messenger.Default.Register<DisconnectOAFPeerMessage>(this, this.DisconnectOAFPeer);
            Messenger.Default.Register<AppExceptionMessage>(this, this.AppException);
            Messenger.Default.Register<OpenNewWindowMessage>(this, this.OpenNewWindowAct);

            this.InitInfo();


            // Reads the window long at index -20, ORs in flag 0x80 and writes it back, so bits
            // already set are kept.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            SetWindowLong(handle, -20, GetWindowLong(handle, -20) | 0x00000080);
            SetForegroundWindow(handle);

            //设置为最上端
            Topmost = false;
            Topmost = true;
        }

        /// <summary>
        /// Repeats the foreground and topmost steps from the Loaded handler each time the window is
        /// activated, so it stays on top after losing focus.
        /// </summary>
        private void PopUpTipWindowMultiCast_Activated(object sender, EventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            SetWindowLong(handle, -20, GetWindowLong(handle, -20) | 0x00000080);
            SetForegroundWindow(handle);

            //设置为最上端
            Topmost = false;
            Topmost = true;
        }

        /// <summary>
        /// Queued to the UI thread without waiting. It only acts while a confirm started by
        /// btn2_Click is pending, so an OpenNewWindowMessage sent at any other time is ignored. It
        /// resets IsCloseDone and closes with true.
        /// </summary>
        private void OpenNewWindowAct(OpenNewWindowMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ClickButtonWaitting)
                {
                    try
                    {
                        ConstDefine.IsCloseDone = false;
                        this.DialogResult = true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }

            }));
        }
        /// <summary>
        /// Runs synchronously on the UI thread because the message may arrive on another thread.
        /// The Func's return value is not used.
        /// </summary>
        private void AppException(AppExceptionMessage obj)
        {
            this.Dispatcher.Invoke(new Func<bool?>(() =>
            {
                this.DialogResult = false;
                return false;
            }));
        }

        private void DisconnectOAFPeer(DisconnectOAFPeerMessage obj)
        {
            this.Dispatcher.Invoke(new Func<bool?>(() =>
            {
                this.DialogResult = false;
                return false;
            }));
        }

        /// <summary>
        /// Closes with false, so the caller opens nothing.
        /// </summary>
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        //取消操作
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging works only in the top 53 pixels: a press at Y=60 is ignored, while one at
            // Y=40 moves the window.
            int titleHeight = 53;
            if (e.GetPosition(this).Y > titleHeight) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        Thread t = null;
        /// <summary>
        /// Set by btn2_Click before the chosen window is closed. CloseSubWindow checks it, and
        /// OpenNewWindowAct requires it.
        /// </summary>
        bool ClickButtonWaitting = false;
        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SubPortraitWindow winTmp;
                // Checked radio 1 picks the earlier-opened window, otherwise the later one. If
                // InitInfo found no pair, winTmp is null and the exception is logged below.
                winTmp = this.rbtnMultiCast1.IsChecked == true ? this.SubWinFirst : this.SubWinSecond;
                // Raised before the close so that a CloseSubDiplayIdWindow arriving meanwhile no
                // longer closes this dialog with false.
                ClickButtonWaitting = true;
                ConstDefine.IsCloseDone = false;
                winTmp.CloseWithSendCmd(()=>
                {
                    Task.Run(() =>
                    {
                        try
                        {
                            // Polls every 30 ms for at most 50 rounds, about 1.5 s.
                            // OpenNewWindowMessage is then sent whether or not IsCloseDone became
                            // true, so the dialog still closes if the close never reports done.
                            int to = 0;
                            while (ConstDefine.IsCloseDone == false && to < 50)
                            {
                                to++;
                                Thread.Sleep(30);
                            }
                            Messenger.Default.Send(new OpenNewWindowMessage());
                        }
                        catch
                        {

                        }
                    });
                });
            }
            catch (Exception ex)
            {
                log.Error("多开提示窗口关闭已打开窗口失败：" + ex.ToString());
            }
        }
        #region 方法
        private void IsOnLauncher(TipShowSrcIconMessage obj)
        {
            this.Dispatcher.Invoke(new Func<bool?>(() =>
            {
                this.DialogResult = false;
                return false;
            }));
        }

        /// <summary>
        /// A sub-window closing closes this dialog with false, unless the close was started here by
        /// btn2_Click.
        /// </summary>
        private void CloseSubWindow(CloseSubDiplayIdWindow o)
        {
            if (!ClickButtonWaitting)
            {
                log.Debug(this.GetType().Name + "收到CloseSubDiplayIdWindow");
                this.Dispatcher.Invoke(new Func<bool?>(() =>
                {
                    this.DialogResult = false;
                    return false;
                }));
            }
        }
        #endregion


        /// <summary>
        /// Brings the dialog to the foreground on load and on activation.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        extern static int SetForegroundWindow(IntPtr handler);

    }
}
