/*
 * Places, stacks and animates popup notice windows at the bottom right of the work area through a
 * lazily built singleton. AddNotice and CloseNotice set the start position on the UI thread. They
 * then queue the storyboard work on a thread-pool task that waits on addEvent or removeEvent, so
 * adds run one after another and removes run one after another. AddAnimation and RemoveAnimation
 * release the matching event when their storyboard completes. noticeList, guarded by noticeLocker
 * while a storyboard is built, holds the listed cards with index 0 lowest on screen and the last
 * index highest. DirectShowNotice and DirectCloseNotice slide a single card without touching that
 * list. CheckAndClose and CloseAllNotice broadcast Messenger messages under the CloseNoticeMsg
 * token.
 */
using Slogan.Entity.Message;
using Slogan.Model.Notice;
using Slogan.View;
using Slogan.View.PopWindows;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using Slogan.View.View_OS13._1;

namespace Slogan
{
    /// <summary>
    /// 通知管理类，根据通知类型，管理新弹出的通知窗口
    /// </summary>
    public class NoticeManager
    {
        /// <summary>
        /// 通知（关闭所有类型）
        /// </summary>
        public const string Notice_All = "Notice_All";
        /// <summary>
        /// 通知（应用中转服务）
        /// </summary>
        public const string Notice_AppRelay = "Notice_AppRelay";
        /// <summary>
        /// 通知（物流循环服务）
        /// </summary>
        public const string Notice_MaterialFlow = "Notice_MaterialFlow";
        /// <summary>
        /// 通知（链路二维码）
        /// </summary>
        public const string Notice_Verification = "Notice_Verification";
        /// <summary>
        /// 通知（设备已连接）
        /// </summary>
        public const string Notice_Connected = "Notice_Connected";
        /// <summary>
        /// 通知（短信通知）
        /// </summary>
        public const string Notice_IcdfNotification = "Notice_IcdfNotification";
        /// <summary>
        /// 通知（剪切板通知）
        /// </summary>
        public const string Notice_ClipBoard = "Notice_ClipBoard";
        /// <summary>
        /// 通知（剪切板通知第一次）
        /// </summary>
        public const string Notice_ClipBoardFirst = "Notice_ClipBoardFirst";
        /// <summary>
        /// 通知（PC局域网关）
        /// </summary>
        public const string Notice_PcTurnOnWLAN = "Notice_PcTurnOnWLAN";
        /// <summary>
        /// 通知（手机局域网关）
        /// </summary>
        public const string Notice_PhoneTurnOnWLAN = "Notice_PhoneTurnOnWLAN";

        /// <summary>
        /// 当前已显示的通知
        /// </summary>
        private readonly List<Window> noticeList;
        /// <summary>
        /// 窗口的实际高度
        /// </summary>
        private readonly double Height;
        /// <summary>
        /// 窗口的实际宽度
        /// </summary>
        public double ActualWidth { get; private set; }

        /// <summary>
        /// 通知列表互斥操作锁
        /// </summary>
        private readonly object noticeLocker = new object();
        /// <summary>
        /// 通知列表增加操作等待锁
        /// </summary>
        private AutoResetEvent addEvent = new AutoResetEvent(true);
        /// <summary>
        /// 通知列表减少操作等待锁
        /// </summary>
        private AutoResetEvent removeEvent = new AutoResetEvent(true);

        /// <summary>
        /// 通知窗口的实例
        /// </summary>
        private static NoticeManager instance = null;

