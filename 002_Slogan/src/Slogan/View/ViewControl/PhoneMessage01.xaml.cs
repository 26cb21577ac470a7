/*
 * Provides the notification-list header: a localized title, a clear caption, and a full-clear
 * button. The button is shown when a ShowClearButton message arrives and hidden when a
 * HideClearButton message arrives. Both registrations are made in InitView, which the constructor
 * calls, so each new instance registers its own handlers. Visibility changes go through
 * Dispatcher.BeginInvoke so they run on the control's UI thread whatever thread sent the message.
 * Button_Close closes the detail view and the reply and default pop-ups, calls
 * ReadConsumerDeleteAllKey, and sends NotifiListSend.
 */
using System;
using Commonlib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using PelveFen.Entity.Message;
using Slogan.CommManager;
using Slogan.Entity.Message;
using System.Windows.Input;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 描述：通知消息用户控件
    /// </summary>
    public partial class PhoneMessage01 : BaseControl
    {
        private string txtNotifify;

        public string TxtNotify
        {
            set
            {
                txtNotifify = value;
                this.NotifyPropertyChanged("TxtNotify");
            }
            get
            {
                return txtNotifify;
            }
        }

        private string txtClear;

        public string TxtClear
        {
            set
            {
                txtClear = value;
                this.NotifyPropertyChanged("TxtClear");
            }
            get
            {
                return txtClear;
            }
        }

        /// <summary>
        /// Static, so one value is shared by all instances.
        /// </summary>
        public static bool IsVisibility = false;

        public PhoneMessage01()
        {
            InitializeComponent();
            InitView();
        }


        /// <summary>
        /// 事件关闭消息弹出框
        /// </summary>
        /// <param name="sender">控件</param>
        /// <param name="e">鼠标事件</param>
        public void Button_Close(object sender, MouseButtonEventArgs e)
        {
            //关闭详情界面
            Messenger.Default.Send(new CloseMessage());

            LoadDll.GetInstance().ReadConsumerDeleteAllKey();
            Messenger.Default.Send<NotifiListSend>(new NotifiListSend());
            Messenger.Default.Send(new CloseReplyPopMessage());
            Messenger.Default.Send(new CloseDefaultPopMessage());
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public override void InitView()
        {
            TxtNotify = LANBETECMethod.GetLanguageText("PHONE_SURE_USER_NotifyMessage");
            TxtClear = LANBETECMethod.GetLanguageText("PHONE_SURE_USER_NotifyClear");

            //清除按钮显示/隐藏
            Messenger.Default.Register<ShowClearButton>(this, ShowClearButtonFun);
            Messenger.Default.Register<HideClearButton>(this, HideClearButtonFun);
        }

        /// <summary>
        /// BeginInvoke queues the change and returns without waiting for it.
        /// </summary>
        private void HideClearButtonFun(HideClearButton obj){
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                FullClear.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        private void ShowClearButtonFun(ShowClearButton obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                FullClear.Visibility = System.Windows.Visibility.Visible;
            }));
        }
    }
}
