/*
 * Shows the last-connected peer device as a clickable tile, next to a tile for connecting a new
 * device, a control that deletes that history, and a login button. On Loaded it syncs the login
 * flag from ConstDefine, copies the peer name and type into the shared ConstDefine peer fields,
 * loads the phone image, and starts an OS and Wi-Fi compatibility check on a background thread. It
 * also registers three MvvmLight Messenger handlers, and Unloaded removes them again. Every
 * login-state change goes through the IsUserLogin setter, which fades the notice text and the
 * login button. Most user actions become Messenger messages handled elsewhere; the tiles record a
 * press with SetDownEventTag, clear it on mouse leave, and act on release only if IsDownKey
 * confirms the press.
 */
using Commonlib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// ConnectOldDevice.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectOldDevice : ViewControl.BaseControl
    {
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(ConnectOldDevice));
        private string _NoticeTipText;
        private Visibility _NoticeVisiblity = Visibility.Hidden;

        private Visibility _loginVisiblity = Visibility.Hidden;

        private string _loginText;

        private string text_ConnectLastPhoneTitle;
        private string text_ConnectNoticeText;
        /// <summary>
        /// Starts as a copy of ConstDefine.VerArea; the notice-text choice below reads
        /// ConstDefine.VerArea itself, not this property.
        /// </summary>
        private short _verArea = ConstDefine.VerArea;

        /// <summary>
        /// Taken from ConstDefine at construction, so if Loaded finds the same global value the
        /// setter sees no change and nothing animates.
        /// </summary>
        private bool _isUserLogin = ConstDefine.IsUserLogin;

        /// <summary>
        /// Set by the creator before the control loads; Loaded copies them into
        /// ConstDefine.oafPeerDevName/oafPeerDevType, and ConnectTargetPhone sends them in its
        /// broadcast message.
        /// </summary>
        public string OldDeviceName { get; set; }
        public string OldDeviceType { get; set; }


        /// <summary>
        /// Read only in Storyboard_Completed, where true makes it send MinCloseSubWindow.
        /// </summary>
        public bool ShowAlert { get; set; }

        /// <summary>
        /// Filled by the compatibility checks together with NoticeVisiblity; like every property
        /// here, the setter raises NotifyPropertyChanged so bindings refresh.
        /// </summary>
        public string NoticeTipText
        {
            get
            {
                return _NoticeTipText;
            }
            set
            {
                _NoticeTipText = value;
                this.NotifyPropertyChanged("NoticeTipText");
            }
        }

        public Visibility NoticeVisiblity
        {
            get { return _NoticeVisiblity; }
            set
            {
                _NoticeVisiblity = value;
                this.NotifyPropertyChanged("NoticeVisiblity");
            }
        }

        public string LoginText
        {
            get { return _loginText; }
            set
            {
                _loginText = value;
                this.NotifyPropertyChanged("LoginText");
            }
        }

        public Visibility LoginVisiblity
        {
            get
            {
                return _loginVisiblity;
            }
            set
            {
                _loginVisiblity = value;
                this.NotifyPropertyChanged("LoginVisiblity");
            }
        }

        public string Text_ConnectLastPhoneTitle
        {
            get
            {
                return text_ConnectLastPhoneTitle;
            }
            set
            {
                text_ConnectLastPhoneTitle = value;
                this.NotifyPropertyChanged("Text_ConnectLastPhoneTitle");
            }
        }

        public string Text_ConnectNoticeText
        {
            get
            {
                return text_ConnectNoticeText;
            }
            set
            {
                text_ConnectNoticeText = value;
                this.NotifyPropertyChanged("Text_ConnectNoticeText");
            }
        }

        public short VerArea
        {
            get
            {
                return _verArea;
            }
            set
            {
                _verArea = value;
                NotifyPropertyChanged("VerArea");
            }
        }

        /// <summary>
        /// Change-only setter: assigning the current value does nothing. For example, false to true
        /// logs the change, fades the notice to the logged-in text, and disables and fades the
        /// login button; setting true again afterwards does none of this.
        /// </summary>
        private bool IsUserLogin
        {
            get
            {
                return _isUserLogin;
            }
            set
            {
                if (_isUserLogin != value)
                {
                    log.Debug(string.Format("[Animation], {0} changed, ({1})->({2}), refresh control text", "IsUserLogin", _isUserLogin, value));
                    _isUserLogin = value;
                    // The field is assigned first because both refresh methods read IsUserLogin to
                    // pick their text and button state.
                    RefreshConnectNoticeTextWithAnimation();
                    RefreshLoginTextWithAnimation();
                }
            }
        }

        /// <summary>
        /// Messenger registration happens in Loaded and removal in Unloaded, so a control that is
        /// unloaded and loaded again registers afresh each time.
        /// </summary>
        public ConnectOldDevice()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(WelcomeUC_Loaded);
            this.Unloaded += new RoutedEventHandler(WelcomeUC_Unloaded);
        }

        /// <summary>
        /// Unregister(this) drops every Messenger registration this recipient holds, covering all
        /// three made in Loaded.
        /// </summary>
        private void WelcomeUC_Unloaded(object sender, RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Runs in order: login sync, peer name and shared peer fields, image, check, then message
        /// registration. The shared fields must be set before SetPhoneImage, whose log line reports
        /// ConstDefine.oafPeerDevType.
        /// </summary>
        private void WelcomeUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-reads the global flag in case the login state changed after construction; a
            // difference triggers the animated refresh.
            IsUserLogin = ConstDefine.IsUserLogin;

            PhoneName.Text = OldDeviceName;
            ConstDefine.oafPeerDevName = OldDeviceName;
            ConstDefine.oafPeerDevType = OldDeviceType;
            SetPhoneImage();
            // The parameterless overload runs the checks itself; the message overload registered
            // next handles check results that are delivered as messages.
            CheckDeviceInfo();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Entity.Message.CheckDeviceInfoMessaage>(this, CheckDeviceInfo);
            // The "UpdateUserInfo" token means only messages sent with that same token reach this
            // handler.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Model.CurrentUserInfo>(this, "UpdateUserInfo", UpdateUserInfo);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Entity.OS13Message.NotifyLanguageChangedMessage>(this, LanguageChange);
        }

        /// <summary>
        /// Reloads all texts in the new language; LoadText does its own dispatching to the UI
        /// thread.
        /// </summary>
        private void LanguageChange(Entity.OS13Message.NotifyLanguageChangedMessage param)
        {
            LoadText();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the change on the UI thread, since the IsUserLogin setter starts
        /// animations on controls. A null user or one whose Valid is false counts as logged out; an
        /// exception is only logged and the state stays as it was.
        /// </summary>
        private void UpdateUserInfo(Model.CurrentUserInfo userInfo)
        {

            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (userInfo != null && userInfo.Valid)
                    {// 已登陆
                        IsUserLogin = true;
                    }
                    else
                    {
                        IsUserLogin = false;
                    }
                }
                catch (Exception e)
                {
                    log.Debug("UpdateUserInfo:" + e.Message);
                }
            }));
        }

        /// <summary>
        /// The OS check runs before the Wi-Fi check, and the first failure shows its notice and
        /// returns, so at most one notice is set per run. If both pass, or an exception is
        /// swallowed by the empty catch, the notice keeps its earlier state, hidden by default.
        /// </summary>
        private void CheckDeviceInfo()
        {
            System.Threading.Thread checkThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                try
                {
                    if (!SetUp.Models.SetupVerCheckHelper.CheckOsOk())
                    {
                        NoticeVisiblity = Visibility.Visible;
                        NoticeTipText = LANBETECMethod.GetLanguageText("OS121NEWSTRING_00043");
                        return;
                    }
                    if (!SetUp.Models.SetupVerCheckHelper.CheckWifiDeviceSupport())
                    {
                        NoticeVisiblity = Visibility.Visible;
                        NoticeTipText = LANBETECMethod.GetLanguageText("OS121NEWSTRING_00045");
                        return;
                    }
                }
                catch
                {
                }
            }));
            // A background thread does not keep the process alive if the app exits mid-check.
            checkThread.IsBackground = true;
            checkThread.Start();
        }

        /// <summary>
        /// MsgId 1 shows the same notice as a failed OS check and MsgId 2 the same as a failed
        /// Wi-Fi check; any other id changes nothing.
        /// </summary>
        private void CheckDeviceInfo(Entity.Message.CheckDeviceInfoMessaage msg)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    if (1 == msg.MsgId)
                    {
                        NoticeVisiblity = Visibility.Visible;
                        NoticeTipText = LANBETECMethod.GetLanguageText("OS121NEWSTRING_00043");

                        return;
                    }
                    if (2 == msg.MsgId)
                    {
                        NoticeVisiblity = Visibility.Visible;
                        NoticeTipText = LANBETECMethod.GetLanguageText("OS121NEWSTRING_00045");
                        return;
                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Builds the pack URI as Static/res/ + ThemeName +
        /// images/newUI/Phoneimage/&lt;name&gt;.png. ThemeName is joined straight before "images",
        /// so any separator must already be part of it. On any exception it only logs, and the
        /// previous image stays.
        /// </summary>
        private void SetPhoneImage()
        {
            try
            {
                string PhoneImagePic = ConstDefine.GetPhoneImageNameByType();
                log.Debug("PhoneImagePic:" + PhoneImagePic + "；type:" + ConstDefine.oafPeerDevType);
                PhoneImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/Phoneimage/" + PhoneImagePic + ".png"));
            }
            catch (Exception e)
            {
                log.Debug("Exception error:" + e.ToString());
            }
        }

        /// <summary>
        /// Sets all language texts, then resets the new-phone tile image to its default.
        /// </summary>
        public override void InitView()
        {
            LoadText();
            SetDelButImageDefault();
        }

        /// <summary>
        /// With VerArea 1 one fixed notice is chosen regardless of login; otherwise the text
        /// depends on IsUserLogin, the same rule LoadText uses. The text is picked before the
        /// animation starts and captured by the completion callback.
        /// </summary>
        private void RefreshConnectNoticeTextWithAnimation()
        {
            string connectNoticeStrTemp = null;
            if(ConstDefine.VerArea == 1)
            {
                connectNoticeStrTemp = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0219");
            }
            else
            {
                connectNoticeStrTemp = IsUserLogin ? LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0150") : LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0232");//如果已登陆则显示已登陆提示文字，未登陆则显示未登陆提示文字
            }                                                                                                   
              

            // Both fade phases run between 0 and this value, so the notice returns to 0.55 opacity
            // and not to full opacity.
            double connectNoticeStartOpacity = 0.55;

            AnimationWindowEx.FadeInAndFadeOutAnimationParam animationParam = new AnimationWindowEx.FadeInAndFadeOutAnimationParam
            {
                FadeInParam = new AnimationWindowEx.FadeInOrFadeOutAnimationParam
                {
                    MinOpacity = 0.0,
                    MaxOpacity = connectNoticeStartOpacity,
                    Duration = TimeSpan.FromMilliseconds(250)
                },
                FadeOutParam = new AnimationWindowEx.FadeInOrFadeOutAnimationParam
                {
                    MinOpacity = 0.0,
                    MaxOpacity = connectNoticeStartOpacity,
                    Duration = TimeSpan.FromMilliseconds(250),
                    AnimationCompleted = new Action(() =>
                    {
                        Text_ConnectNoticeText = connectNoticeStrTemp;//在淡出动画播放完成后，修改ConnectNoticeText
                    })
                }
            };

            AnimationWindowEx.FadeInAndFadeOutAnimation(this.txtConnectNotice, animationParam, false);
        }

        /// <summary>
        /// When logged in the button is disabled at once, before its fade, so it cannot be clicked
        /// while fading. When logged out it is enabled first. The two branches differ only in
        /// IsEnabled and the final bool passed to FadeInOrFadeOutAnimation; both use opacity 0 to 1
        /// over 250 ms.
        /// </summary>
        private void RefreshLoginTextWithAnimation()
        {

            double loginTextMaxOpacity = 1.0;
            if (IsUserLogin)
            {
                btnLogin.IsEnabled = false;
                AnimationWindowEx.FadeInOrFadeOutAnimationParam fadeOutParam = new AnimationWindowEx.FadeInOrFadeOutAnimationParam
                {
                    MinOpacity = 0,
                    MaxOpacity = loginTextMaxOpacity,
                    Duration = TimeSpan.FromMilliseconds(250),
                };
                AnimationWindowEx.FadeInOrFadeOutAnimation(this.btnLogin, fadeOutParam, false);
            }
            else
            {
                btnLogin.IsEnabled = true;
                AnimationWindowEx.FadeInOrFadeOutAnimationParam fadeInParam = new AnimationWindowEx.FadeInOrFadeOutAnimationParam
                {

                    MinOpacity = 0,
                    MaxOpacity = loginTextMaxOpacity,
                    Duration = TimeSpan.FromMilliseconds(250)
                };
                AnimationWindowEx.FadeInOrFadeOutAnimation(this.btnLogin, fadeInParam, true);
            }
        }

        /// <summary>
        /// Public way for the host to resync with ConstDefine.IsUserLogin; it animates only when
        /// the value differs from the current one.
        /// </summary>
        public void RefreshControlTextWithAnimation()
        {
            IsUserLogin = ConstDefine.IsUserLogin;
        }

        /// <summary>
        /// Invoked through the Dispatcher because LanguageChange can arrive on a non-UI thread. The
        /// login button is set directly, with no animation, to the state the fades end in: opacity
        /// 0 and disabled when logged in, 1 and enabled when not. That state is read from
        /// ConstDefine.IsUserLogin, while the notice text uses the IsUserLogin property.
        /// </summary>
        private void LoadText()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                string connectNoticeTemp = null;
                if(ConstDefine.VerArea == 1)
                {
                    connectNoticeTemp = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0219");
                }
                else
                {
                    connectNoticeTemp = IsUserLogin ? LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0150") : LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0232");//如果已登陆则显示已登陆提示文字，未登陆则显示未登陆提示文字
            }


                LoginText = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0177");
                this.btnLogin.Opacity = ConstDefine.IsUserLogin ? 0 : 1;
                this.btnLogin.IsEnabled = !ConstDefine.IsUserLogin;

                Text_ConnectNoticeText = connectNoticeTemp;
                Text_ConnectLastPhoneTitle = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0120");
                this.ConnectBut.Text = Commonlib.LANBETECMethod.GetLanguageText("CONNECT_BUT_TEXT");

                this.NewConnectBut.Text = Commonlib.LANBETECMethod.GetLanguageText("CONNECT_BUT_TEXT");
                this.NewPhoneName.Text = Commonlib.LANBETECMethod.GetLanguageText("CONNECT_OTHER_TEXT");
            }));
        }

        /// <summary>
        /// Asks for the device view with IsOldDevice set; the receiver of ShowNewDeviceMessage
        /// decides what that means.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("btn connect old click");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Entity.newUIMessage.ShowNewDeviceMessage>(new Entity.newUIMessage.ShowNewDeviceMessage { IsOldDevice = true });

        }

        /// <summary>
        /// Broadcasts a request for the remembered peer, carrying the stored name and type along
        /// with Type 2 and TimeCount 40.
        /// </summary>
        private void ConnectTargetPhone()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.newUIMessage.SendBroducastMessage { Type = 2, TimeCount = 40, OldDeviceName = OldDeviceName, OldDeviceType = OldDeviceType });
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        /// <summary>
        /// Fires only if the press began on this same element and the pointer has not left it
        /// since, as Grid_MouseLeave clears the mark.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Entity.newUIMessage.ShowNewDeviceMessage>(new Entity.newUIMessage.ShowNewDeviceMessage());

            }
        }

        public void NEWSetDefaultBorder()
        {
            this.NEWContentBorder.Effect = null;
        }
        public void SetDefaultBorder()
        {
            this.ContentBorder.Effect = null;
        }

        /// <summary>
        /// One BitmapImage feeds two separate ImageBrushes, one per border, both stretched to fill.
        /// </summary>
        public void SetBorderBG()
        {
            BitmapImage img = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/bg_de.png"));
            ImageBrush bg = new ImageBrush(img);
            bg.Stretch = Stretch.Fill;
            this.ContentBorder.Background = bg;

            ImageBrush bg2 = new ImageBrush(img);
            bg2.Stretch = Stretch.Fill;
            this.NEWContentBorder.Background = bg2;

        }

        /// <summary>
        /// Hover highlight: a new black drop shadow, 0.3 opacity and blur 14, with negative depth,
        /// is built each call. NEWSetOnBorder is identical for the other border, and the SetDefault
        /// pair clears each effect.
        /// </summary>
        public void SetOnBorder()
        {
            DropShadowEffect effect = new DropShadowEffect();
            effect.ShadowDepth = -10.0;
            effect.BlurRadius = 14;
            effect.Opacity = 0.3;
            effect.Color = Colors.Black;
            this.ContentBorder.Effect = effect;
        }
        public void NEWSetOnBorder()
        {
            DropShadowEffect effect = new DropShadowEffect();
            effect.ShadowDepth = -10.0;
            effect.BlurRadius = 14;
            effect.Opacity = 0.3;
            effect.Color = Colors.Black;
            this.NEWContentBorder.Effect = effect;
        }

        private void NEWContentBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            NEWSetOnBorder();
        }
        private void NEWContentBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the border cancels a pending press, so releasing outside it connects
            // nothing; the hover shadow is removed too.
            SetDownEventTag(sender, false);
            NEWSetDefaultBorder();
        }
        private void NEWContentBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }

        private void ContentBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            SetOnBorder();
        }
        private void ContentBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
            SetDefaultBorder();
        }
        private void ContentBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
        }
        /// <summary>
        /// Release on the old-device tile after a matching press starts the connect broadcast for
        /// the stored peer.
        /// </summary>
        private void ContentBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender))
            {
                ConnectTargetPhone();
            }
        }

        private void SetDelButImageDefault()
        {
            this.NewPhoneImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/newphone.png"));

        }

        private void DelGrid_MouseEnter(object sender, MouseEventArgs e)
        {

        }
        /// <summary>
        /// Restores the default image and cancels a pending press when the pointer leaves the
        /// delete area.
        /// </summary>
        private void DelGrid_MouseLeave(object sender, MouseEventArgs e)
        {

            SetDelButImageDefault();
            SetDownEventTag(sender, false);
        }
        /// <summary>
        /// Handled stops the press routing on to elements inside this grid and suppresses the
        /// bubbling MouseLeftButtonDown for it.
        /// </summary>
        private void DelGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetDownEventTag(sender, true);
            e.Handled = true;
        }
        private void DelGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Deleting the history clears the in-memory peer fields, saves empty peer and
            // last-device values through ConfigDataInfoHelper, and returns to the welcome view.
            // Handled then stops the bubbling MouseLeftButtonUp, so ancestor handlers of that
            // event do not also act on the release.
            if (IsDownKey(sender))
            {
                //删除历史PC
                ConstDefine.oafPeerDevName = "";
                ConstDefine.oafPeerDevType = "";
                ConfigDataInfoHelper.UpdateoafPeerDevName(ConstDefine.oafPeerDevName);
                ConfigDataInfoHelper.UpdateoafPeerDevType(ConstDefine.oafPeerDevType);
                ConfigDataInfoHelper.UpdateLastDevName("");
                ConfigDataInfoHelper.UpdateLastDevType("");
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Entity.newUIMessage.ShowWelcomMessage>(new Entity.newUIMessage.ShowWelcomMessage());
                e.Handled = true;
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Drops a pending press so a later release elsewhere does not count.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender, false);
        }

        /// <summary>
        /// Before asking for the new-device view, closes open sub windows (with CloseRelay) if the
        /// list has any, and the cast window if one exists.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            log.Info("btn connect new click");

            if (ConstDefine.subPortraitWindowslist.Count > 0)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.MinCloseSubWindow() { CloseRelay = true });
            }
            if (ConstDefine.CaseWindow != null)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.CloseCastDisMessages());
            }
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Entity.newUIMessage.ShowNewDeviceMessage>(new Entity.newUIMessage.ShowNewDeviceMessage());
        }

        /// <summary>
        /// After the storyboard finishes, sends MinCloseSubWindow only when ShowAlert is true.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            if (ShowAlert)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.MinCloseSubWindow());
            }
        }

        /// <summary>
        /// Sends the int 0 under the "OpenLoginView" token; only handlers registered with that
        /// token receive it.
        /// </summary>
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(0, "OpenLoginView");
        }

        /// <summary>
        /// Sends a ShowDialogMsg carrying "Help" under the "ShowDialogMsg" token.
        /// </summary>
        private void btnHelp_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Entity.Message.ShowDialogMsg("Help"), "ShowDialogMsg");
        }
    }
}