        /// <summary>
        /// 获取通知窗口的实例
        /// </summary>
        public static NoticeManager Instance
        {
            // Double-checked lock: the outer check skips locking once the instance is built, and
            // the inner check stops two threads that both saw null from each creating an instance.
            get
            {
                if (instance == null)
                {
                    lock (instanceLocker)
                    {
                        if (instance == null)
                        {
                            instance = new NoticeManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 私有化构造函数
        /// </summary>
        private NoticeManager()
        {
            // The work area's bottom and right edge are captured once, here. AddNotice,
            // AddAnimation and RemoveAnimation compute every position from these two values, while
            // the Direct methods read SystemParameters each time.
            Height = SystemParameters.WorkArea.Bottom;
            ActualWidth = SystemParameters.WorkArea.Right;

            noticeList = new List<Window>();
        }

        /// <summary>
        /// 获取类型的一个静态对象实例（静态锁的状态下）
        /// </summary>
        private static readonly object instanceLocker = new object();

        /// <summary>
        /// 析构函数
        /// </summary>
        ~NoticeManager()
        {
            // Both events are signalled before being disposed, so any task blocked in WaitOne is
            // released. The finally block clears the static instance in every case, so the next
            // Instance call builds a fresh manager.
            lock (instanceLocker)
            {
                try
                {
                    if (addEvent != null)
                    {
                        addEvent.Set();
                        addEvent.Dispose();
                        addEvent = null;
                    }
                    if (removeEvent != null)
                    {
                        removeEvent.Set();
                        removeEvent.Dispose();
                        removeEvent = null;
                    }
                }
                catch (Exception) { }
                finally
                {
                    instance = null;
                }
            }
        }

        #region LOG
        /// <summary>
        /// 日志
        /// </summary>
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(NoticeManager));
        #endregion

        /// <summary>
        /// 显示弹窗通知
        /// </summary>
        /// <param name="noticeCard">一个新的通知窗口</param>
        /// <param name="Completed">通知弹出后，执行该回调</param>
        public void DirectShowNotice(Window noticeCard, Action Completed = null)
        {
            try
            {
                if (noticeCard == null)
                    return;
                // Runs on a pool thread alongside the slide-in below, not before it, and asks
                // every other notice kind to close.
                Task.Run(() => { CheckAndClose(noticeCard); });
                Application.Current.Dispatcher.Invoke(() =>
                {
                    noticeCard.UpdateLayout();//更新窗口大小，确保ActualHeight计算正确
                    //设置新窗口出现的位置
                    noticeCard.Top = SystemParameters.WorkArea.Height - noticeCard.ActualHeight - 8;

                    // Top was set 8 px above the work area height. Left slides in 50 ms from the
                    // work area width to 14 px inside it; for example, a width of 1920 and a card
                    // width of 360 give From 1920 and To 1546.
                    DoubleAnimation showDoubleAnimation = new DoubleAnimation();
                    showDoubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(50));
                    showDoubleAnimation.From = SystemParameters.WorkArea.Width;//测试，wpf会直接取现有的做为动画的起始距离
                    showDoubleAnimation.To = SystemParameters.WorkArea.Width - noticeCard.ActualWidth - 14;//测试，wpf会直接取现有的做为动画的起始距离
                    // Completed runs when the slide ends, after Dispatcher.Invoke has already
                    // returned.
                    showDoubleAnimation.Completed += new EventHandler((a, b) =>
                    {
                        Completed?.Invoke();
                    });
                    noticeCard.BeginAnimation(Window.LeftProperty, showDoubleAnimation);
                });
            }
            catch (Exception err)
            {
                log.Debug("NoticeManager.DirectShowNotice:" + err.Message);
            }
        }

        /// <summary>
        /// 隐藏弹窗通知
        /// </summary>
        /// <param name="noticeCard">通知窗口</param>
        /// <param name="Completed">通知弹出后，执行该回调</param>
        public void DirectCloseNotice(Window noticeCard, Action Completed = null)
        {
            try
            {
                if (noticeCard == null)
                    return;
                // With no From, the slide starts at the card's current Left and ends at the work
                // area width, off screen. The window is not closed or hidden here.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DoubleAnimation closeDoubleAnimation = new DoubleAnimation();
                    closeDoubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(50));
                    closeDoubleAnimation.To = SystemParameters.WorkArea.Width;//测试，wpf会直接取现有的做为动画的起始距离
                    closeDoubleAnimation.Completed += new EventHandler((a, b) =>
                    {
                        Completed?.Invoke();
                    });
                    noticeCard.BeginAnimation(Window.LeftProperty, closeDoubleAnimation);
                });
            }
            catch (Exception err)
            {
                log.Debug("NoticeManager.DirectCloseNotice:" + err.Message);
            }
        }

