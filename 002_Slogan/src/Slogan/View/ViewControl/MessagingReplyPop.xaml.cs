/*
 * A slide-in popup for one notification, with quick reply, a message list that expands and
 * collapses, drag to dismiss, and double-click to start screen casting. On Loaded it places its
 * bottom edge at TopForm, slides in from the right edge of the work area and starts background
 * threads. One thread moves it near the screen bottom once a phone call exists. Another checks
 * every five seconds and slides the popup out unless the mouse or keyboard focus is on it. Most
 * close actions broadcast CloseReplyPopMessage, which CloseReplyMessage handles by animating out
 * and closing. The flag DataContainer.IsGetReplyFocused and the static rightReply are shared
 * across these handlers and threads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Slogan.Entity.Message;
using GalaSoft.MvvmLight.Messaging;
using Commonlib;
using Slogan.Model;
using System.Threading;
using log4net;
using Google.Protobuf.WellKnownTypes;
using Slogan.CommManager;
using static Slogan.View.SysUpdate.WindowDownload;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// MessagingReplyPop.xaml 的交互逻辑
    /// </summary>
    public partial class MessagingReplyPop : BaseWindow
    {
        protected ILog log = LogManager.GetLogger(typeof(MessageCollection));
        private IcdfNotificationCRedef _icdf;
        private string _messageReply;
        private Visibility _visibilityDefaultRepl;
        private Visibility _visibilityTextRepl;
        /// <summary>
        /// Whether the message list is expanded; read and flipped only by ExtendMessageTem03.
        /// </summary>
        private bool _replExtend;
        /// <summary>
        /// Volatile because the Closed event sets it on the UI thread while the background loops in
        /// Loaded poll it.
        /// </summary>
        private volatile bool isClosed;
        /// <summary>
        /// Set by mouse movement over the grid and cleared on mouse leave; while true, the
        /// five-second auto-close is skipped.
        /// </summary>
        public bool isFouse;
        /// <summary>
        /// True while the reply box has keyboard focus; it also blocks auto-close and is cleared
        /// after a reply is sent.
        /// </summary>
        public bool isKeyBoardForces;

        /// <summary>
        /// Set from the Loaded sender; until then CloseReplyMessage does nothing.
        /// </summary>
        MessagingReplyPop self;

        /// <summary>
        /// Static, so every instance shares the last work-area width written by any Loaded handler;
        /// slide-in and slide-out animations are computed from it.
        /// </summary>
        private static double rightReply;

        /// <summary>
        /// Click counter used by DoubleClick to pair two clicks within 400 ms.
        /// </summary>
        private int i = 0;  // 点击次数
        /// <summary>
        /// The y-coordinate the window's bottom edge is aligned to in Loaded and ExtendMessageTem03
        /// (Top = TopForm - height).
        /// </summary>
        public double TopForm
        {
            get;
            set;
        }
        public IcdfNotificationCRedef icdf
        {
            get
            {
                return _icdf;
            }
            set
            {
                _icdf = value;
            }
        }
        public string messageReply
        {
            get
            {
                return _messageReply;
            }
            set
            {
                _messageReply = value;
                NotifyPropertyChanged("messageReply");
            }
        }

        public Visibility visibilityDefaultRepl
        {
            get
            {
                return _visibilityDefaultRepl;
            }
            set
            {
                _visibilityDefaultRepl = value;
                NotifyPropertyChanged("visibilityDefaultRepl");
            }
        }
        public Visibility visibilityTextRepl
        {
            get
            {
                return _visibilityTextRepl;
            }
            set
            {
                _visibilityTextRepl = value;
                NotifyPropertyChanged("visibilityTextRepl");
            }
        }
        public bool replExtend
        {
            get
            {
                return _replExtend;
            }
            set
            {
                _replExtend = value;
            }
        }
        /// <summary>
        /// The visibility defaults are set before InitializeComponent, so bindings start with the
        /// collapsed reply view shown.
        /// </summary>
        public MessagingReplyPop(IcdfNotificationCRedef icd)
        {
            icdf = new IcdfNotificationCRedef();
            icdf = icd;
            visibilityDefaultRepl = System.Windows.Visibility.Visible;
            visibilityTextRepl = System.Windows.Visibility.Collapsed;
            InitializeComponent();
            InitView();
            this.Loaded += NotificationWindow_Loaded;
            // Marks the window closed so the polling threads exit their loops.
            this.Closed += (s, a) => isClosed = true;
        }

        private void InitView()
        {
            try
            {
                // Loads the localized caption for the "Message_Reply" key; any failure here,
                // including in registration, is swallowed silently.
                messageReply = Commonlib.LANBETECMethod.GetLanguageText("Message_Reply");
                // Registration is per instance, and Send broadcasts to all recipients, so one
                // CloseReplyPopMessage closes every open popup that registered.
                Messenger.Default.Register<CloseReplyPopMessage>(this, CloseReplyMessage);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 关闭消息窗口
        /// </summary>
        /// <param name="obj"></param>
        private void CloseReplyMessage(CloseReplyPopMessage obj)
        {
            try
            {
                if (self != null)
                {
                    // The message can arrive on any thread, so the animation is marshalled to the
                    // UI dispatcher.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new DeleFunc(() =>
                    {
                        System.Windows.Media.Animation.DoubleAnimation animation = new System.Windows.Media.Animation.DoubleAnimation();
                        animation.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(50));

                        animation.Completed += (s, a) =>
                        {
                            self.Close();
                        };

                        // Slides Left from rightReply - ActualWidth to the work-area edge over 50
                        // ms and closes on completion; e.g. width 1920 and ActualWidth 360 animate
                        // 1560 → 1920.
                        animation.From = rightReply - self.ActualWidth;
                        animation.To = rightReply;
                        self.BeginAnimation(Window.LeftProperty, animation);
                    }));
                }
            }
            catch (Exception) { }
        }
        // 页面加载
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The popup is only positioned and animated when do-not-disturb is off; otherwise
                // it stays wherever it was placed.
                self = sender as MessagingReplyPop;
                if (self != null && !Model.DataContainer.IsNonDisturb)
                {
                    // Forces a layout pass so ActualWidth and ActualHeight are measured before
                    // they are used for positioning.
                    self.UpdateLayout();

                    Thread thread = new Thread(() =>
                    {
                        try
                        {

                        }

                        catch (Exception ex)
                        {
                            log.Error(ex.Message);
                        }
                    });
                    thread.IsBackground = true;
                    thread.Start();

                    rightReply = SystemParameters.WorkArea.Width;
                    // Positions the bottom edge at TopForm; e.g. TopForm 900 and ActualHeight 146
                    // give Top 754.
                    self.Top = self.TopForm - self.ActualHeight;
                    System.Windows.Media.Animation.DoubleAnimation animation = new System.Windows.Media.Animation.DoubleAnimation();
                    animation.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(50));
                    animation.From = rightReply;
                    // Slides in from off-screen to 24 units left of the right edge; with width
                    // 1920 and ActualWidth 360, Left goes 1920 → 1536.
                    animation.To = rightReply - self.ActualWidth - 24;
                    self.BeginAnimation(Window.LeftProperty, animation);

                    // Local flag captured by the auto-close thread; it is cleared on the UI thread
                    // once the slide-out starts, which ends the loop.
                    bool showPop = true;
                    Thread firstThread = new Thread(() =>
                     {
                         bool isFirstPop = false;
                         // Polls every 50 ms until a phone call appears, the reply box gains focus
                         // or the window closes, then moves the popup 150 units above the bottom
                         // of the work area, once.
                         while (!isFirstPop && !DataContainer.IsGetReplyFocused && !isClosed)
                         {
                             System.Threading.Thread.Sleep(50);
                             if (Entity.Message.PhoneInfoMessages.phoneCall != null && !isFirstPop)
                             {
                                 Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                                    new DeleFunc(() =>
                                    {
                                        self.Top = SystemParameters.WorkArea.Height - 150 - self.ActualHeight;
                                        isFirstPop = true;
                                    }));
                             }
                         }
                     });
                    firstThread.IsBackground = true;
                    firstThread.Start();
                    Thread threadSec = new Thread(() =>
                   {
                       // Every 5 seconds the check runs on the UI thread; if neither the mouse nor
                       // the keyboard is on the popup, it slides out and closes, otherwise the
                       // thread waits another 5 seconds.
                       while (showPop && !isClosed)
                       {
                           System.Threading.Thread.Sleep(5000);
                           Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                                   new DeleFunc(() =>
                                   {
                                       if (!isFouse && !isKeyBoardForces)
                                       {
                                           animation = new System.Windows.Media.Animation.DoubleAnimation();
                                           animation.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(50));

                                           animation.Completed += (s, a) =>
                                           {
                                               self.Close();
                                           };

                                           animation.From = rightReply - self.ActualWidth;
                                           animation.To = rightReply;
                                           self.BeginAnimation(Window.LeftProperty, animation);
                                           showPop = false;
                                       }
                                   }));
                       }

                   });
                    threadSec.IsBackground = true;
                    threadSec.Start();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        // 收起与展开
        private void ExtendMessageTem03(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image image = sender as Image;
                // The image Tag holds the notification key, which is looked up in
                // DataContainer.list to count the messages.
                object key = image.Tag;
                // Marks the click handled so it does not bubble on to ancestor mouse handlers such
                // as drag or double-click.
                e.Handled = true;
                IcdfNotificationCRedef item = DataContainer.list.FirstOrDefault(p => p.key == key.ToString());
                //展开
                if (replExtend == false)
                {
                    visibilityDefaultRepl = System.Windows.Visibility.Collapsed;
                    visibilityTextRepl = System.Windows.Visibility.Visible;
                    image.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageUp.png"));
                    replExtend = true;
                    // Each message adds 59 units to a 97-unit base; e.g. 3 messages give 97 + 177
                    // = 274, and Top moves up so the bottom edge stays at TopForm.
                    this.Height = 97 + item.expandedChild.messagingStyleState.message.Count * 59;
                    Top = self.TopForm - this.Height;   //向上移动
                }
                else
                {
                    visibilityDefaultRepl = System.Windows.Visibility.Visible;
                    visibilityTextRepl = System.Windows.Visibility.Collapsed;
                    image.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/NotifyMessageDown.png"));
                    replExtend = false;
                    // Collapsing returns to the fixed 146-unit height, again keeping the bottom
                    // edge at TopForm.
                    this.Height = 146;
                    Top = (self.TopForm - this.Height);
                }
            }
            catch (Exception) { }
        }
        //快捷回复
        private void ReplyMessage_Click(object sender, MouseButtonEventArgs e)
        {  //点击回复发送输入框内容

            try
            {
                ReplyMsg replyMsg = new ReplyMsg();
                var img = sender as TextBlock;
                // The sender's Tag carries the notification key used both to find the item and to
                // address the reply.
                object key = img.Tag;
                IcdfNotificationCRedef item = DataContainer.list.FirstOrDefault(p => p.key == key.ToString());
                // The typed text is read from the item before its replyMessage is cleared, so the
                // box empties while the captured text is still sent.
                string replyMessage = item.contractedChild.replyMessage;
                item.contractedChild.replyMessage = "";
                replyMsg.NotificationKey = key?.ToString();
                replyMsg.ReplyText = replyMessage;
                log.Debug(replyMsg);
                // Records a report for the item's package with value "1" before handing the reply
                // to the native layer.
                DataReportHelper.ReportK002(item.pkgName, "1");

                LoadDll.GetInstance().ReadReplyMessage(replyMsg);
                // Clearing this lets the five-second auto-close resume after a reply is sent.
                isKeyBoardForces = false;
            }
            catch (Exception) { }
        }

        #region 页面拖动效果
        /// <summary>
        /// Drag state: true between mouse down and up; startPosition.X holds the pointer X minus
        /// the transform offset at press time.
        /// </summary>
        bool isGragging = false;
        Point startPosition;
        /// <summary>
        /// 按下左键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var grid = sender as Grid;
                string key = grid.Tag?.ToString();
                // Pressing the grid first broadcasts a ClickPopMessage with the grid's Tag key,
                // then starts a drag.
                ClickPopMessage clickPopMessage = new ClickPopMessage();
                clickPopMessage.key = key;
                Messenger.Default.Send(clickPopMessage);
                isGragging = true;
                UIElement img = sender as UIElement;

                Point currentPosition = e.GetPosition(this.Parent as UIElement);
                // The element's RenderTransform must be a TranslateTransform; subtracting its
                // current X lets a drag continue from the existing offset.
                TranslateTransform x = img.RenderTransform as TranslateTransform;

                startPosition.X = currentPosition.X - x.X;

                // Capturing the mouse keeps move and up events coming even when the pointer leaves
                // the element.
                img.CaptureMouse();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 松开左键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UIElement img = sender as UIElement;

                if (isGragging == true && img != null)
                {
                    Point currentPosition = e.GetPosition(this.Parent as UIElement);

                    TranslateTransform x = img.RenderTransform as TranslateTransform;

                    // Final offset decides the outcome: strictly between -200 and 200 (but
                    // non-zero) snaps back to 0; exactly 0, a press without movement, clears reply
                    // focus and broadcasts close; ±200 or more closes this window directly. E.g.
                    // 120 snaps back, 250 closes.
                    x.X = currentPosition.X - startPosition.X;

                    if (x.X < 200 && x.X > 0)
                    {
                        x.X = 0;
                    }
                    else if (x.X < 0 && x.X > -200)
                    {
                        x.X = 0;
                    }
                    else if (x.X == 0)
                    {
                        DataContainer.IsGetReplyFocused = false;
                        Messenger.Default.Send(new CloseReplyPopMessage());
                    }
                    else
                    {
                        Close();
                    }
                }

                // Reset after every release, whether or not a drag was in progress.
                isGragging = false;

                img.ReleaseMouseCapture();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Any movement over the grid marks the popup as hovered, pausing auto-close even
                // when no drag is active.
                isFouse = true;
                UIElement img = sender as UIElement;

                if (isGragging == true && img != null)
                {
                    Point currentPosition = e.GetPosition(this.Parent as UIElement);

                    TranslateTransform x = img.RenderTransform as TranslateTransform;

                    // Moves the element horizontally with the pointer while dragging; only X
                    // changes.
                    x.X = currentPosition.X - startPosition.X;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mouse_leave(object sender, MouseEventArgs e)
        {
            // Leaving re-enables auto-close and hides the close image.
            isFouse = false;
            ImageClose.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// 关闭弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClosePopMessage(object sender, MouseButtonEventArgs e)
        {
            DataContainer.IsGetReplyFocused = false;
            Messenger.Default.Send(new CloseReplyPopMessage());
        }
        /// <summary>
        /// 两次鼠标事件后，弹出投屏窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Each click starts its own 400 ms timer that resets the count; a second click
                // before that timer fires makes i even and counts as a double-click.
                i++;
                var btn = sender as Grid;
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 400);
                timer.Tick += delegate
                {
                    timer.IsEnabled = false;
                    i = 0;
                };
                timer.IsEnabled = true;

                if (i % 2 == 0)
                {
                    timer.IsEnabled = false;
                    i = 0;

                    // The device Wi-Fi address becomes the peer IP; an empty one means casting is
                    // not started and the popup stays open.
                    string wifiIp = ConstDefine.CurrentDeviceInfo.Wifiip;
                    if (string.IsNullOrEmpty(wifiIp))
                    {
                        Global.Strpeerip = "";
                        Console.WriteLine("IP is null");
                    }
                    else
                    {
                        Global.Strpeerip = wifiIp;
                    }
                    //点击弹窗后，投屏，且跳转到对应app
                    if (!string.IsNullOrEmpty(Global.Strpeerip))
                    {
                        Messenger.Default.Send(new CastMessages());
                        Messenger.Default.Send(new ShowImCastMessage());
                        // The notification key is wrapped in a protobuf StringValue for
                        // ReadNotificationClicked, after the cast messages are sent.
                        StringValue result = new StringValue();
                        result.Value = btn.Tag.ToString();
                        LoadDll.GetInstance().ReadNotificationClicked(result);
                        // Clears focus state and Topmost before broadcasting close, so a following
                        // popup does not inherit them.
                        DataContainer.IsGetReplyFocused = false;
                        this.Topmost = false;
                        Messenger.Default.Send(new CloseReplyPopMessage());
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 关闭弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseMessageTem(object sender, MouseButtonEventArgs e)
        {
            // Same as ClosePopMessage, but it also drops Topmost first.
            DataContainer.IsGetReplyFocused = false;
            this.Topmost = false;
            Messenger.Default.Send(new CloseReplyPopMessage());
        }
        #endregion

        private void ReplyMessage_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Setting the shared flag stops the phone-call repositioning loop, and Topmost keeps
            // the popup above other windows while the user types.
            DataContainer.IsGetReplyFocused = true;
            this.Topmost = true;
            isKeyBoardForces = true;
        }

        private void ReplyMessage_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Reverses all three changes made on focus, so auto-close and normal stacking resume.
            DataContainer.IsGetReplyFocused = false;
            this.Topmost = false;
            isKeyBoardForces = false;
        }
    }
}
