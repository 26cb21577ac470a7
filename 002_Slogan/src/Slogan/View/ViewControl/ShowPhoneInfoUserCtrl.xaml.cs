/*
 * Shows the connected phone's name, battery level, brand picture and cast button, plus a notice
 * area built from four child views. Messages from the MVVM Light messenger drive it. Handlers that
 * touch child views post their work to the UI dispatcher, and any handler may create a missing
 * child view first. Loaded marks the connection as ConnOK, replays the name and battery stored in
 * Global, and places pm01 at the top and LMX at the bottom of NoticeMessage. A one-shot two-second
 * timer later adds noNotify and MC. Unloaded drops every registration and hides the home window's
 * ImMenu, and a later Loaded registers again.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Newtonsoft.Json;
using PelveFen.Entity.Message;
using Slogan.Dll;
using Slogan.Entity.ConMessage;
using Slogan.Entity.Message;
using Slogan.Model;
using CefSharp;
using Newtonsoft.Json.Linq;
using Slogan.CommManager;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using CefSharp.Wpf;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 视图控件
    /// 第二个页面
    /// 展示从手机端传输的手机名称以及电量
    /// </summary>
    public partial class ShowPhoneInfoUserCtrl : BaseControl
    {
        [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
        private static extern IntPtr GetConsoleWindow();
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
        public static extern bool AllocConsole();
        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, uint newStyle);
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpWindowClass, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        public static extern int SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [DllImport("shell32.dll", EntryPoint = "DragAcceptFiles")]
        public static extern int DragAcceptFiles(IntPtr hwnd, bool drag);
        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(out System.Drawing.Point lpPoint);

        static ILog log = LogManager.GetLogger(typeof(ShowPhoneInfoUserCtrl));
        DispatcherTimer aTimer;
        /// <summary>
        /// Tracks whether the messenger registrations are live, so the first Loaded after the
        /// constructor does not register a second time, while a Loaded after Unloaded does.
        /// </summary>
        bool messagesRegistered = false;
        /// <summary>
        /// The four notice views are created on demand by whichever runs first: Loaded, the timer
        /// or a message handler. They are reused across loads, not rebuilt.
        /// </summary>
        MessageCollection MC = null;
        LoadMessageBox LMX = null;
        PhoneMessage01 pm01 = null;
        NoNotifyMessage noNotify = null;
        //消息提示
        private string phonemodel = string.Empty;
        public string PhoneModel
        {
            get { return phonemodel; }
            set { phonemodel = value; NotifyPropertyChanged("PhoneModel"); }
        }

        private string phoneName = string.Empty;
        public string PhoneName
        {
            get { return phoneName; }
            set { phoneName = value; NotifyPropertyChanged("PhoneName"); }
        }

        private string phonePower = string.Empty;
        public string PhonePower
        {
            get { return phonePower; }
            set { phonePower = value; NotifyPropertyChanged("PhonePower"); }
        }

        private int _Powerinfo;
        public int Powerinfo
        {
            get { return _Powerinfo; }
            set
            {
                _Powerinfo = value;
                NotifyPropertyChanged("Powerinfo");
            }
        }

        /// <summary>
        /// Registrations are made here and again on each reload; Unloaded drops all of them at once.
        /// </summary>
        public ShowPhoneInfoUserCtrl()
        {
            InitializeComponent();
            RegisterMessages();
            this.Loaded += ShowPhoneInfoUserCtrl_Loaded;
            this.Unloaded += ShowPhoneInfoUserCtrl_Unloaded;
        }

        /// <summary>
        /// Each message type is tied to one handler here; Unregister(this) in Unloaded removes all
        /// of them together, which is why the flag is reset there.
        /// </summary>
        private void RegisterMessages()
        {
            messagesRegistered = true;
            Messenger.Default.Register<CloseCastDisMessages>(this, CloseCastDisalog);
            Messenger.Default.Register<PowerinfoMessages>(this, PowerinfoDisalog);
            Messenger.Default.Register<DeviceNameMessage>(this, DeviceNameDisalog);
            Messenger.Default.Register<CloseMessage>(this, CloseAllMessage);
            Messenger.Default.Register<ShowClearButton>(this, showClearButton);
            Messenger.Default.Register<ShowNonNotification>(this, ShowNonNotificationFun);

            Messenger.Default.Register<ShowNotifyMessage>(this, ShowNotifyMessageFun);

            Messenger.Default.Register<ShowImCastMessage>(this, ShowImCastDialogs);
            //更换手机型号图标
            Messenger.Default.Register<PhoneModelMessage>(this, PhoneModelDisalog);
        }

        //修改无任何消息的显示
        private void ShowNotifyMessageFun(ShowNotifyMessage obj)
        {
            // Messenger handlers may run off the UI thread, so the visibility changes are queued
            // on the dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                 
                try
                {
                    if (null == MC)
                        MC = new MessageCollection();
                    if (null == noNotify)
                        noNotify = new NoNotifyMessage();
                    if (null == LMX)
                        LMX = new LoadMessageBox();
                    if (null == pm01)
                        pm01 = new PhoneMessage01();
                    // Notifications exist: the list (MC) and the header with its clear-all button
                    // are shown, and the empty-state view (noNotify) and the loading box (LMX) are
                    // hidden.
                    pm01.Visibility = Visibility.Visible;
                    MC.Visibility = Visibility.Visible;
                    noNotify.Visibility = Visibility.Hidden;
                    LMX.Visibility = Visibility.Hidden;
                    pm01.FullClear.Visibility = Visibility.Visible;
                }
                catch (Exception e)
                { 
                    log.Error(e.Message.ToString());   
                }
            }), null);
        }

        private void ShowNonNotificationFun(ShowNonNotification obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {

                    if (null == MC)
                        MC = new MessageCollection();
                    if (null == noNotify)
                        noNotify = new NoNotifyMessage();
                    if (null == LMX)
                        LMX = new LoadMessageBox();
                    if (null == pm01)
                        pm01 = new PhoneMessage01();
                    // Mirror of ShowNotifyMessageFun: the empty-state view is shown, the list is
                    // hidden, and the header stays visible without its clear-all button.
                    noNotify.Visibility = Visibility.Visible;
                    LMX.Visibility = Visibility.Hidden;
                    MC.Visibility = Visibility.Hidden;
                    pm01.Visibility = Visibility.Visible;
                    pm01.FullClear.Visibility = Visibility.Hidden;
                }
                catch (Exception e)
                {
                    
                     log.Error(e.ToString()); 
                }
            }), null);
        }

        private void ShowPhoneInfoUserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every registration this control holds, for all message types at once.
            Messenger.Default.Unregister(this);
            messagesRegistered = false;

            //矩阵不显示
            NewHomeWindow.Instance.ImMenu.Visibility = System.Windows.Visibility.Hidden;
        }
        private void ShowPhoneInfoUserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped right after construction, because the constructor has already registered.
            if (!messagesRegistered)
                RegisterMessages();
            //清除消息集合
            NoticeMessage.Children.Clear();
            // What the phone reported before the card was loaded (LoadDll keeps it in Global).
            PhoneName = Global.PhoneName;
            // The battery text is only replayed when something was stored, because
            // PowerinfoDisalog trims its last character and needs a non-empty string.
            if (!string.IsNullOrEmpty(Global.Powerinfo))
            {
                PowerinfoDisalog(new PowerinfoMessages() { Powerinfo = Global.Powerinfo });
            }
            //写入配置文件
            Messenger.Default.Send(new SaveConMessage() { Issave = Global.IsSavaPhoneInfo });
            // The SaveConMessage just sent carries Global.IsSavaPhoneInfo so a listener can write
            // it to the configuration.
            log.Debug("Messenger.Default.Send<SaveConMessage>(new SaveConMessage() "+ Global.IsSavaPhoneInfo.ToString());

            if (ConstDefine.disconnect)
            {
                //发送到服务器
                DataReportHelper.ReportE005();
            }

            // Both state holders become ConnOK here; FindConnectionUserCtrl reads ConningState to
            // decide whether to start advertising again.
            Global.ConnedState = ConnState.ConnOK;
            ConstDefine.ConningState = ConnState.ConnOK;
            //初始化计时器
            aTimer = new DispatcherTimer();
            // Runs once: ATimer_Tick stops it at the end of its first tick, two seconds after
            // load.
            aTimer.Interval = new TimeSpan(0, 0, 2);  // 每次事件的时间间隔，两秒
            aTimer.Tick += ATimer_Tick;  // 事件定义
            aTimer.Start();
            log.Info("aTimer.Start();");

            // NoticeMessage was cleared at the start of this handler, so reused views can be added
            // back on each load.
            if (null == pm01)
                pm01 = new PhoneMessage01();
            pm01.VerticalAlignment = VerticalAlignment.Top;
            if (null == LMX)
                LMX = new LoadMessageBox();
            LMX.VerticalAlignment = VerticalAlignment.Bottom;
           
            // Children.Add throws when an element still has another visual parent; the catch logs
            // that case and loading goes on to LMX.
            try

            {
                NoticeMessage.Children.Add(pm01);
            }
            catch (Exception ex)
            {
                log.Info("Handled exception", ex);

            }
            try
            {
                NoticeMessage.Children.Add(LMX);
            }
            catch (Exception ex)
            {
                log.Info("Handled exception", ex);

            }

            // Sent after the connection state is set to ConnOK and the notice area is filled;
            // InitView then sets the default images.
            Messenger.Default.Send(new ShowGuideWinUMessage());


            InitView();

        }

        // 计时器事件
        private void ATimer_Tick(object sender, EventArgs e)
        {

            if (null == pm01)
                pm01 = new PhoneMessage01();
            // By the time this one-shot tick runs, the loading box is hidden and the notice views
            // take the bottom slot.
            LMX.Visibility = Visibility.Hidden;
            pm01.VerticalAlignment = VerticalAlignment.Top;
            //自带通知
            try
            {
                // A noNotify created here starts visible; one made earlier by a message handler
                // keeps the visibility that handler set.
                if (null == noNotify)
                {
                    noNotify = new NoNotifyMessage();
                    noNotify.Visibility = Visibility.Visible;
                }
                noNotify.VerticalAlignment = VerticalAlignment.Bottom;
                NoticeMessage.Children.Add(noNotify);
            }
            catch (Exception ex)
            {
                log.Error("Handler exception:", ex);
            }
            //消息通知
            try
            {
                if (null == MC)
                {
                    MC = new MessageCollection();
                    // Created hidden; ShowNotifyMessageFun makes it visible when notifications arrive.
                    MC.Visibility = Visibility.Hidden;
                }
                log.Info("load MessageCollection.xaml");
                MC.VerticalAlignment = VerticalAlignment.Bottom;
                // MC and noNotify share the bottom alignment, and the message handlers keep only
                // one of them visible at a time.
                NoticeMessage.Children.Add(MC);


            }
            catch (Exception ex)
            {
                log.Error("Handler exception:", ex);
            }

            // Stopping at the end makes this a single delayed setup step, not a repeating one.
            aTimer.Stop();
        }

        public override void InitView()
        {
            // The brand picture starts as the LANBETEC image until a PhoneModelMessage names
            // another model.
            ImPhonephoto.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/lanbetec.png"));
            // Cast icon and its localized tooltip; the icon is switched to caston.png on click or
            // ShowImCastMessage and back by CloseCastDisalog.
            ImCast.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/cast.png"));
            ImCast.ToolTip = LANBETECMethod.GetLanguageText("HOME_MENU_SHOW_SCREEN");
        }

        /// <summary>
        /// Creates noNotify and pm01 if no earlier handler has.
        /// </summary>
        private void showClearButton(ShowClearButton obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (null == noNotify)
                    noNotify = new NoNotifyMessage();
                if (null == pm01)
                    pm01 = new PhoneMessage01();
                noNotify.Visibility = Visibility.Hidden;
                pm01.Visibility = Visibility.Visible;
            }), null);
        }

        //单击全部清除
        private void CloseAllMessage(CloseMessage cm)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataContainer datacontainers = DataContainer.GetDataContainer();
                if (DataContainer.list != null)
                {
                    //全部不删除，关闭非ongoing的消息
                    for (int i = DataContainer.list.Count - 1; i >= 0; i--)
                    {
                        // Walks the list from the end, so removing an entry does not shift the
                        // indices still to be visited; entries with onGoing set are kept.
                        IcdfNotificationCRedef messages = DataContainer.list[i];
                        if (!messages.onGoing)
                        {
                            DataContainer.list.Remove(messages);
                        }
                    }
                }
                else
                {
                    // With no list at all, the empty-state view is shown and the message list is
                    // hidden.
                    if (null == MC)
                        MC = new MessageCollection();
                    if (null == noNotify)
                        noNotify = new NoNotifyMessage();
                    noNotify.Visibility = Visibility.Visible ;
                    MC.Visibility = Visibility.Hidden;
                }
            }), null);
        }


        private void PhoneModelDisalog(PhoneModelMessage obj)
        {
            // The try covers only queuing the delegate; an exception inside the delegate is raised
            // later on the UI thread, outside this catch.
            try 
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only these three model strings change the picture; any other value leaves
                    // the current image as it is.
                    switch (obj.PhoneModel)
                    {
                        case "ZENRIDOR":
                            ImPhonephoto.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/dratenex.png"));
                            break;
                        case "RELME":
                            ImPhonephoto.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/bradavia.png"));
                            break;
                        case "LANBETEC":
                            ImPhonephoto.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/lanbetec.png"));
                            break;
                    }
                }), null);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
            }
        }
        private void PowerinfoDisalog(PowerinfoMessages obj)
        {
            PhonePower = obj.Powerinfo;
            // The text is expected to end with one extra character, e.g. "85%": the last character
            // is cut off, giving 85 for the battery bar, while PhonePower keeps the full text.
            PowerLogo.Powerinfo = System.Convert.ToInt32(obj.Powerinfo.Substring(0, obj.Powerinfo.Length - 1));
        }
        //修改设备名称
        private void DeviceNameDisalog(DeviceNameMessage obj)
        {
            PhoneName = obj.PhoneName;
            // The new name is shown and also written to the configuration through
            // ConfigDataInfoHelper.
            ConfigDataInfoHelper.UpdateoafPeerDevName(PhoneName);
        }

        private void CloseCastDisalog(CloseCastDisMessages obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Closing a cast window is tried only when one exists; the icon is reset to
                    // cast.png even if closing throws.
                    if (null != ConstDefine.CaseWindow)
                    {
                        ConstDefine.CaseWindow.CloseCast();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
                //img 图标
                ImCast.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/cast.png"));
            }), null);
        }

        private void ImCast_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ImCast.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/caston.png"));
            try
            {
                // An empty Wifiip clears Strpeerip; if reading the address throws, the error is
                // logged and Strpeerip keeps its earlier value.
                string ip = ConstDefine.CurrentDeviceInfo.Wifiip;
                if (string.IsNullOrEmpty(ip))
                {
                    Global.Strpeerip = "";
                    Console.WriteLine("IP is null");
                }
                else
                {
                    Global.Strpeerip = ip;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
            // CastMessages is sent only when a peer address is set, so clicking without an address
            // changes nothing but the icon.
            if (!string.IsNullOrEmpty(Commonlib.Global.Strpeerip))
            {
                Messenger.Default.Send(new CastMessages());
                log.Debug("ImCast_MouseLeftButtonUp"+Commonlib.Global.Strpeerip);
            }
                
        }
        private void ShowImCastDialogs(ShowImCastMessage obj)
        {
            // Unlike most handlers here, this sets the icon directly rather than through the
            // dispatcher.
            ImCast.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/caston.png"));
        }
    }
}