        /// <summary>
        /// Sends the CloseNoticeMsg token once with each notice key except the key of noticeCard's
        /// own type, so recipients on that token get every other kind. PopCutboardWindow maps to
        /// Notice_ClipBoardFirst and PopCutboardWindowTips to Notice_ClipBoard. A window of none of
        /// these types sends all nine keys.
        /// </summary>
        private void CheckAndClose(Window noticeCard)
        {
            try
            {
                if (!(noticeCard is NoticeWin_AppRelay))
                    Messenger.Default.Send(Notice_AppRelay, "CloseNoticeMsg");
                if (!(noticeCard is NoticeWin_Connected))
                    Messenger.Default.Send(Notice_Connected, "CloseNoticeMsg");
                if (!(noticeCard is NoticeWin_MaterialCirculation))
                    Messenger.Default.Send(Notice_MaterialFlow, "CloseNoticeMsg");
                if (!(noticeCard is NoticeWin_Verification))
                    Messenger.Default.Send(Notice_Verification, "CloseNoticeMsg");
                if (!(noticeCard is PopPhoneMessageBox))
                    Messenger.Default.Send(Notice_IcdfNotification, "CloseNoticeMsg");
                if (!(noticeCard is PopCutboardWindow))
                    Messenger.Default.Send(Notice_ClipBoardFirst, "CloseNoticeMsg");
                if (!(noticeCard is PopCutboardWindowTips))
                    Messenger.Default.Send(Notice_ClipBoard, "CloseNoticeMsg");
                if (!(noticeCard is NoticeWin_PCTurnOnWLAN))
                    Messenger.Default.Send(Notice_PcTurnOnWLAN, "CloseNoticeMsg");
                if (!(noticeCard is NoticeWin_PhoneTurnOnWLAN))
                    Messenger.Default.Send(Notice_PhoneTurnOnWLAN, "CloseNoticeMsg");
            }
            catch (Exception err)
            {
                log.Debug("NoticeManager.CheckAndClose:" + err.Message);
            }
        }

        /// <summary>
        /// 隐藏所有的通知
        /// </summary>
        public void CloseAllNotice()
        {
            // Both messages go out from a pool thread: Notice_All first, then a ShowNoticeMsg for
            // AppRelay carrying a new AppRelayRev. Failures are only logged.
            Task.Run(() =>
            {
                try
                {
                    Messenger.Default.Send(Notice_All, "CloseNoticeMsg");
                    Messenger.Default.Send(new ShowNoticeMsg("AppRelay") { NoticeParam = new AppRelayRev() }, "ShowNoticeMsg");
                }
                catch (Exception err)
                {
                    log.Debug("NoticeManager.CloseAllNotice.Err:" + err.Message);
                }
            });
        }

