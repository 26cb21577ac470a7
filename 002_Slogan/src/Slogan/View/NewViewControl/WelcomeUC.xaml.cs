/*
 * Welcome screen that warns when the computer cannot use the feature and sends the connect button
 * to either the new-device or the known-device flow. InitView sets the localized texts and runs an
 * OS check, then a Wi-Fi device check, on a background thread. Only the first failing check is
 * shown, by making the notice visible with a localized tip. A CheckDeviceInfoMessaage received
 * while loaded can raise the same tips, chosen by its MsgId. On unload, the view asks for the home
 * background to be updated and drops its messenger registration.
 */
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using SetUp.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// WelcomeUC.xaml 的交互逻辑
    /// </summary>
    public partial class WelcomeUC : ViewControl.BaseControl
    {
        #region Variable

#region   NoticeTipText

        /// <summary>
        /// Localized warning text; it stays unset until a check fails.
        /// </summary>
        string _NoticeTipText;
        public string NoticeTipText
        {
            get { return _NoticeTipText; }
            set
            {
                _NoticeTipText = value;
                NotifyPropertyChanged("NoticeTipText");
            }
        }
        #endregion

        #region   NoticeVisiblity

        /// <summary>
        /// Starts Hidden; the checks only ever set it to Visible and never back.
        /// </summary>
        Visibility _NoticeVisiblity = Visibility.Hidden;
        public Visibility NoticeVisiblity
        {
            get { return _NoticeVisiblity; }
            set
            {
                _NoticeVisiblity = value;
                NotifyPropertyChanged("NoticeVisiblity");
            }
        }

#endregion

    #endregion
    public WelcomeUC()
        {
            InitializeComponent();
            this.Loaded += WelcomeUC_Loaded;
            this.Unloaded += WelcomeUC_Unloaded;
           
        }

        /// <summary>
        /// Sends UpdateHomeBGMessage on leaving the welcome view, then removes the
        /// CheckDeviceInfoMessaage registration.
        /// </summary>
        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new UpdateHomeBGMessage());
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// The registration lasts only while the view is loaded, so messages sent before Loaded or
        /// after Unloaded are not received.
        /// </summary>
        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<CheckDeviceInfoMessaage>(this, CheckDeviceInfo);
            
        }

        #region Push Delegate
        public override void InitView()
        {
            ConnectBut.Text = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0101");
            WelcomTB.Text = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0100");
            TipText.Text = Commonlib.LANBETECMethod.GetLanguageText("NEW_WELCOME_TIP");
            CheckDeviceInfo();
        }
       /// <summary>
       /// 验证操作系统
       /// </summary>
       private void CheckDeviceInfo()
        {
            // Because of the else-if, the Wi-Fi check runs only when the OS check passes; if both
            // pass, the notice stays hidden. Exceptions from either check are swallowed and leave
            // the notice unchanged.
            Thread CheckDeviceInfoThread = new Thread(() => {
                try
                {
                    if(!SetupVerCheckHelper.CheckOsOk())
                    {
                        NoticeVisiblity = System.Windows.Visibility.Visible;
                        NoticeTipText = Commonlib.LANBETECMethod.GetLanguageText("OS121NEWSTRING_00043");
                        
                    }
                    else if(!SetupVerCheckHelper.CheckWifiDeviceSupport())
                    {
                        NoticeVisiblity = System.Windows.Visibility.Visible;
                        NoticeTipText = Commonlib.LANBETECMethod.GetLanguageText("OS121NEWSTRING_00045");
                    }
                }
                catch { }
            });
            CheckDeviceInfoThread.IsBackground = true;
            CheckDeviceInfoThread.Start();
        }
        /// <summary>
        /// 验证操作系统
        /// </summary>
        private void CheckDeviceInfo(CheckDeviceInfoMessaage msg)
        {
            // MsgId 1 shows the OS tip and 2 shows the Wi-Fi tip, using the same texts as the
            // local checks; any other id changes nothing.
            Task.Run(() => {
                try
                {
                    if (1==msg.MsgId)
                    {
                        NoticeVisiblity = System.Windows.Visibility.Visible;
                        NoticeTipText = Commonlib.LANBETECMethod.GetLanguageText("OS121NEWSTRING_00043");
                     
                    }
                    else if (2 == msg.MsgId)
                    {
                        NoticeVisiblity = System.Windows.Visibility.Visible;
                        NoticeTipText = Commonlib.LANBETECMethod.GetLanguageText("OS121NEWSTRING_00045");
                    }
                }
                catch { }
            });
           
        }
        #endregion
        #region 事件


            /// <summary>
            /// 点击按钮触发
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Chooses the flow from the stored last device name. A null or empty name sends
            // ShowNewDeviceMessage; otherwise ShowOldDevicedMessage carries the stored name and
            // type, with the type passed through as stored.
            String LastDevName = ConfigDataInfoHelper.getLastDevName();
            string LastDevType = ConfigDataInfoHelper.getLastDevType();
            if (String.IsNullOrEmpty(LastDevName))
            {
                Messenger.Default.Send<Slogan.Entity.newUIMessage.ShowNewDeviceMessage>(
           new ShowNewDeviceMessage());
            }
            else
            {
                Messenger.Default.Send<Slogan.Entity.newUIMessage.ShowOldDevicedMessage>(
           new Slogan.Entity.newUIMessage.ShowOldDevicedMessage() {
               OldDevicedName=LastDevName,
               OldDeviceType=LastDevType
           });
            }
        }
        #endregion
    }
}
