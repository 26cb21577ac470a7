/*
 * Displays a verification code taken from a MsgCheckCode together with its SMS text, a title and
 * an app name. The constructor fills the bound properties, hooks the load and unload handlers and
 * sends usage reports. On Loaded the window subscribes to close broadcasts, loads a language
 * string and shows itself through NoticeManager. It also starts a background timer that closes the
 * window after five seconds unless the mouse is over it. The copy button puts the code on the
 * clipboard in the background, with retries, and closes the window straight away. Every close goes
 * through the keyed CloseWindow.
 */
using log4net;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using Slogan.Model.Notice;
using GalaSoft.MvvmLight.Messaging;
using Commonlib;
using System.Threading;
using System.Threading.Tasks;

namespace Slogan.View.View_OS13._1
{
    [SetCornerForWindow("bdRoot", "10", IsEnabledCorner = false)]
    /// <summary>
    /// NoticeWin_Verification.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeWin_Verification : BaseWindow
    {
        private ILog log = LogManager.GetLogger(typeof(NoticeWin_Verification));

        /// <summary>
        /// Named after the language key it is filled from in LoadText.
        /// </summary>
        private String _OS130OSHARESTRING_0128;
        public String OS130OSHARESTRING_0128
        {
            get
            {
                return _OS130OSHARESTRING_0128;
            }
            set
            {
                _OS130OSHARESTRING_0128 = value;
                NotifyPropertyChanged("OS130OSHARESTRING_0128");
            }
        }

        private String message_Title;
        public String Message_Title
        {
            get
            {
                return message_Title;
            }
            set
            {
                message_Title = value;
                NotifyPropertyChanged("Message_Title");
            }
        }
        private String verification_Code;
        public String Verification_Code
        {
            get
            {
                return verification_Code;
            }
            set
            {
                verification_Code = value;
                NotifyPropertyChanged("Verification_Code");
            }
        }

        private String app_Name;
        public String App_Name
        {
            get
            {
                return app_Name;
            }
            set
            {
                app_Name = value;
                NotifyPropertyChanged("App_Name");
            }
        }

        private String sms_Content;
        public String Sms_Content
        {
            get
            {
                return sms_Content;
            }
            set
            {
                sms_Content = value;
                NotifyPropertyChanged("Sms_Content");
            }
        }

        public NoticeWin_Verification(MsgCheckCode param)
        {
            InitializeComponent();

            // A null param leaves all displayed texts null.
            if (param != null)
            {
                Verification_Code = param.verification_code;
                Sms_Content = param.sms_content;
                Message_Title = param.message_title;
                // A null or empty app_name is replaced by a localized default text.
                if (!String.IsNullOrEmpty(param.app_name))
                {
                    App_Name = param.app_name;
                }
                else
                {
                    App_Name = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0178");
                }
            }

            Loaded += new RoutedEventHandler(CheckCodeWin_Loaded);
            Unloaded += NoticeWin_Verification_Unloaded;
            // Reported in the constructor, so these run once for each window created, even if it
            // never loads.
            DataReportHelper.ReportS003(2);
            DataReportHelper.ReportS008();
        }

        private void CheckCodeWin_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<String>(this, "CloseNoticeMsg", CloseWindow);

            this.LoadText();

            NoticeManager.Instance.DirectShowNotice(this);

            // Example: if the pointer is over the window at 5 s and leaves at 7.5 s, the checks at
            // 5, 6 and 7 s return true, the check at 8 s returns false, and the window closes at
            // about 8 s.
            Task.Run(() =>
            {
                Thread.Sleep(5000);
                // IsMouseOver is read through the Dispatcher because this loop runs on a pool
                // thread.
                while (this.Dispatcher.Invoke(new Func<bool>(() => this.IsMouseOver)))
                {
                    Thread.Sleep(1000);
                }
                // Called from the background thread; CloseWindow moves the close onto the UI
                // thread itself.
                CloseWindow("Notice_Verification");
            });
        }

        /// <summary>
        /// 窗口关闭后解除注册信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoticeWin_Verification_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every Messenger registration held by this instance.
            Messenger.Default.Unregister(this);
        }

        //加载文本
        private void LoadText()
        {
            // Any lookup error is ignored, leaving the property unchanged.
            try
            {
                OS130OSHARESTRING_0128 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0128");
            }
            catch (Exception)
            {

            }
        }

        private void CloseWin_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWindow("Notice_Verification");
        }

        private void Btn_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With an empty code nothing is copied, but the window still reports and closes.
                if (!String.IsNullOrEmpty(Verification_Code))
                {
                    // The copy runs in the background on the application dispatcher, so it can
                    // finish after this window has closed.
                    Task.Run(() =>
                    {
                        int retry_count = 0;
                        // At most five attempts one second apart. If all of them fail, the copy is
                        // dropped and only the log remains.
                        while (retry_count < 5)
                        {
                            try
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(
                                    new Action(() =>
                                    {
                                        // The arguments keep the data after the application exits
                                        // and let the clipboard call itself retry 10 times at 100
                                        // ms.
                                        System.Windows.Forms.Clipboard.SetDataObject(Verification_Code, true, 10, 100);
                                    }));
                                break;
                            }
                            catch (Exception ex)
                            {
                                retry_count++;
                                log.Debug("Btn_Copy_Click.Set Clipboard exception and retry:" + ex.Message);
                                Thread.Sleep(1000);
                            }
                        }
                    });
                }

                // Reported and closed at once, without waiting for the copy to succeed.
                DataReportHelper.ReportS009();
                this.CloseWindow("Notice_Verification");
            }
            catch (Exception exception)
            {
                log.Debug("NoticeWin_Verification.Btn_Copy_Click:" + exception.Message);
            }
        }

        private void CloseWindow(string key)
        {
            try
            {
                // Accepts only the broadcast key and this window's own key.
                if (key != "Notice_All" && key != "Notice_Verification") return;
                // Invoke blocks the caller, including the auto-close task, until the close request
                // has run on the UI thread.
                this.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        // Close is passed to NoticeManager as a callback instead of being called
                        // directly.
                        NoticeManager.Instance.DirectCloseNotice(this, new Action(() =>
                        {
                            if (this == null) return;
                            this.Close();
                        }));
                    })
                );
            }
            catch (Exception exception)
            {
                log.Debug("NoticeWin_Verification.CloseWindow:" + exception.Message);
            }
        }
    }
}