        /// <summary>
        /// 添加一个新的通知窗口
        /// </summary>
        /// <param name="noticeCard">一个新的通知窗口</param>
        /// <param name="isAddTop">是否置顶</param>
        /// <param name="userAnimation">用户自定义动画</param>
        /// <param name="Completed">动画执行完毕的回调函数</param>
        public void AddNotice(Window noticeCard, bool isAddTop = false, List<Timeline> userAnimation = null, Action Completed = null)
        {
            if (noticeCard == null)
                return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Start position: Top is the work area bottom minus 66 and minus the card's
                    // Height, and with isAddTop also minus the ActualHeight of every listed card;
                    // Left is the right edge, off screen. Example: bottom 1040, card 120 and two
                    // listed cards of 120 each give Top 854 for bottom placement and 614 for top
                    // placement.
                    double totalHeight = 66;
                    if (isAddTop)
                    {
                        foreach (var item in noticeList)
                        {
                            totalHeight += item.ActualHeight;
                        }
                    }
                    totalHeight += noticeCard.Height;
                    noticeCard.Top = Height - totalHeight;
                    noticeCard.Left = ActualWidth;
                    // addEvent starts signalled, so the first add passes at once. Each later add
                    // blocks here on a pool thread until the previous add storyboard's Completed
                    // sets the event, which keeps the UI thread free while adds wait their turn.
                    Task.Run(() =>
                    {
                        addEvent.WaitOne();//这里加锁的原因是：通知窗口动画最好是按照顺序依次执行的
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            AddAnimation(noticeCard, isAddTop, userAnimation, Completed);
                        });
                    });
                }
                catch (Exception)
                {
                    //NOP
                }
            });
        }

        /// <summary>
        /// 关闭指定通知窗口
        /// </summary>
        /// <param name="noticeCard">一个新的通知窗口</param>
        /// <param name="userAnimation">用户自定义动画</param>
        /// <param name="Completed">动画执行完毕的回调函数</param>
        public void CloseNotice(Window noticeCard, List<Timeline> userAnimation = null, Action Completed = null)
        {
            if (noticeCard == null)
                return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Uses the same queueing as AddNotice but on removeEvent, so removes are
                    // ordered among themselves yet can overlap an add that is still animating.
                    Task.Run(() =>
                    {
                        removeEvent.WaitOne();//这里加锁的原因是：通知窗口动画最好是按照顺序依次执行的
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            RemoveAnimation(noticeCard, userAnimation, Completed);
                        });
                    });
                }
                catch (Exception)
                {
                    //NOP
                }
            });
        }

        /// <summary>
        /// 新增通知动画
        /// </summary>
        /// <param name="noticeCard">一个新的通知窗口</param>
        /// <param name="isAddTop">是否置顶</param>
        /// <param name="userAnimation">用户自定义动画</param>
        /// <param name="Completed">动画执行完毕的回调函数</param>
        private void AddAnimation(Window noticeCard, bool isAddTop, List<Timeline> userAnimation = null, Action Completed = null)
        {
            // Builds one storyboard. When the card goes at the bottom, every listed card first
            // moves up by the new card's Height, and then the new card slides in.
            lock (noticeLocker)
            {
                Storyboard sb = new Storyboard();
                if (!isAddTop)//向上弹起
                {
                    //计算累计高度
                    double totalHeight = noticeCard.Height * -1;
                    // Walks from the last (highest) card down to index 0 with starts staggered 50
                    // ms apart; each target is the card's current Top minus the new card's Height.
                    // Example: three listed cards start moving at 0, 50 and 100 ms.
                    for (int i = 0; i < noticeList.Count; i++)
                    {
                        var item = noticeList[noticeList.Count - 1 - i];
                        DoubleAnimation noticeMove = new DoubleAnimation
                        {
                            To = item.Top + totalHeight,
                            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
                            Duration = TimeSpan.FromMilliseconds(120),
                            BeginTime = TimeSpan.FromMilliseconds(50 * i)
                        };
                        Storyboard.SetTarget(noticeMove, item);
                        Storyboard.SetTargetProperty(noticeMove, new PropertyPath(Window.TopProperty));
                        sb.Children.Add(noticeMove);
                    }
                }
                if (userAnimation == null || userAnimation.Count == 0)
                {
                    // The default slide-in ends 24 px inside the right edge and starts after 60 ms
                    // per animation already in the storyboard: 180 ms after three moves, at once
                    // with none. A user animation list replaces only this slide-in; the moves
                    // above still run.
                    double to = ActualWidth - noticeCard.Width - 24;
                    DoubleAnimation doubleAnimation = new DoubleAnimation(to, TimeSpan.FromMilliseconds(100))
                    {
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
                        BeginTime = TimeSpan.FromMilliseconds(60 * sb.Children.Count)
                    };
                    Storyboard.SetTarget(doubleAnimation, noticeCard);
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Window.LeftProperty));
                    sb.Children.Add(doubleAnimation);
                }
                else
                {
                    foreach (var item in userAnimation)
                    {
                        sb.Children.Add(item);
                    }
                }
                // Completion clears the storyboard, runs the caller's callback, and only then lets
                // the next queued add proceed.
                sb.Completed += (a, b) =>
                {
                    sb.Children.Clear();
                    Completed?.Invoke();
                    addEvent.Set();
                };
                // The list is updated before Begin, so a remove that takes the lock meanwhile
                // already sees the card. Top placements are appended as the highest card; bottom
                // placements go to index 0.
                if (isAddTop)
                    noticeList.Add(noticeCard);
                else
                {
                    noticeList.Insert(0, noticeCard);
                }
                sb.Begin();
            }
        }

        /// <summary>
        /// 关闭通知动画
        /// </summary>
        /// <param name="noticeCard">一个新的通知窗口</param>
        /// <param name="userAnimation">用户自定义动画</param>
        /// <param name="Completed">动画执行完毕的回调函数</param>
        private void RemoveAnimation(Window noticeCard, List<Timeline> userAnimation = null, Action Completed = null)
        {
            lock (noticeLocker)
            {
                // A card that isn't listed must still release removeEvent, or every later
                // CloseNotice would wait on it forever.
                if (!noticeList.Contains(noticeCard))
                {
                    removeEvent.Set();
                    return;
                }
                // Read before the card fades and slides out; the cards above it move down by this
                // amount.
                var noticeCardActualHeight = noticeCard.ActualHeight;
                Storyboard sb = new Storyboard();
                // Default exit: Left goes to the right edge and Opacity to 0, together, in 100 ms.
                if (userAnimation == null || userAnimation.Count == 0)
                {
                    DoubleAnimation offsetDoubleAnimation = new DoubleAnimation(ActualWidth, TimeSpan.FromMilliseconds(100))
                    {
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                    };
                    DoubleAnimation opacityDoubleAnimation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(100))
                    {
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                    };
                    //执行自定义动画
                    Storyboard.SetTarget(offsetDoubleAnimation, noticeCard);
                    Storyboard.SetTargetProperty(offsetDoubleAnimation, new PropertyPath(Window.LeftProperty));
                    Storyboard.SetTarget(opacityDoubleAnimation, noticeCard);
                    Storyboard.SetTargetProperty(opacityDoubleAnimation, new PropertyPath("Opacity"));
                    sb.Children.Add(offsetDoubleAnimation);
                    sb.Children.Add(opacityDoubleAnimation);
                }
                else
                {
                    foreach (var item in userAnimation)
                    {
                        sb.Children.Add(item);
                    }
                }
                //改变移动的距离
                int index = noticeList.IndexOf(noticeCard);
                // Only cards after the removed one in the list, which sit above it on screen, move
                // down. BeginTime uses the growing child count: with the two default animations
                // the first mover starts at 160 ms and the next at 240 ms.
                for (int i = index + 1; i < noticeList.Count; i++)
                {
                    Window item = noticeList[i];
                    DoubleAnimation noticeMove = new DoubleAnimation
                    {
                        To = item.Top + noticeCardActualHeight,
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
                        Duration = TimeSpan.FromMilliseconds(200),
                        BeginTime = TimeSpan.FromMilliseconds(80 * sb.Children.Count)
                    };
                    Storyboard.SetTarget(noticeMove, item);
                    Storyboard.SetTargetProperty(noticeMove, new PropertyPath(Window.TopProperty));
                    sb.Children.Add(noticeMove);
                }
                // The card leaves noticeList only when the storyboard completes, so until then it
                // still counts in AddNotice's isAddTop height sum. Only after that is the next
                // queued remove let through.
                sb.Completed += (a, b) =>
                {
                    noticeList.Remove(noticeCard);
                    sb.Children.Clear();
                    Completed?.Invoke();
                    removeEvent.Set();
                };
                sb.Begin();
            }
        }
    }
}
