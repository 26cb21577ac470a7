/*
 * Shows the phone notifications held in the shared DataContainer.list as a scrolling WPF list, and
 * turns user gestures on each row into messenger broadcasts and calls to the LoadDll back end. A
 * NotifiListSend message makes getList copy the shared list, reconcile the bound lists collection
 * with that copy on the dispatcher, lay out the first row expanded and the rest collapsed, and
 * announce whether any rows remain. Close buttons and a sideways drag remove a row from the shared
 * list, send NotifiListSend so getList runs again, and report the removed key to the back end.
 * Expand buttons toggle the per-row visibility flags the bindings read, reply, action and
 * double-click handlers forward row data to the back end, and Loaded handlers pin row heights.
 * Messenger registrations exist only for instances built with the parameterless constructor; they
 * are refreshed on Loaded and dropped on Unloaded.
 */
using GalaSoft.MvvmLight.Messaging;
using Google.Protobuf.WellKnownTypes;
using log4net;
using PelveFen.Entity.Message;
using Slogan.CommManager;
using Slogan.Entity.Message;
using Slogan.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static System.Windows.MessageBox;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// Interaction logic for MessageCollection.xaml
    /// </summary>
    public partial class MessageCollection : BaseControl
    {
        private DataContainer dc;

        /// <summary>
        /// Several handlers assign this from DataContainer.GetDataContainer(); each assignment
        /// raises a change notification named Dc.
        /// </summary>
        public DataContainer Dc
        {
            get { return dc; }
            set
            {
                dc = value;
                NotifyPropertyChanged("Dc");
            }
        }

        public static readonly System.Windows.DependencyProperty visibilityChangeProper =
            DependencyProperty.Register("ChangeHeight",
            typeof(System.Windows.Visibility), typeof(MessageCollection));
        public Visibility ChangeHeight { get; set; }

        /// <summary>
        /// Static, so one list of PopPhoneMessageBox windows is shared by every MessageCollection
        /// instance.
        /// </summary>
        public static List<Slogan.View.PopWindows.PopPhoneMessageBox> dialog = new List<Slogan.View.PopWindows.PopPhoneMessageBox>();
        /// <summary>
        /// Static row heights recorded by the Loaded handlers of chat and inbox rows, with
        /// fallbacks of 328 and 251 when the measured value is too small; all instances share them.
        /// </summary>
        private static double messageHeight;
        private static double inboxHeight;

        protected ILog log = LogManager.GetLogger(typeof(MessageCollection));
        public bool RegisterNotify = false;
        public static bool RegisterLists = false;
        public bool isClearFull = false;
        /// <summary>
        /// Static lock shared by all instances. getList holds it only while queueing its two
        /// dispatcher actions, so the pair from one call is queued back to back ahead of another
        /// locking caller's pair. The actions themselves run later on the UI thread, outside the
        /// lock.
        /// </summary>
        public static object lockObj = new object();

        /// <summary>
        /// Rows bound to the list box. Changes to a bound ObservableCollection must happen on the
        /// UI thread, which is why getList edits this instance inside Dispatcher.BeginInvoke.
        /// </summary>
        private ObservableCollection<Model.IcdfNotificationCRedef> _lists = new ObservableCollection<Model.IcdfNotificationCRedef>();
        /// <summary>
        /// Replacing the collection through this setter raises a lists notification; getList only
        /// edits the current instance in place.
        /// </summary>
        public ObservableCollection<Model.IcdfNotificationCRedef> lists
        {
            get
            {
                return _lists;
            }
            set
            {
                _lists = value;
                NotifyPropertyChanged("lists");
            }
        }


        /// <summary>
        /// Builds the visuals only. There is no messenger registration and no Loaded, Unloaded or
        /// wheel handler, so an instance made this way never receives NotifiListSend or
        /// ClickPopMessage and does not take over wheel scrolling.
        /// </summary>
        public MessageCollection(bool findRes)
        {
            InitializeComponent();
        }
        public MessageCollection()
        {
            InitializeComponent();

            log.Info("MessageCollection");
            // An empty Style replaces the default focus visual, so the list box draws no focus
            // rectangle when it has keyboard focus.
            ListBoxMessage.FocusVisualStyle = new Style();


            // Registering here lets messages sent before Loaded reach the control;
            // MessageCollection_Loaded removes and re-adds both registrations, and Unloaded drops
            // them.
            Messenger.Default.Register<NotifiListSend>(this, getList);//获取数据

            Messenger.Default.Register<ClickPopMessage>(this, ClickPopNotiftExtend);

            this.Loaded += new RoutedEventHandler(MessageCollection_Loaded);
            this.Unloaded += new RoutedEventHandler(MessageCollection_Unloaded);
            // PreviewMouseWheel tunnels, so this control sees wheel input before any inner element
            // and can drive Scrollcan itself.
            this.PreviewMouseWheel += new MouseWheelEventHandler(ucDepartmentView_PreviewMouseWheel);
            InitView();
        }

        private void MessageCollection_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every messenger registration for this instance. Loaded registers again, so
            // the control receives list and expand messages only while it is loaded.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Click counter used by DoubleClick. The for loops in getList declare their own i, which
        /// hides this field inside those loops.
        /// </summary>
        private int i = 0;
        /// <summary>
        /// Scrolls Scrollcan by half the wheel delta and clamps the offset to its range. With Delta
        /// = 120 the step is 60: an offset of 40 scrolling up becomes 0, and scrolling down from
        /// ScrollableHeight - 10 stops at ScrollableHeight. The event is marked handled only when
        /// the offset actually moves, so at either end the wheel input is left for other handlers.
        /// </summary>
        private void ucDepartmentView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = Scrollcan;
            if (scrollViewer == null)
                return;

            // Delta / 2 is integer division done before Abs, so an odd delta such as -121 gives a
            // step of 60.
            double scroll = Math.Abs(e.Delta / 2);
            double pos = 0;
            if (e.Delta > 0)
            {
                pos = Math.Max(0, scrollViewer.VerticalOffset - scroll);
            }
            else
            {

                pos = Math.Min(scrollViewer.ScrollableHeight, scrollViewer.VerticalOffset + scroll);
            }

            if (pos != scrollViewer.VerticalOffset)
            {
                scrollViewer.ScrollToVerticalOffset(pos);
                e.Handled = true;
            }
        }

        private void addNoti()
        {


        }
        public override void InitView()
        {
        }
        /// <summary>
        /// Handles NotifiListSend. A snapshot of the shared notifications is made, then on the UI
        /// thread lists is made to match it in two queued passes. The first inserts or moves rows
        /// so that position i holds temp[i] and sets the expanded or collapsed look of each row.
        /// The second deletes rows that are no longer in the snapshot. Each pass ends by sending
        /// ShowNotifyMessage when rows remain or ShowNonNotification when none do.
        /// </summary>
        private void getList(NotifiListSend obj)
        {
            try
            {
                // Rows with a negative Order stay in DataContainer.list but are left out of the
                // view. Building temp here, before dispatching, fixes the content that both queued
                // passes compare against.
                var temp = new ObservableCollection<Model.IcdfNotificationCRedef>(Model.DataContainer.list.Where(o => o.Order >= 0).OrderBy(o => o.Order));//防止list转换过程中报错

                lock (lockObj)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Walks the snapshot in order. After step i, positions 0 to i of lists
                        // equal temp[0] to temp[i], and stale rows drift toward the end. Example:
                        // lists [A,B,C] and temp [C,A]. Step 0 finds C at 2 and gives [C,B,A];
                        // step 1 finds A at 2 and gives [C,A,B]; the second pass then removes B.
                        for (int i = 0; i < temp.Count; i++)
                        {
                            // Contains and IndexOf use the model's equality. A new item goes in at
                            // i, which is a valid index because positions 0 to i-1 are already
                            // filled.
                            if (!lists.Contains(temp[i]))
                            {
                                lists.Insert(i, temp[i]);
                                // Each change also raises a lists property notification on top of
                                // the collection's own change events.
                                NotifyPropertyChanged("lists");
                            }
                            else
                            {
                                int index = lists.IndexOf(temp[i]);
                                try
                                {
                                    // Swaps the row at i with the one found at index rather than
                                    // moving a single item, so the displaced row stays in the list
                                    // and is either placed by a later step or removed by the
                                    // second pass.
                                    if (index != i)
                                    {
                                        var c1 = lists[i];
                                        var c2 = lists[index];
                                        lists.Remove(c1);
                                        lists.Remove(c2);

                                        // Both rows are removed first, so insertion goes to the
                                        // lower index first, which keeps the higher index pointing
                                        // at the intended slot. With i = 0 and index = 2 in
                                        // [A,B,C], removal leaves [B], then C goes to 0 and A to
                                        // 2.
                                        if (i < index)
                                        {
                                            lists.Insert(i, c2);
                                            lists.Insert(index, c1);
                                        }
                                        else
                                        {
                                            lists.Insert(index, c1);
                                            lists.Insert(i, c2);
                                        }
                                        NotifyPropertyChanged("lists");
                                    }
                                    else
                                    {
                                        // Same position: assigning the item again raises a Replace
                                        // change, so bound templates refresh with the current
                                        // item.
                                        lists[i] = temp[i];
                                        NotifyPropertyChanged("lists");
                                    }
                                }
                                catch { }
                            }
                        }

                        // Only the first row is shown expanded; the loop below resets every later
                        // row to its collapsed look.
                        var fmodel = lists.FirstOrDefault();
                        // This count still includes stale rows that the second pass has not
                        // removed yet; that pass sends the message again using the final count.
                        if (lists.Count > 0)
                        {
                            Messenger.Default.Send(new ShowNotifyMessage());
                        }
                        else
                        {
                            Messenger.Default.Send(new ShowNonNotification());
                        }

                        if (fmodel != null)
                        {
                            // The first row's layout depends on its expanded style and on whether
                            // its contracted part carries progress. Big picture with progress
                            // shows text and picture and hides the default view; without progress
                            // it shows default and picture and hides text. Styles not named in
                            // these branches keep whatever visibility flags they already had.
                            if (fmodel.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_PICTURE_STYLE)//如果第一条通知是大图类型
                            {
                                if (fmodel.contractedChild.progress != null)
                                {
                                    fmodel.visibilityDefault = Visibility.Collapsed;
                                    fmodel.visibilityText = Visibility.Visible;
                                    fmodel.visibilityPicture = Visibility.Visible;

                                }
                                else
                                {
                                    fmodel.visibilityDefault = Visibility.Visible; ;
                                    fmodel.visibilityText = Visibility.Collapsed;
                                    fmodel.visibilityPicture = Visibility.Visible;
                                }
                                fmodel.IsExtend = true;//如果是大图类型，显示下拉按钮
                                fmodel.Extend = true;//如果是大图类型，显示下拉按钮
                            }
                            else if (fmodel.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_TEXT_STYLE)//如果第一条通知是大文本类型
                            {
                                // Big text and inbox rows share one rule: with progress only the
                                // picture area is shown, otherwise only the text area.
                                if (fmodel.contractedChild.progress != null)
                                {
                                    fmodel.visibilityDefault = Visibility.Collapsed;
                                    fmodel.visibilityText = Visibility.Collapsed;
                                    fmodel.visibilityPicture = Visibility.Visible;
                                }
                                else
                                {
                                    fmodel.visibilityDefault = Visibility.Collapsed;
                                    fmodel.visibilityText = Visibility.Visible;
                                    fmodel.visibilityPicture = Visibility.Collapsed;
                                }
                                fmodel.IsExtend = true;
                                fmodel.Extend = true;
                            }
                            else if (fmodel.expandedChild.notificationStyle == NotificationStyleCRedef.InboxStyle)//如果第一条通知是收信箱类
                            {
                                if (fmodel.contractedChild.progress != null)
                                {
                                    fmodel.visibilityDefault = Visibility.Collapsed;
                                    fmodel.visibilityText = Visibility.Collapsed;
                                    fmodel.visibilityPicture = Visibility.Visible;
                                }
                                else
                                {
                                    fmodel.visibilityDefault = Visibility.Collapsed;
                                    fmodel.visibilityText = Visibility.Visible;
                                    fmodel.visibilityPicture = Visibility.Collapsed;
                                }
                                fmodel.IsExtend = true;
                                fmodel.Extend = true;
                            }
                            else if (fmodel.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                            {
                                // Chat rows set only the default and text flags; visibilityPicture
                                // keeps its previous value.
                                fmodel.visibilityDefault = Visibility.Collapsed;
                                fmodel.visibilityText = Visibility.Visible;
                                fmodel.IsExtend = true;//如果是聊天类型，显示下拉按钮
                                fmodel.Extend = true;//如果是聊天类型，显示下拉按钮
                            }

                        }

                        // Starts at 1 so the first row keeps the expanded state set above. Every
                        // other row of a known style goes back to the default view with IsExtend
                        // false; Extend is not changed here.
                        for (int z = 1; z < lists.Count; z++)
                        {
                            var otherModel = lists[z];

                            if (otherModel != null)
                            {
                                if (otherModel.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_PICTURE_STYLE)
                                {
                                    otherModel.visibilityDefault = Visibility.Visible;
                                    otherModel.visibilityText = Visibility.Collapsed;
                                    otherModel.visibilityPicture = Visibility.Collapsed;
                                    otherModel.IsExtend = false;
                                }
                                else if (otherModel.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_TEXT_STYLE)
                                {
                                    otherModel.visibilityDefault = Visibility.Visible;
                                    otherModel.visibilityText = Visibility.Collapsed;
                                    otherModel.visibilityPicture = Visibility.Collapsed;
                                    otherModel.IsExtend = false;
                                }
                                else if (otherModel.expandedChild.notificationStyle == NotificationStyleCRedef.InboxStyle)
                                {
                                    otherModel.visibilityDefault = Visibility.Visible;
                                    otherModel.visibilityText = Visibility.Collapsed;
                                    otherModel.visibilityPicture = Visibility.Collapsed;
                                    otherModel.IsExtend = false;
                                }
                                else if (otherModel.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                                {
                                    otherModel.visibilityDefault = Visibility.Visible;
                                    otherModel.visibilityText = Visibility.Collapsed;
                                    otherModel.IsExtend = false;
                                    // A collapsed chat row also hides the reply box
                                    // (ReplyMessage2) and shows ReplyMessage1 again, undoing what
                                    // ShowReplyButton_Click opened.
                                    otherModel.ReplyMessage2 = Visibility.Collapsed;
                                    otherModel.ReplyMessage1 = Visibility.Visible;
                                }
                            }
                        }
                        log.Info("getlist Message OK");
                    }), null);
                    // Queued after the first action at the same priority, so it runs once
                    // reconciliation is done and sees the rearranged list. Walking backwards keeps
                    // the indexes of unvisited rows valid while RemoveAt shifts the tail.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        for (int i = lists.Count - 1; i >= 0; i--)
                        {
                            if (!temp.Contains(lists[i]))
                            {
                                lists.RemoveAt(i);
                            }
                        }

                        NotifyPropertyChanged("lists");

                        if (lists.Count > 0)
                        {
                            Messenger.Default.Send(new ShowNotifyMessage());
                        }
                        else
                        {
                            Messenger.Default.Send(new ShowNonNotification());
                        }
                    }), null);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised while building the snapshot or queueing reach this catch;
                // failures inside the dispatcher actions happen later, outside this try.
                log.Error(ex.Message.ToString());
            }
        }

        /////2条消息  点击快捷消息展开执行此消息
        private void ClickPopNotiftExtend(ClickPopMessage obj)//点击2条消息提示列表展开每一条消息列表
        {
            // Handles ClickPopMessage by giving the row with the same key the expanded layout that
            // getList gives the first row, using the same per-style rules. It searches lists, the
            // bound rows, not DataContainer.list. An unknown or null key changes nothing, and
            // other rows are not collapsed here.
            var model = lists.FirstOrDefault(o => o.key == obj?.key);
            if (model != null)
            {
                if (model.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_PICTURE_STYLE)
                {
                    if (model.contractedChild.progress != null)
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Visible;
                        model.visibilityPicture = Visibility.Visible;

                    }
                    else
                    {
                        model.visibilityDefault = Visibility.Visible; ;
                        model.visibilityText = Visibility.Collapsed;
                        model.visibilityPicture = Visibility.Visible;
                    }
                    model.IsExtend = true;//如果是大图类型，显示下拉按钮
                    model.Extend = true;//如果是大图类型，显示下拉按钮
                }
                else if (model.expandedChild.notificationStyle == NotificationStyleCRedef.BIG_TEXT_STYLE)
                {
                    if (model.contractedChild.progress != null)
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Collapsed;
                        model.visibilityPicture = Visibility.Visible;
                    }
                    else
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Visible;
                        model.visibilityPicture = Visibility.Collapsed;
                    }
                    model.IsExtend = true;
                    model.Extend = true;
                }
                else if (model.expandedChild.notificationStyle == NotificationStyleCRedef.InboxStyle)
                {
                    if (model.contractedChild.progress != null)
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Collapsed;
                        model.visibilityPicture = Visibility.Visible;
                    }
                    else
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Visible;
                        model.visibilityPicture = Visibility.Collapsed;
                    }
                    model.IsExtend = true;
                    model.Extend = true;
                }
                else if (model.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                {
                    model.visibilityDefault = Visibility.Collapsed;//默认隐藏
                    model.visibilityText = Visibility.Visible;//聊天类型展示
                    model.IsExtend = true;//如果是聊天类型，显示下拉按钮
                    model.Extend = true;//如果是聊天类型，显示下拉按钮
                }

            }
        }
        private void MessageCollection_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the registrations removed at Unloaded. Each type is removed first so a
            // handler is never registered twice.
            Messenger.Default.Unregister<NotifiListSend>(this);
            Messenger.Default.Unregister<ClickPopMessage>(this);
            Messenger.Default.Register<NotifiListSend>(this, getList);
            Messenger.Default.Register<ClickPopMessage>(this, ClickPopNotiftExtend);
            // When the global flag says the notification data is already loaded, NotifiListSend is
            // sent at once so this control, registered just above, fills its list without waiting
            // for the next update.
            if (Commonlib.Global.MessageCountTrue)
            {
                Messenger.Default.Send(new NotifiListSend());
                log.Info("MessageCollection 数据先加载完成，再次Send");
            }
        }
        //关闭按钮
        private void CloseMessageTem01(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Close flow shared with the other close handlers and the drag-to-delete path. The
                // row is found by the key in the clicked image's Tag, and ongoing rows are kept.
                // Otherwise the row is removed from DataContainer.list, NotifiListSend makes
                // getList rebuild the view, the matching pop-up is closed by style, CloseMessage
                // is sent when the list becomes empty, and the key goes to the back end.
                var buttonOne = sender as System.Windows.Controls.Image;
                var param = buttonOne.Tag;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    // Any onGoing value other than true lets the row be closed.
                    if (true != model.onGoing)//代表非常驻通知，可以关闭
                    {
                        DataContainer.list.Remove(model);
                        // Sent after the removal so getList's snapshot no longer holds the row;
                        // the bound rows change only when its queued dispatcher actions run.
                        Messenger.Default.Send(new NotifiListSend());

                        if (model.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                        {
                            Messenger.Default.Send(new CloseReplyPopMessage());
                        }
                        else
                        {
                            Messenger.Default.Send(new CloseDefaultPopMessage());
                        }
                        // CloseMessage goes out only when the removed row was the last one.
                        if (DataContainer.list == null || DataContainer.list.Count == 0)
                        {
                            Messenger.Default.Send(new CloseMessage());
                        }

                        // The key is encoded to UTF-8 bytes and decoded back into a protobuf
                        // StringValue before it is passed to ReadConsumerDeleteKey.
                        var obj = new StringValue();
                        obj.Value = param.ToString();
                        var value = new UTF8Encoding();
                        byte[] buffer = value.GetBytes(obj.Value);
                        obj.Value = value.GetString(buffer);
                        LoadDll.GetInstance().ReadConsumerDeleteKey(obj);//后端删除
                    }

                }
            }
            catch (Exception ex)
            {
            }
        }
        //展开按钮
        private void ExtendMessageTem01(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Toggles the row whose key is in the image's Tag. Any exception, such as a key
                // that matches no row or a different parent nesting, is swallowed by the empty
                // catch, and the row keeps its state.
                var buttonTwo = sender as System.Windows.Controls.Image;
                var param = buttonTwo.Tag;
                var pName = buttonTwo.Parent as System.Windows.Controls.StackPanel;
                var pNames = pName.Parent as Grid;
                var pNames1 = pNames.FindName("DetailPicture") as System.Windows.Controls.StackPanel;
                var pNames2 = pNames.Parent as Grid;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                // Expanding mirrors getList's big-picture rule: with progress, text and picture
                // are shown; without it, default and picture. Collapsing hides text and picture
                // and shows the default view.
                if (model.IsExtend == false)
                {
                    if (model.contractedChild.progress != null)
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Visible;
                        model.visibilityPicture = Visibility.Visible;
                    }
                    else
                    {
                        model.visibilityDefault = Visibility.Visible; ;
                        model.visibilityText = Visibility.Collapsed;
                        model.visibilityPicture = Visibility.Visible;
                    }
                    var obj = pNames.FindName("DetailPicture") as System.Windows.Controls.StackPanel;
                    model.IsExtend = true;
                }
                else
                {
                    model.visibilityDefault = Visibility.Visible;
                    model.visibilityText = Visibility.Collapsed;
                    model.visibilityPicture = Visibility.Collapsed;
                    model.IsExtend = false;
                }
            }
            catch (Exception ex)
            {
            }
        }
        //关闭按钮
        private void CloseMessageTemp02(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var buttonOne = sender as System.Windows.Controls.Image;
                var param = buttonOne.Tag;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    if (true != model.onGoing)//代表非常驻通知，可以关闭
                    {
                        DataContainer.list.Remove(model);
                        Messenger.Default.Send(new NotifiListSend());

                        if (model.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                        {
                            Messenger.Default.Send(new CloseReplyPopMessage());
                        }
                        else
                        {
                            Messenger.Default.Send(new CloseDefaultPopMessage());
                        }
                        if (DataContainer.list == null || DataContainer.list.Count == 0)
                        {
                            Messenger.Default.Send(new CloseMessage());
                        }

                        var obj = new StringValue();
                        obj.Value = param.ToString();
                        var value = new UTF8Encoding();
                        byte[] buffer = value.GetBytes(obj.Value);
                        obj.Value = value.GetString(buffer);
                        LoadDll.GetInstance().ReadConsumerDeleteKey(obj);//后端删除
                    }

                }
            }
            catch (Exception ex)
            {
            }
        }
        //展开按钮，点击纯文本通知提示是否存在
        private void ExtendMessageTem02(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var buttonTwo = sender as System.Windows.Controls.Image;
                var param = buttonTwo.Tag;

                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                // Plain-text toggle: expanding swaps the default view for the text view and
                // collapsing swaps back. visibilityPicture is never touched.
                if (model.IsExtend == false)
                {
                    model.visibilityDefault = Visibility.Collapsed;
                    model.visibilityText = Visibility.Visible;
                    model.IsExtend = true;
                }
                else
                {
                    model.visibilityDefault = Visibility.Visible;
                    model.visibilityText = Visibility.Collapsed;
                    model.IsExtend = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void CloseMessageTem03(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same close flow as CloseMessageTem01.
                var buttonOne = sender as System.Windows.Controls.Image;
                var param = buttonOne.Tag;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    if (true != model.onGoing)//代表非常驻通知，可以关闭
                    {
                        DataContainer.list.Remove(model);
                        Messenger.Default.Send(new NotifiListSend());

                        if (model.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                        {
                            Messenger.Default.Send(new CloseReplyPopMessage());
                        }
                        else
                        {
                            Messenger.Default.Send(new CloseDefaultPopMessage());
                        }
                        if (DataContainer.list == null || DataContainer.list.Count == 0)
                        {
                            Messenger.Default.Send(new CloseMessage());
                        }

                        var obj = new StringValue();
                        obj.Value = param.ToString();
                        var value = new UTF8Encoding();
                        byte[] buffer = value.GetBytes(obj.Value);
                        obj.Value = value.GetString(buffer);
                        LoadDll.GetInstance().ReadConsumerDeleteKey(obj);//后端删除
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        //展开按钮，点击聊天通知提示是否存在
        private void ExtendMessageTem03(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var buttonTwo = sender as System.Windows.Controls.Image;
                var param = buttonTwo.Tag;
                var pName = buttonTwo.Parent as System.Windows.Controls.StackPanel;
                var pNames = pName.Parent as Grid;
                var pNames1 = pNames.FindName("messageHeight") as System.Windows.Controls.Grid;
                var pNames2 = pNames.Parent as Grid;
                // Refreshes Dc, which raises its change notification, before the row is looked up
                // in the static list.
                Dc = DataContainer.GetDataContainer();
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                // Chat toggle. The null-conditional sends a missing row into the collapse branch,
                // where the first assignment throws and the catch logs the stack trace.
                if (model?.IsExtend == false)
                {
                    model.visibilityDefault = Visibility.Collapsed;
                    model.visibilityText = Visibility.Visible;
                    model.IsExtend = true;
                }
                else
                {
                    model.visibilityDefault = Visibility.Visible;
                    model.visibilityText = Visibility.Collapsed;
                    model.IsExtend = false;
                    // Collapsing also closes any open reply box, as getList does for chat rows
                    // after the first.
                    model.ReplyMessage2 = Visibility.Collapsed;
                    model.ReplyMessage1 = Visibility.Visible;
                    // The expand icon stays visible when the chat holds more than one message or
                    // isExtendVis is set; a single message with the flag off hides it. Example:
                    // two messages give Visible even with isExtendVis false.
                    if (model.expandedChild.messagingStyleState.message.Count > 1 || model.isExtendVis)
                    {
                        model.ExtendIconVisi = Visibility.Visible;
                    }
                    else
                    {
                        model.ExtendIconVisi = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other toggles, this handler logs the stack trace of any failure.
                log.Error(ex.StackTrace);
            }
        }

        private void CloseMessageTem04(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same close flow as CloseMessageTem01.
                var buttonOne = sender as System.Windows.Controls.Image;
                var param = buttonOne.Tag;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    if (true != model.onGoing)//代表非常驻通知，可以关闭
                    {
                        DataContainer.list.Remove(model);
                        Messenger.Default.Send(new NotifiListSend());

                        if (model.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                        {
                            Messenger.Default.Send(new CloseReplyPopMessage());
                        }
                        else
                        {
                            Messenger.Default.Send(new CloseDefaultPopMessage());
                        }
                        if (DataContainer.list == null || DataContainer.list.Count == 0)
                        {
                            Messenger.Default.Send(new CloseMessage());
                        }

                        var obj = new StringValue();
                        obj.Value = param.ToString();
                        var value = new UTF8Encoding();
                        byte[] buffer = value.GetBytes(obj.Value);
                        obj.Value = value.GetString(buffer);
                        LoadDll.GetInstance().ReadConsumerDeleteKey(obj);//后端删除
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        //展开按钮，展开大图类的通知提示是否存在
        private void ExtendMessageTem04(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var buttonOne = sender as System.Windows.Controls.Image;
                var param = buttonOne.Tag;
                var pName = buttonOne.Parent as System.Windows.Controls.StackPanel;
                var pNames = pName.Parent as Grid;
                var pNames2 = pNames.Parent as Grid;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                // Expanding follows getList's big-text and inbox rule: with progress only the
                // picture area is shown, otherwise only the text area. Collapsing returns to the
                // default view.
                if (model.IsExtend == false)
                {
                    if (model.contractedChild.progress != null)
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Collapsed;
                        model.visibilityPicture = Visibility.Visible;

                    }
                    else
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Visible;
                        model.visibilityPicture = Visibility.Collapsed;
                    }
                    model.IsExtend = true;
                }
                else
                {
                    model.visibilityDefault = Visibility.Visible;
                    model.visibilityText = Visibility.Collapsed;
                    model.visibilityPicture = Visibility.Collapsed;
                    model.IsExtend = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ExtendMessageTem05(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var buttonTwo = sender as System.Windows.Controls.Image;
                var param = buttonTwo.Tag;
                var pName = buttonTwo.Parent as System.Windows.Controls.StackPanel;
                var pNames = pName.Parent as Grid;
                var pNames1 = pNames.FindName("InboxStacPanel") as System.Windows.Controls.StackPanel;
                var pNames2 = pNames.Parent as Grid;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                // Same toggle rules as ExtendMessageTem04; exceptions, such as a key with no
                // matching row, are swallowed.
                if (model.IsExtend == false)
                {
                    if (model.contractedChild.progress != null)
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Collapsed;
                        model.visibilityPicture = Visibility.Visible;
                    }
                    else
                    {
                        model.visibilityDefault = Visibility.Collapsed;
                        model.visibilityText = Visibility.Visible;
                        model.visibilityPicture = Visibility.Collapsed;
                    }
                    model.IsExtend = true;
                }
                else
                {
                    model.visibilityDefault = Visibility.Visible;
                    model.visibilityText = Visibility.Collapsed;
                    model.visibilityPicture = Visibility.Collapsed;
                    model.IsExtend = false;
                }
            }
            catch (Exception ex)
            {
            }
        }



        //回复
        private void ShowReplyButton_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {

                // Opens the reply box of a chat row. The TextBox named ReplyMessageText is found
                // through the clicked TextBlock's parent, and the row's flags switch ReplyMessage2
                // on and ReplyMessage1 off, show the expand icon, and mark the row expanded.
                var reply = sender as System.Windows.Controls.TextBlock;
                var pName = reply.Parent as System.Windows.Controls.StackPanel;
                var box = pName.FindName("ReplyMessageText") as System.Windows.Controls.TextBox;

                // Focus is queued at Background priority, which the dispatcher runs after pending
                // layout and render work. That way it reaches the box after the visibility changes
                // below have taken effect, not while the box is still collapsed.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action(() => {
                            System.Windows.Input.Keyboard.Focus(box);
                        }));

                var param = reply.Tag;
                Dc = DataContainer.GetDataContainer();//读取配置文件到缓存内存
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    model.ReplyMessage2 = Visibility.Visible;//初始化回复框展示
                    model.ReplyMessage1 = Visibility.Collapsed;
                    model.ExtendIconVisi = Visibility.Visible;
                    model.IsExtend = true;//初始化展开按钮
                }
            }
            catch (Exception ex)
            {
            }
        }
        //回复按钮
        private void ReplyMessage_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ReplyMsg msg = new ReplyMsg();
                var reply = sender as System.Windows.Controls.TextBlock;
                var param = reply.Tag;
                Dc = DataContainer.GetDataContainer();//读取配置文件到缓存内存
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    // The text comes from the row's contractedChild.replyMessage and is cleared
                    // before the empty check, so an empty reply leaves the field blank and sends
                    // nothing.
                    var text = model.contractedChild.replyMessage;
                    model.contractedChild.replyMessage = "";
                    if (string.IsNullOrEmpty(text))
                    {
                        return;
                    }
                    model.ReplyMessage2 = Visibility.Collapsed;
                    model.ReplyMessage1 = Visibility.Visible;
                    msg.NotificationKey = param.ToString();
                    msg.ReplyText = text;
                }
                // When no row matches, model is null here and reading pkgName throws, so the empty
                // catch ends the handler before ReadReplyMessage. For a found row, K002 is
                // reported with "2" and then the key and text are sent.
                DataReportHelper.ReportK002(model.pkgName, "2");//点击回复按钮进行测评
                LoadDll.GetInstance().ReadReplyMessage(msg);//回复
            }
            catch (Exception ex)
            {
            }

        }

        //通知的操作按钮：把按下的操作告诉手机
        private void ActionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked element's DataContext should be the action model; anything else ends
                // the handler quietly. Its key, id, label and smart-reply fields are copied into
                // an IcdfAction for ReadActionClicked.
                var action = (sender as FrameworkElement)?.DataContext as IcdfActionCRedef;
                if (action == null)
                {
                    return;
                }
                IcdfAction icdfAction = new IcdfAction();
                icdfAction.NotificationKey = action.notificationKey;
                icdfAction.ActionId = action.actionId;
                icdfAction.Label = action.label;
                icdfAction.SmartReply = action.smartReply;
                LoadDll.GetInstance().ReadActionClicked(icdfAction);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
            }
        }

        //拖动删除通知
        private bool isGragging;
        /// <summary>
        /// Offset between the pointer X and the row's translation at press time; only X is used, so
        /// the drag is horizontal.
        /// </summary>
        private Point startPosition;
        /// <summary>
        /// Starts a horizontal drag. It stores the pointer X minus the row's current
        /// TranslateTransform X, both measured against this control's parent, and captures the
        /// mouse so move and up events keep arriving once the pointer leaves the row. The row's
        /// RenderTransform must be a TranslateTransform for the offset to be read.
        /// </summary>
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                isGragging = true;
                UIElement ele = sender as UIElement;
                Point pos = e.GetPosition(this.Parent as UIElement);
                TranslateTransform transform = ele.RenderTransform as TranslateTransform;
                startPosition.X = pos.X - transform.X;
                ele.CaptureMouse();
            }
            catch (Exception ex)
            {
            }
        }

        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UIElement ele = sender as UIElement;
                if (isGragging && ele != null)
                {
                    Point pos = e.GetPosition(this.Parent as UIElement);
                    TranslateTransform transform = ele.RenderTransform as TranslateTransform;
                    transform.X = pos.X - startPosition.X;
                    // Offsets strictly between -200 and 200 snap back to 0; 200 or more in either
                    // direction closes the row. Example: pressed at X 300 with no offset, a
                    // release at 550 gives 250 and closes the row, while a release at 420 gives
                    // 120 and the row springs back.
                    if (transform.X < 200 && transform.X >= 0)
                    {
                        transform.X = 0;
                    }
                    else if (transform.X <= 0 && transform.X > -200)
                    {
                        transform.X = 0;
                    }
                    else
                    {
                        // Past the threshold the row is closed through the same flow as the close
                        // buttons; an ongoing row is snapped back instead.
                        var buttonOne = sender as System.Windows.Controls.Grid;
                        var param = buttonOne.Tag;
                        var model = DataContainer.list.FirstOrDefault(p => p.key == param.ToString());
                        if (model != null)
                        {
                            if (true == model.onGoing)//代表常驻通知，不可关闭
                            {
                                transform.X = 0;
                            }
                            else
                            {
                                DataContainer.list.Remove(model);
                                Messenger.Default.Send(new NotifiListSend());

                                if (model.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                                {
                                    Messenger.Default.Send(new CloseReplyPopMessage());
                                }
                                else
                                {
                                    Messenger.Default.Send(new CloseDefaultPopMessage());
                                }
                                if (DataContainer.list == null || DataContainer.list.Count == 0)
                                {
                                    Messenger.Default.Send(new CloseMessage());
                                }

                                var obj = new StringValue();
                                obj.Value = param.ToString();
                                var value = new UTF8Encoding();
                                byte[] buffer = value.GetBytes(obj.Value);
                                obj.Value = value.GetString(buffer);
                                LoadDll.GetInstance().ReadConsumerDeleteKey(obj);//后端删除
                            }
                        }

                    }
                }
                // The flag is cleared and capture released on both normal release paths, whether
                // the row snapped back or was closed.
                isGragging = false;
                ele.ReleaseMouseCapture();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// While dragging, the row follows the pointer: translation equals pointer X minus the
        /// stored offset, with no limit until release.
        /// </summary>
        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                UIElement ele = sender as UIElement;
                if (isGragging && ele != null)
                {
                    Point pos = e.GetPosition(this.Parent as UIElement);
                    TranslateTransform transform = ele.RenderTransform as TranslateTransform;
                    transform.X = pos.X - startPosition.X;
                }
            }
            catch (Exception ex)
            {
            }
        }




        private void DoubleClick(object sender, MouseButtonEventArgs e)
        {
            //设置每一条通知消息双击事件
            try
            {
                // Detects a double click with a shared counter. Each click adds 1 and starts a new
                // 300 ms timer whose tick resets the counter to 0. Two clicks within 300 ms make i
                // = 2, which is even and counts as a double click; a slower second click finds i
                // already reset and makes it 1 again.
                i++;
                var buttonOne = sender as System.Windows.Controls.Grid;
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                timer.Tick += delegate (object s, EventArgs e1)
                {
                    timer.IsEnabled = false;
                    i = 0;
                };
                timer.IsEnabled = true;
                if (i % 2 == 0)//双击事件
                {
                    timer.IsEnabled = false;
                    i = 0;

                    // The current device's Wi-Fi IP is copied into Commonlib.Global.Strpeerip, or
                    // an empty string when there is none; only a non-empty IP sends the cast
                    // messages and reports the click.
                    var ip = ConstDefine.CurrentDeviceInfo.Wifiip;
                    if (string.IsNullOrEmpty(ip))
                    {
                        Commonlib.Global.Strpeerip = "";
                        Console.WriteLine("IP is null");
                    }
                    else
                    {
                        Commonlib.Global.Strpeerip = ip;

                    }

                    if (!string.IsNullOrEmpty(Commonlib.Global.Strpeerip))
                    {
                        Messenger.Default.Send(new CastMessages());
                        Messenger.Default.Send(new Entity.Message.ShowImCastMessage());



                        var value = new StringValue();
                        // The row's Tag key is sent to ReadNotificationClicked wrapped in a
                        // protobuf StringValue.
                        value.Value = buttonOne.Tag.ToString();
                        LoadDll.GetInstance().ReadNotificationClicked(value);
                    }
                }
                else
                {
                    return;
                }

            }
            catch (Exception ex)
            {
            }


        }
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Hidden, unlike Collapsed, keeps the close button's space in the layout, so the
                // row does not reflow when the pointer leaves.
                var buttonOne = sender as System.Windows.Controls.Grid;
                var param = buttonOne.Tag;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    model.visibilityClose = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
            }
        }
        private void mouseMove_Close(object sender, MouseEventArgs e)
        {
            try
            {
                // Shows the close button of the row under the pointer, found by its Tag key in
                // DataContainer.list; grid_MouseLeave hides it again.
                var buttonOne = sender as System.Windows.Controls.Grid;
                var param = buttonOne.Tag;
                var model = DataContainer.list.FirstOrDefault(p => p.key == param?.ToString());
                if (model != null)
                {
                    model.visibilityClose = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void TextStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Climbs four parents from the loaded TextBlock (a StackPanel, then three Grids)
                // and sets the outer Grid's MinHeight and MaxHeight to its ActualHeight. This
                // fixes the row at the height measured when it loaded. A different nesting makes a
                // cast return null, and the resulting exception is logged.
                var dd = sender as System.Windows.Controls.TextBlock;
                var dd1 = dd.Parent as System.Windows.Controls.StackPanel;
                var dd2 = dd1.Parent as Grid;
                var dd3 = dd2.Parent as Grid;
                var dd4 = dd3.Parent as Grid;

                dd4.MaxHeight = dd4.ActualHeight;
                dd4.MinHeight = dd4.ActualHeight;

            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
            }
        }
        //获取大图类型通知实际高度，记录返回
        private void inBoxStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pins the outer Grid's height the same way TextStackPanel_Loaded does and records
                // it in the static inboxHeight. Heights of 100 or less, such as 0 before
                // measurement, are replaced by 251.
                var dd = sender as Grid;
                var dd1 = dd.Parent as System.Windows.Controls.StackPanel;
                var dd2 = dd1.Parent as Grid;
                var dd3 = dd2.Parent as Grid;
                var dd4 = dd3.Parent as Grid;

                dd4.MaxHeight = dd4.ActualHeight;
                dd4.MinHeight = dd4.ActualHeight;
                if (dd4.ActualHeight > 100)
                {
                    inboxHeight = dd4.ActualHeight;
                }
                else
                {
                    inboxHeight = 251;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
            }
        }
        //获取聊天类型通知实际高度，记录返回
        private void messageStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the MinHeight of the Grid two levels up, which another Loaded handler may
                // already have pinned, and stores it in the static messageHeight. Values of 150 or
                // less, including the default 0, become 328.
                var dd = sender as Grid;
                var dd1 = dd.Parent as Grid;
                var dd2 = dd1.Parent as Grid;
                if (dd2.MinHeight > 150)
                {
                    messageHeight = dd2.MinHeight;
                }
                else
                {
                    messageHeight = 328;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
            }

        }

    }
}
