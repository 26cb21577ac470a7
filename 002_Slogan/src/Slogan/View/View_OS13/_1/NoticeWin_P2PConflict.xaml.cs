/*
 * Shows a two-button notice for a peer-to-peer conflict and reports the user's choice back through
 * the ShowNoticeMsg passed to the constructor. Both showing and removing the window go through
 * NoticeManager. Loaded hands the window to DirectShowNotice. CloseWindow hands it to
 * DirectCloseNotice together with a callback that closes it. Each button writes NoticeResult first
 * and then calls CloseWindow, which sets a WaitManager signal keyed by the message's NoticeParam
 * text, so the answer is already stored when that signal is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Commonlib;
using Slogan.CommManager;
using Slogan.Entity.Message;
using log4net;
using System.Windows.Media.Effects;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// NoticeWin_P2PConflict.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class NoticeWin_P2PConflict : BaseWindow
    {
        #region 属性变量
        private string content_Text;
        /// <summary>
        /// 弹框内容
        /// </summary>
        public string Content_Text
        {
            get { return content_Text; }
            set
            {
                content_Text = value;
                NotifyPropertyChanged("Content_Text");
            }
        }
        private string cancel_Text;
        /// <summary>
        /// 指定控件的名称。
        /// </summary>
        public string Cancel_Text
        {
            get { return cancel_Text; }
            set
            {
                cancel_Text = value;
                NotifyPropertyChanged("Cancel_Text");
            }
        }
        private string confirm_Text;
        /// <summary>
        /// 指定控件的名称。
        /// </summary>
        public string Confirm_Text
        {
            get { return confirm_Text; }
            set
            {
                confirm_Text = value;
                NotifyPropertyChanged("Confirm_Text");
            }
        }

        #endregion

        /// <summary>
        /// Stays null when the constructor receives null, and every handler checks it, so the
        /// window then closes without writing a result or setting a signal.
        /// </summary>
        private ShowNoticeMsg noticeParam = null;

        public NoticeWin_P2PConflict(ShowNoticeMsg param)
        {
            InitializeComponent();
            this.Loaded += NoticeWin_Loaded;
            
            if (param != null)
            {
                noticeParam = param;
            }
        }

        private void NoticeWin_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, after the XAML elements have been built and laid out; the null
            // second argument is passed through as given.
            NoticeManager.Instance.DirectShowNotice(this, null);
        }

        //点击取消
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (noticeParam != null)
            {
                noticeParam.NoticeResult = false;
            }
            CloseWindow();
        }

        //点击确认
        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            if (noticeParam != null)
            {
                noticeParam.NoticeResult = true;
            }
            CloseWindow();
        }

        //关闭窗口
        public void CloseWindow()
        {
            // Any exception from the dispatch, the signal or the close is swallowed, so the caller
            // of CloseWindow never learns that closing failed.
            try
            {
                // Dispatcher.Invoke runs the signal and the close on the window's UI thread, so
                // CloseWindow can be called from another thread, and it blocks that caller until
                // the work finishes.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (noticeParam != null)
                    {
                        // The key is NoticeParam?.ToString(), so a null NoticeParam gives a null
                        // key; the values true and 0 are passed as given.
                        WaitManager.Instance.SetSignal(noticeParam.NoticeParam?.ToString(), true, 0);
                    }
                    // Close runs only if and when DirectCloseNotice invokes this callback.
                    NoticeManager.Instance.DirectCloseNotice(this,new Action(()=> {
                        if (this != null)
                        {
                            this.Close();
                        }
                    }));
                }));
            }
            catch (Exception)
            {
            }
        }
    }
}
