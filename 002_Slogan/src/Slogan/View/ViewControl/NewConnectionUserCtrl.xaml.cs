/*
 * Waiting screen for a new connection that switches between its normal content and a cast-request
 * tip. Root is sized 870×370 in landscape and 370×870 in portrait, and SafeBG is kept at one and a
 * half times the control's size. While loaded, the control listens for PhoneCastRequestMessage.
 * Each change of the request flag swaps the text, hides or shows Root and SafeBG, and shows the
 * tip canvas that matches the cast window's orientation.
 */
using log4net;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.newUIMessage;
using Commonlib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Net.Sockets;
using System.Reflection.Emit;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// NewConnectionUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class NewConnectionUserCtrl : BaseControl
    {
        protected ILog log = LogManager.GetLogger(typeof(NewConnectionUserCtrl));

        public string FailInfo
        {
            get { return _FailInfo; }
            set { _FailInfo = value; NotifyPropertyChanged("FailInfo"); }
        }

        #region 私有变量
        private string _FailInfo;
        /// <summary>
        /// Last applied request state. It starts false to match the normal content shown at load,
        /// so a first message carrying false changes nothing.
        /// </summary>
        private bool _isDisplayCastRequestUI = false;
        #endregion

        
        public NewConnectionUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserCtrl_Unloaded);
            this.SizeChanged += NewConnectionUserCtrl_SizeChanged;
        }

        private void NewConnectionUserCtrl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width greater than height counts as landscape; a square control is treated as
            // portrait.
            if (this.ActualWidth > this.ActualHeight)
            {

                Root.Width = 870;
                Root.Height = 370;
            }
            else
            {
                Root.Width = 370;
                Root.Height = 870;
            }

            // For example, a 1920×1080 control gives SafeBG 2880×1620.
            SafeBG.Width = this.ActualWidth * 1.5;
            SafeBG.Height = this.ActualHeight * 1.5;
        }



        /// <summary>
        /// 消息控件卸载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes exactly the handler registered in UserCtrl_Loaded.
            Messenger.Default.Unregister<PhoneCastRequestMessage>(this, OnReceivePhoneCastRequestMessage);
        }

        private void OnReceivePhoneCastRequestMessage(PhoneCastRequestMessage message)
        {
            if(message == null)
            {
                log.Debug($"received null PhoneCastRequestMessage");
                return;
            }
            // Orientation defaults to portrait. CaseWindow overrides it when set; failing that, a
            // lone relay sub window supplies it. windowType is used only in the log line.
            var isPortrait = true;
            var windowType = string.Empty;
            if (ConstDefine.CaseWindow != null)
            {
                windowType = "PortraitWindow";
                isPortrait = ConstDefine.CaseWindow.IsPotrait;
            }

            if (ConstDefine.subPortraitWindowslist.Count == 1 && ConstDefine.CaseWindow == null && ConstDefine.subPortraitWindowslist[0].IsRelay)
            {
                windowType = "SubPortraitWindow";
                isPortrait = ConstDefine.subPortraitWindowslist[0].IsPotrait;
            }
            log.Debug($"received {nameof(PhoneCastRequestMessage)}, MsgID:{message?.MessageID}, IsDisplayCastRequestUI = {message?.IsDisplayCastRequestUI}, isPortrait={isPortrait}, windowType={windowType}");

            this.Dispatcher.Invoke(() =>
            {
                // The flag is compared and stored on the UI thread, so repeated messages with the
                // same value leave the screen as it is.
                if (_isDisplayCastRequestUI == message.IsDisplayCastRequestUI)
                {
                    // don't process same action
                    return;
                }

                _isDisplayCastRequestUI = message.IsDisplayCastRequestUI;

                FailInfo = message.IsDisplayCastRequestUI ? LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0221") : LANBETECMethod.GetLanguageText("CON_CON_INFO");
                // Showing the request hides Root and SafeBG together. Clearing it shows them again
                // and collapses both tip canvases.
                SafeBG.Visibility = Root.Visibility = message.IsDisplayCastRequestUI ? Visibility.Collapsed : Visibility.Visible;

                if (!message.IsDisplayCastRequestUI)
                {
                    canvasCastTipPortrait.Visibility = canvasCastTipLandscape.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (isPortrait)
                    {
                        canvasCastTipPortrait.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        canvasCastTipLandscape.Visibility = Visibility.Visible;
                    }
                }
            });
        }

        /// <summary>
        /// UserCtrl加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the same sizing rule as the SizeChanged handler at load; SafeBG is sized
            // only there.
            if (this.ActualWidth > this.ActualHeight)
            {

                Root.Width = 870;
                Root.Height = 370;
            }
            else
            {
                Root.Width = 370;
                Root.Height = 870;
            }
            InitView();
            Messenger.Default.Register<PhoneCastRequestMessage>(this, OnReceivePhoneCastRequestMessage);
            
        }

        /// <summary>
        /// 初始化页面的文案、数据
        /// </summary>
        public override void InitView()
        {
            FailInfo = LANBETECMethod.GetLanguageText("CON_CON_INFO");
        }

        
    }
}
