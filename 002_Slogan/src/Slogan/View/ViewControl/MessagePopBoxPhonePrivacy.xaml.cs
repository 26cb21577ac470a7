/*
 * Shows a modal privacy prompt for phone calls, with Cancel, Sure and a "don't ask again"
 * checkbox. On load it sets ConstDefine.ModeDialog, fills the localized texts, and shows either
 * the Chinese or the English layout grid. It also picks the checkbox image from the stored
 * ask-again setting. Each clickable element uses a press/release pair: button-down marks the
 * sender with SetDownEventTag, leaving clears the mark, and button-up acts only when IsDownKey
 * confirms the press began on that element. The buttons write a result string into Tag and send
 * the mask type with token "CloseMaskWin" so the host mask window closes.
 */
using System;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.View.MaskWindows;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Slogan.View.ViewControl
{
    public partial class MessagePopBoxPhonePrivacy : BaseControl
    {
        private string dialogTitle;
        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                dialogTitle = value;
                NotifyPropertyChanged("DialogTitle");
            }
        }
        private string msgContent;
        public string MsgContent
        {
            get { return msgContent; }
            set
            {
                msgContent = value;
                NotifyPropertyChanged("MsgContent");
            }
        }

        private string dontAskAgain;
        public string DontAskAgain
        {
            get { return dontAskAgain; }
            set
            {
                dontAskAgain = value;
                NotifyPropertyChanged("DontAskAgain");
            }
        }

        private string cancelText;
        public string CancelText
        {
            get { return cancelText; }
            set
            {
                cancelText = value;
                NotifyPropertyChanged("CancelText");
            }
        }

        private string sureText;
        public string SureText
        {
            get { return sureText; }
            set
            {
                sureText = value;
                NotifyPropertyChanged("SureText");
            }
        }

        private BitmapImage isCheckedImage;
        public BitmapImage IsCheckedImage
        {
            get { return isCheckedImage; }
            set
            {
                isCheckedImage = value;
                this.NotifyPropertyChanged("IsCheckedImage");
            }
        }

        /// <summary>
        /// Checkbox state: 0 means the prompt is asked again (box off), 1 means it is skipped (box
        /// on).
        /// </summary>
        private int chkState = 0;
        private int languageFlag;               //语言标志 0==中文
        private MaskType maskType;              //传递匿名窗口类型

        public MessagePopBoxPhonePrivacy(int languageFlag, MaskType maskType)
        {
            InitializeComponent();

            this.languageFlag = languageFlag;
            this.maskType = maskType;
            this.Loaded += new RoutedEventHandler(PopUpWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(MessagePopBoxPhonePrivacy_Unloaded);
        }

        /// <summary>
        /// Clears the modal flag whenever the control leaves the tree, including closes that do not
        /// go through the buttons.
        /// </summary>
        private void MessagePopBoxPhonePrivacy_Unloaded(object sender, RoutedEventArgs e)
        {
            //是模态还是非模态
            ConstDefine.ModeDialog = false;
        }

        private void PopUpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //是模态还是非模态
            ConstDefine.ModeDialog = true;//弹出提示窗口前，设置是模态窗口

            this.DialogTitle = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0040");
            this.MsgContent = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0041");
            this.DontAskAgain = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0042");
            this.CancelText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0044");
            this.SureText = LANBETECMethod.GetLanguageText("OS130NEWSTRING_0045");

            // Example: if the config says ask again, chkState becomes 0 and the off image is
            // shown. Otherwise chkState is 1 and the on image is shown.
            if (ConfigDataInfoHelper.IsPhoneCallPrivacyAskAgain())
            {
                chkState = 0;
                this.IsCheckedImage = new BitmapImage(new System.Uri(@"../../Static/res/images/PhoneCall/Checkbox_off.png", UriKind.Relative));
            }
            else
            {
                chkState = 1;
                this.IsCheckedImage = new BitmapImage(new System.Uri(@"../../Static/res/images/PhoneCall/Checkbox_on.png", UriKind.Relative));
            }

            // Only 0 selects the Chinese grid; every other flag value shows the English grid.
            if (languageFlag == 0)
            {
                //中文界面
                grid_cn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                //英文界面
                grid_en.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Press marks Cancel so that the matching MouseLeftButtonUp is accepted.
        /// </summary>
        private void tb_Cancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        private void tb_Cancel_MouseLeave(object sender, MouseEventArgs e)
        {
            //设置是否跳过消息提示框的动作
            SetDownEventTag(sender, false);
        }

        private void tb_Sure_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //设置是否跳过消息提示框的动作
            SetDownEventTag(sender, true);
        }

        private void tb_Sure_MouseLeave(object sender, MouseEventArgs e)
        {
            //设置是否跳过消息提示框的动作
            SetDownEventTag(sender, false);
        }

        private void chk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //设置是否跳过消息提示框的动作
            SetDownEventTag(sender, true);
        }

        private void chk_MouseLeave(object sender, MouseEventArgs e)
        {
            //设置是否跳过消息提示框的动作
            SetDownEventTag(sender, false);
        }

        /// <summary>
        /// Toggles the checkbox and saves the change. Example: from chkState 0, a click shows the
        /// on image, stores 1 and sets chkState to 1. A second click stores 0 and returns to state
        /// 0. Either way NotifyIsNeedPhoneCallPrivacy runs afterwards so listeners see the new
        /// setting.
        /// </summary>
        private void chk_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //不一样的按钮时跳过消息处理
            if (!IsDownKey(sender)) return;

            if (chkState == 0)
            {
                this.IsCheckedImage = new BitmapImage(new System.Uri(@"../../Static/res/images/PhoneCall/Checkbox_on.png", UriKind.Relative));
                chkState = 1;

                //取消弹窗
                ConfigDataInfoHelper.UpdatePhoneCallPrivacyAskAgain(1);
            }
            else
            {
                this.IsCheckedImage = new BitmapImage(new System.Uri(@"../../Static/res/images/PhoneCall/Checkbox_off.png", UriKind.Relative));
                //复原弹窗
                ConfigDataInfoHelper.UpdatePhoneCallPrivacyAskAgain(0);
                chkState = 0;
            }
            ConstDefine.NotifyIsNeedPhoneCallPrivacy();
        }

        /// <summary>
        /// Cancel writes "vdc_audio_disable" into Tag before sending the close message, so the
        /// receiver can read the result from Tag while the send is handled.
        /// </summary>
        private void tb_Cancel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //不一样的按钮时跳过消息处理
            if (!IsDownKey(sender)) return;

            ConstDefine.ModeDialog = false;

            this.Tag = "vdc_audio_disable";

            Messenger.Default.Send<MaskType>(this.maskType, "CloseMaskWin");
        }

        /// <summary>
        /// Sure does the same as Cancel but writes "vdc_audio_enable" into Tag.
        /// </summary>
        private void tb_Sure_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //不一样的按钮时跳过消息处理
            if (!IsDownKey(sender)) return;

            ConstDefine.ModeDialog = false;

            this.Tag = "vdc_audio_enable";

            Messenger.Default.Send<MaskType>(this.maskType, "CloseMaskWin");
        }

        #region 界面初始化
        /// <summary>
        /// 界面初始化
        /// </summary>
        public override void InitView()
        {
        }
        #endregion
    }
}
