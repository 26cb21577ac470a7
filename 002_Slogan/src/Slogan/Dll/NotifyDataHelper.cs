/*
 * Turns incoming notifications into display items for a WPF notification list and pop-up banners,
 * and reorders that list when a ranking arrives. Producers call AddNewIcdfNotification or
 * SetSortDataByte from any thread. A background worker started by StartActionThread drains the
 * queue in arrival order and builds one IcdfNotificationCRedef per notification in ActionNotify.
 * Accepted items are posted to the dispatcher thread, and any pending ranking is then applied in
 * ActionSort. ResultList is the shared display collection; after each change it is published as
 * DataContainer.list and announced through Messenger messages. Verification, ongoing,
 * group-summary, custom-view and custom-content notifications are dropped, some of them with a log
 * line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Slogan.Entity.Message;
using Slogan.Model;
using Commonlib;
using log4net;
using GalaSoft.MvvmLight.Messaging;
using static Slogan.View.SysUpdate.WindowDownload;
using Slogan.View.PopWindows;
using System.Diagnostics;
using Slogan.CommManager;

namespace Slogan.Dll
{
    public class NotifyDataHelper : INotifyPropertyChanged
    {
        /// <summary>
        /// Display collection exposed through ResultList. Items are added and removed only inside
        /// the dispatcher Post in ActionNotify, while ActionSort replaces the whole instance. Code
        /// holding the old collection therefore stops seeing changes, which is why
        /// DataContainer.list is reassigned after each of these updates to point at the current
        /// instance.
        /// </summary>
        private ObservableCollection<IcdfNotificationCRedef> resultList = new ObservableCollection<IcdfNotificationCRedef>();

        /// <summary>
        /// Queue of raw notifications waiting for the worker thread. AddNewIcdfNotification appends
        /// at the end and ActionData removes from index 0, so items are handled in arrival order.
        /// </summary>
        private List<IcdfNotification> List2Action = new List<IcdfNotification>();

        private IcdfRankingMap rankingMap;

        /// <summary>
        /// Serialized ranking waiting to be applied; null means nothing is pending. Only the latest
        /// bytes survive, because SetSortDataByte overwrites this field and ActionData clears it
        /// after parsing.
        /// </summary>
        private byte[] rankingByte;

        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(NotifyDataHelper));

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. In this class only the ResultList setter
        /// calls it, after swapping the collection, so bindings re-read the new instance.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ObservableCollection<IcdfNotificationCRedef> ResultList
        {
            get
            {
                return this.resultList;
            }
            set
            {
                // The lock covers only the field swap. The getter takes no lock, and the change
                // event is raised after the lock is released.
                lock (ResultListLock)
                {
                    this.resultList = value;
                }
                NotifyPropertyChanged("ResultList");
            }
        }

        public List<IcdfNotification> List2Action1
        {
            get
            {
                return this.List2Action;
            }
            set
            {
                this.List2Action = value;
            }
        }

        public IcdfRankingMap RankingMap
        {
            get
            {
                return rankingMap;
            }
            set
            {
                rankingMap = value;
            }
        }

        public byte[] RankingByte
        {
            get { return rankingByte; }
            set { rankingByte = value; }
        }

        #region 单例

        /// <summary>
        /// Lazily created shared instance returned by GetInstance.
        /// </summary>
        private static NotifyDataHelper Instance = null;
        /// <summary>
        /// ResultListLock guards the ResultList field swap, DataListLock guards both the incoming
        /// queue and edits to ResultList, and SortDataLock guards the pending ranking bytes shared
        /// by SetSortDataByte and ActionData.
        /// </summary>
        private static object ResultListLock = new object();

        private static object InstanceLock = new object();
        private static object DataListLock = new object();
        private static object SortDataLock = new object();

        /// <summary>
        /// Returns the shared instance, creating it under InstanceLock on first use.
        /// </summary>
        public static NotifyDataHelper GetInstance()
        {
            if (Instance == null)
            {
                lock (InstanceLock)
                {
                    Instance = new NotifyDataHelper();
                }
            }

            return Instance;
        }

        #endregion 单例

        /// <summary>
        /// Queues a notification for the worker; nothing is processed until StartActionThread has
        /// been called. Each queued item later gets its own ActionNotify call.
        /// </summary>
        public void AddNewIcdfNotification(IcdfNotification newData)
        {
            lock (DataListLock)
            {
                List2Action1.Add(newData);
            }
        }

        public void SetSortData(IcdfRankingMap rankingMap)
        {
            RankingMap = rankingMap;
        }

        /// <summary>
        /// Stores a private copy of the ranking bytes under SortDataLock, so the caller may reuse
        /// its buffer afterwards. A second call before the worker runs replaces the first, and only
        /// the newest ranking is applied. sortData must be non-null, since its Length is read
        /// first.
        /// </summary>
        public void SetSortDataByte(byte[] sortData)
        {
            lock (SortDataLock)
            {
                RankingByte = new byte[sortData.Length];
                sortData.CopyTo(RankingByte, 0);
            }
        }

        /// <summary>
        /// 启动动作执行线程
        /// </summary>
        Thread actionThread = null;

        /// <summary>
        /// Starts the background worker once; later calls see a non-null thread and do nothing.
        /// Being a background thread, it does not keep the process alive on exit.
        /// </summary>
        public void StartActionThread()
        {
            try
            {
                if (actionThread == null)
                {
                    actionThread = new Thread(() =>
                    {
                        while (true)
                        {
                            // Any exception from a pass is swallowed and the loop continues with
                            // the next pass.
                            try
                            {
                                // With an empty queue, each pass first calls
                                // WaitManager.Instance.Wait on the name "Wait_Icdf_Notify" with
                                // 1000. ActionData runs on every pass either way, so pending
                                // ranking bytes are handled even when no notifications arrive.
                                if (!(List2Action.Count > 0))
                                {
                                    WaitManager.Instance.Wait("Wait_Icdf_Notify", 1000);
                                }
                                ActionData();
                            }
                            catch { }
                        }
                    });
                    actionThread.IsBackground = true;
                    actionThread.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Drains the notification queue first, then applies any pending ranking, so a ranking is
        /// applied after the notifications queued with it have gone through ActionNotify.
        /// </summary>
        private void ActionData()
        {
            try
            {
                if (List2Action.Count > 0)
                {
                    int i = 0;
                    // i is never advanced, so the loop runs until the queue is empty and also
                    // picks up items added while it runs. Each pass removes the head under
                    // DataListLock and processes it outside the lock, so producers are not blocked
                    // during ActionNotify.
                    while (i < List2Action.Count)
                    {
                        IcdfNotification item;
                        lock (DataListLock)
                        {
                            item = List2Action[0];
                            List2Action.RemoveAt(0);
                        }
                        //动作处理
                        ActionNotify(item);
                    }
                }
                if (RankingByte != null)
                {
                    IcdfRankingMap map = null;
                    lock (SortDataLock)
                    {
                        // Parsing and clearing happen together under SortDataLock. Bytes stored by
                        // SetSortDataByte during the parse wait for the lock and are kept for the
                        // next pass. If the bytes fail to parse, the exception skips the clearing,
                        // so the same bytes are parsed again on every later pass.
                        map = IcdfRankingMap.Parser.ParseFrom(RankingByte);
                        RankingByte = null;
                    }
                    if (map != null)
                    {
                        //动作处理
                        ActionSort(map);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds one display item from a raw notification and, unless it is filtered out, may show
        /// a banner and then posts an add-or-replace of ResultList to the dispatcher. Filters
        /// return early at several points, so a dropped notification leaves ResultList untouched.
        /// Any exception is logged by its message only, and that notification is lost.
        /// </summary>
        private void ActionNotify(IcdfNotification data)
        {
            try
            {
                IcdfNotificationCRedef icdfNotification = new IcdfNotificationCRedef();
                // A notification with a null Key is ignored entirely; the key is what later
                // matches it in ResultList for replacement and ranking.
                if (data.Key != null)
                {
                    // Verification messages are never shown, only logged with their key.
                    if (true == data.IsVerification)
                    {
                        log.Info("短信验证码不显示：" + data.Key);
                        return;
                    }

                    // An ongoing notification is not shown, but NotifiListSend is still sent.
                    icdfNotification.onGoing = (data.OnGoing == null ? false : (bool)data.OnGoing);
                    if (icdfNotification.onGoing)
                    {
                        log.Info("常驻通知不显示：" + data.Key);
                        Messenger.Default.Send(new Slogan.Entity.Message.NotifiListSend());
                        return;
                    }
                    // The report is made for every notification that passes the verification and
                    // ongoing filters. This includes notifications dropped further down as group
                    // summaries, custom views or custom content.
                    DataReportHelper.ReportS003(1);
                    icdfNotification.pkgName = data.PkgName;
                    icdfNotification.pinned = (data.Pinned == null ? false : (bool)data.Pinned);
                    icdfNotification.key = data.Key;
                    // Initial layout: the default body is shown and the text and picture areas are
                    // collapsed. The close button is Hidden rather than Collapsed, so it still
                    // takes up space.
                    icdfNotification.visibilityDefault = System.Windows.Visibility.Visible;
                    icdfNotification.visibilityText = System.Windows.Visibility.Collapsed;
                    icdfNotification.visibilityPicture = System.Windows.Visibility.Collapsed;
                    icdfNotification.visibilityClose = System.Windows.Visibility.Hidden;
                    icdfNotification.messageReply = LANBETECMethod.GetLanguageText("Message_Reply");
                    HeaderViewCRedef headerView = new HeaderViewCRedef();
                    if (data.HeaderView != null)
                    {
                        headerView.label = data.HeaderView.Label;
                        // Missing optional header fields default to false and 0.
                        headerView.ShowWhen = data.HeaderView.ShowWhen == null ? false : (bool)data.HeaderView.ShowWhen;
                        headerView.when = data.HeaderView.When == null ? 0 : (long)data.HeaderView.When;
                        if (data.HeaderView.SmallIcon != null)
                        {
                            headerView.smallIcon = data.HeaderView.SmallIcon.ToByteArray();
                            headerView.SmallIconImage = LoadDll.ByteArrayToBitmapImage(headerView.smallIcon);
                        }
                        headerView.headerTextSecondary = data.HeaderView.HeaderTextSecondary;
                        headerView.headerText = data.HeaderView.HeaderText;
                        // The secondary area depends on HeaderText, not HeaderTextSecondary: a
                        // null or empty HeaderText collapses it.
                        if (string.IsNullOrEmpty(data.HeaderView.HeaderText))
                        {
                            icdfNotification.visibilitySecondary = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            icdfNotification.visibilitySecondary = System.Windows.Visibility.Visible;
                        }
                        // visibilityTime follows ShowWhen. A timer thread is started for this item
                        // only when ShowWhen is true.
                        if (!headerView.ShowWhen)
                        {
                            icdfNotification.visibilityTime = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            icdfNotification.visibilityTime = System.Windows.Visibility.Visible;
                            // Recomputes the relative time label every 5000 ms for as long as this
                            // instance stays in ResultList (an update with the same key replaces
                            // it); it is posted there right after it is built, ahead of the first
                            // check 5 s later.
                            Thread threadShowTime = new Thread(() =>
                                {
                                    try
                                    {
                                        do
                                        {
                                            headerView.pageWhen = ShowTimeHelper.getPageWhen(headerView.when);
                                            Thread.Sleep(5000);
                                        }
                                        while (ResultList.Any(o => ReferenceEquals(o, icdfNotification)));
                                    }
                                    catch (InvalidOperationException)
                                    {
                                        // The list changed on the UI thread while it was read; the
                                        // label keeps its last text.
                                    }
                                });
                            threadShowTime.IsBackground = true;
                            threadShowTime.Start();
                        }
                        log.Debug("tl弹出通知显示时间：" + data.HeaderView.Label + data.HeaderView.When.ToString());
                        icdfNotification.headerView = headerView;
                    }
                    ContractedChildCRedef contractedChild = new ContractedChildCRedef();
                    // Without ContractedChild the item gets no contractedChild. The empty local
                    // object is still used as the fallback source for the expanded styles below,
                    // giving them its default values.
                    if (data.ContractedChild != null)
                    {
                        contractedChild.contractedTitle = data.ContractedChild.ContractedTitle;
                        contractedChild.contractedContent = data.ContractedChild.ContractedContent;
                        log.Debug("tl弹出通知显示标题内容：" + SensitiveService.FilterSensitive(contractedChild.contractedTitle, new string[] { SystemInfoes.GetHostName() }) + " ," + contractedChild.contractedContent);
                        // A missing LargeIcon becomes a null array that is still passed to the
                        // converter. The icon and placeholder visibilities depend only on whether
                        // the converter returns an image.
                        contractedChild.largeIcon = data.ContractedChild.LargeIcon == null ? null : data.ContractedChild.LargeIcon.ToByteArray();
                        contractedChild.largeIconImage = LoadDll.ByteArrayToBitmapImage(contractedChild.largeIcon);
                        if (contractedChild.largeIconImage == null)
                        {
                            icdfNotification.visibilityImage = System.Windows.Visibility.Collapsed;
                            icdfNotification.visibilityImageDefault = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            icdfNotification.visibilityImage = System.Windows.Visibility.Visible;
                            icdfNotification.visibilityImageDefault = System.Windows.Visibility.Collapsed;
                        }
                        ProgressStateCRedef progress = new ProgressStateCRedef();
                        // Missing progress fields default to false and 0, and a max of 0 means no
                        // progress bar. For example, Value 30 with Max 100 shows the bar, while
                        // Value 30 with Max 0 collapses it and shows the alternative area instead.
                        progress.indeterminate = data.ContractedChild.Progress.Indeterminate == null ? false : (bool)data.ContractedChild.Progress.Indeterminate;
                        progress.value = data.ContractedChild.Progress.Value == null ? 0 : (int)data.ContractedChild.Progress.Value;
                        progress.max = data.ContractedChild.Progress.Max == null ? 0 : (int)data.ContractedChild.Progress.Max;
                        if (progress.max == 0)
                        {
                            icdfNotification.visibilityProgressBar = System.Windows.Visibility.Collapsed;
                            icdfNotification.visibilityAnother = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            icdfNotification.visibilityProgressBar = System.Windows.Visibility.Visible;
                            icdfNotification.visibilityAnother = System.Windows.Visibility.Collapsed;
                        }
                        contractedChild.progress = progress;
                        icdfNotification.contractedChild = contractedChild;
                    }

                    ExpandedChildCRedef expandedChild = new ExpandedChildCRedef();
                    // The actions collection is created before the ExpandedChild check. The
                    // expanded part is attached to the item only inside that branch.
                    expandedChild.actions = new ObservableCollection<IcdfActionCRedef>();
                    if (data.ExpandedChild != null)
                    {
                        //Actions
                        if (data.ExpandedChild.Actions != null)
                        {
                            foreach (IcdfAction info in data.ExpandedChild.Actions)
                            {
                                IcdfActionCRedef icdfAction = new IcdfActionCRedef();
                                icdfAction.notificationKey = info.NotificationKey;
                                icdfAction.actionId = info.ActionId == null ? 0 : (int)info.ActionId;
                                icdfAction.label = info.Label;
                                icdfAction.Icon = info.Icon.ToByteArray();
                                icdfAction.smartReply = info.SmartReply == null ? false : (bool)info.SmartReply;
                                expandedChild.actions.Add(icdfAction);
                            }
                        }
                        expandedChild.replyContent = new ObservableCollection<string>();
                        if (data.ExpandedChild.ReplyContent != null)
                        {
                            foreach (string info in data.ExpandedChild.ReplyContent)
                            {
                                expandedChild.replyContent.Add(info);
                            }
                        }
                        // The protocol enum is cast straight to NotificationStyleCRedef, so the
                        // two enums are matched by numeric value.
                        expandedChild.notificationStyle = (NotificationStyleCRedef)data.ExpandedChild.NotificationStyle;
                        log.Debug("tl通知样式类型：" + (data.HeaderView == null ? null : data.HeaderView.Label) + data.ExpandedChild.NotificationStyle.ToString());
                        BigPictureStyleStateCRedef bigPictureStyleState = new BigPictureStyleStateCRedef();
                        if (data.ExpandedChild.BigPictureStyleState != null)
                        {
                            // Each expanded style falls back to the contracted title and content
                            // when its own text is null or empty. These fallbacks read
                            // contractedChild before the messaging branch below can overwrite its
                            // title and content.
                            bigPictureStyleState.expandedTitle = data.ExpandedChild.BigPictureStyleState.ExpandedTitle;
                            if (string.IsNullOrEmpty(bigPictureStyleState.expandedTitle))
                            {
                                bigPictureStyleState.expandedTitle = contractedChild.contractedTitle;
                            }
                            bigPictureStyleState.expandedSummaryText = data.ExpandedChild.BigPictureStyleState.ExpandedSummaryText;
                            if (string.IsNullOrEmpty(bigPictureStyleState.expandedSummaryText))
                            {
                                bigPictureStyleState.expandedSummaryText = contractedChild.contractedContent;
                            }
                            bigPictureStyleState.bigLargeIcon = data.ExpandedChild.BigPictureStyleState.BigLargeIcon.ToByteArray();
                            bigPictureStyleState.bigPicture = data.ExpandedChild.BigPictureStyleState.BigPicture.ToByteArray();
                            bigPictureStyleState.bigPictureImage = LoadDll.ByteArrayToBitmapImage(bigPictureStyleState.bigPicture);
                            expandedChild.bigPictureStyleState = bigPictureStyleState;
                        }
                        BigTextStyleStateCRedef bigTextStyleState = new BigTextStyleStateCRedef();
                        if (data.ExpandedChild.BigTextStyleState != null)
                        {
                            bigTextStyleState.expandedTitle = data.ExpandedChild.BigTextStyleState.ExpandedTitle;
                            if (string.IsNullOrEmpty(bigTextStyleState.expandedTitle))
                            {
                                bigTextStyleState.expandedTitle = contractedChild.contractedTitle;
                            }
                            bigTextStyleState.expandedSummaryText = data.ExpandedChild.BigTextStyleState.ExpandedSummaryText;
                            if (string.IsNullOrEmpty(bigTextStyleState.expandedSummaryText))
                            {
                                bigTextStyleState.expandedSummaryText = contractedChild.contractedContent;
                            }
                            // The big text body also falls back to the contracted content.
                            bigTextStyleState.bitText = data.ExpandedChild.BigTextStyleState.BitText;
                            if (string.IsNullOrEmpty(bigTextStyleState.bitText))
                            {
                                bigTextStyleState.bitText = contractedChild.contractedContent;
                            }
                            expandedChild.bigTextStyleState = bigTextStyleState;
                        }
                        InboxStyleStateCRedef inboxStyleState = new InboxStyleStateCRedef();
                        if (data.ExpandedChild.InboxStyleState != null)
                        {
                            inboxStyleState.expandedTitle = data.ExpandedChild.InboxStyleState.ExpandedTitle;
                            if (string.IsNullOrEmpty(inboxStyleState.expandedTitle))
                            {
                                inboxStyleState.expandedTitle = contractedChild.contractedTitle;
                            }
                            inboxStyleState.expandedSummaryText = data.ExpandedChild.InboxStyleState.ExpandedSummaryText;
                            if (string.IsNullOrEmpty(inboxStyleState.expandedSummaryText))
                            {
                                inboxStyleState.expandedSummaryText = contractedChild.contractedContent;
                            }
                            inboxStyleState.inboxLines = new ObservableCollection<InBoxText>();
                            if (data.ExpandedChild.InboxStyleState.InboxLines != null)
                            {
                                foreach (string info in data.ExpandedChild.InboxStyleState.InboxLines)
                                {
                                    InBoxText text = new InBoxText();
                                    text.inBoxText = info;
                                    inboxStyleState.inboxLines.Add(text);
                                }
                            }
                            expandedChild.inboxStyleState = inboxStyleState;
                        }
                        // Custom view and decorated custom view notifications stop here. Apart
                        // from the earlier report call, no banner is shown and ResultList is not
                        // changed.
                        if (data.ExpandedChild.NotificationStyle == NotificationStyle.CustomViewStyle || data.ExpandedChild.NotificationStyle == NotificationStyle.DecoratedCustomViewStyle)
                        {
                            return;
                        }
                        // MessagingStyleState is built only when present. Otherwise expandedChild
                        // has no messaging state and the image copy further down is skipped.
                        MessagingStyleStateCRedef messag = new MessagingStyleStateCRedef();
                        if (data.ExpandedChild.MessagingStyleState != null)
                        {
                            messag.conversationTitle = data.ExpandedChild.MessagingStyleState.ConversationTitle;
                            messag.message = new ObservableCollection<IcdfMessageCRedef>();
                            if (data.ExpandedChild.MessagingStyleState.Messages != null)
                            {
                                foreach (IcdfMessage info in data.ExpandedChild.MessagingStyleState.Messages)
                                {
                                    IcdfMessageCRedef meaasage = new IcdfMessageCRedef();
                                    meaasage.messaginMessage = new ObservableCollection<IcdfMessagingMessageCRedef>();
                                    if (info.MessagingMessage != null)
                                    {
                                        foreach (IcdfMessagingMessage info2 in info.MessagingMessage)
                                        {
                                            IcdfMessagingMessageCRedef messagingMessage = new IcdfMessagingMessageCRedef();
                                            messagingMessage.text = info2.Text;
                                            messagingMessage.iconMessage = info2.Drawable == null ? null : info2.Drawable.ToByteArray();
                                            if (messagingMessage.iconMessage != null)
                                            {
                                                if (messagingMessage.iconMessage.Length != 0)
                                                {
                                                    messagingMessage.imageMessaging = LoadDll.ByteArrayToBitmapImage(messagingMessage.iconMessage);
                                                }
                                            }
                                            meaasage.messaginMessage.Add(messagingMessage);
                                        }
                                        // With at least one inner message, the item is marked
                                        // expandable and its contracted content becomes the last
                                        // inner text. When several messages qualify, the last one
                                        // processed wins.
                                        if (info.MessagingMessage.Count >= 1 || info.MessagingMessage.LastOrDefault().Text.Length > 28)
                                        {
                                            icdfNotification.ExtendIconVisi = System.Windows.Visibility.Visible;
                                            icdfNotification.isExtendVis = true;
                                            // contractedChild is the same object attached to the
                                            // item when ContractedChild was present, so this
                                            // changes what the collapsed view shows.
                                            contractedChild.contractedContent = info.MessagingMessage.LastOrDefault().Text;
                                        }
                                    }
                                    IcdfPersonCRedef person = new IcdfPersonCRedef();
                                    person.name = info.Person.Name;
                                    person.icon = info.Person.Icon == null ? null : info.Person.Icon.ToByteArray();
                                    if (person.icon != null)
                                    {
                                        if (person.icon.Length != 0)
                                        {
                                            person.imageMessage = LoadDll.ByteArrayToBitmapImage(person.icon);
                                        }
                                    }
                                    meaasage.person = person;
                                    messag.message.Add(meaasage);
                                }
                                if (messag.message.Count > 0)
                                {
                                    // The collapsed title becomes the name of the last message's
                                    // sender; for example, messages from A then B give the title
                                    // B.
                                    contractedChild.contractedTitle = messag.message.LastOrDefault().person.name;
                                }
                            }
                            // More than one message always shows the expand icon. With one message
                            // or none, the icon is collapsed only if no inner text has already
                            // marked the item expandable.
                            if (messag.message.Count > 1)
                            {
                                icdfNotification.ExtendIconVisi = System.Windows.Visibility.Visible;
                            }
                            else if (messag.message.Count <= 1 && icdfNotification.isExtendVis == false)
                            {
                                icdfNotification.ExtendIconVisi = System.Windows.Visibility.Collapsed;
                            }

                            // Messaging notifications start with the first reply area visible and
                            // the second collapsed.
                            icdfNotification.ReplyMessage1 = Visibility.Visible;
                            icdfNotification.ReplyMessage2 = Visibility.Collapsed;
                            messag.historicMessages = new ObservableCollection<IcdfMessageCRedef>();
                            if (data.ExpandedChild.MessagingStyleState.HistoricMessages != null)
                            {
                                // Historic messages are converted like the current ones, but they
                                // leave the collapsed title, content and expand icon unchanged.
                                // Their sender icons are kept as bytes without an image.
                                foreach (IcdfMessage info in data.ExpandedChild.MessagingStyleState.HistoricMessages)
                                {
                                    IcdfMessageCRedef historicMessages = new IcdfMessageCRedef();
                                    historicMessages.messaginMessage = new ObservableCollection<IcdfMessagingMessageCRedef>();
                                    if (info.MessagingMessage != null)
                                    {
                                        foreach (IcdfMessagingMessage info2 in info.MessagingMessage)
                                        {
                                            IcdfMessagingMessageCRedef messagingMessage = new IcdfMessagingMessageCRedef();
                                            messagingMessage.text = info2.Text;
                                            messagingMessage.iconMessage = info2.Drawable == null ? null : info2.Drawable.ToByteArray();
                                            if (messagingMessage.iconMessage != null)
                                            {
                                                if (messagingMessage.iconMessage.Length != 0)
                                                {
                                                    messagingMessage.imageMessaging = LoadDll.ByteArrayToBitmapImage(messagingMessage.iconMessage);
                                                }
                                            }
                                            historicMessages.messaginMessage.Add(messagingMessage);
                                        }
                                    }
                                    IcdfPersonCRedef person = new IcdfPersonCRedef();
                                    person.name = info.Person.Name;
                                    person.icon = info.Person.Icon.ToByteArray();
                                    historicMessages.person = person;
                                    messag.historicMessages.Add(historicMessages);
                                }
                            }
                            // Conversation owner. When absent, it stays an empty person object,
                            // which still receives the image copied below.
                            IcdfPersonCRedef person1 = new IcdfPersonCRedef();
                            if (data.ExpandedChild.MessagingStyleState.Person != null)
                            {
                                person1.name = data.ExpandedChild.MessagingStyleState.Person.Name;
                                person1.icon = data.ExpandedChild.MessagingStyleState.Person.Icon.ToByteArray();
                                person1.imageMessage = LoadDll.ByteArrayToBitmapImage(person1.icon);
                            }
                            messag.person = person1;
                            expandedChild.messagingStyleState = messag;
                        }
                        icdfNotification.expandedChild = expandedChild;

                        if (icdfNotification.expandedChild != null)
                        {
                            if (icdfNotification.expandedChild.messagingStyleState != null)
                            {
                                if (icdfNotification.expandedChild.messagingStyleState.message != null)
                                {
                                    if (icdfNotification.expandedChild.messagingStyleState.message.Count > 0)
                                    {
                                        // The conversation person's image is replaced by the image
                                        // of the last message's sender.
                                        icdfNotification.expandedChild.messagingStyleState.person.imageMessage = icdfNotification.expandedChild.messagingStyleState.message.LastOrDefault().person.imageMessage;
                                    }
                                }
                            }
                        }
                    }
                    // Every item starts collapsed, and the DEFAULT style never shows the expand
                    // icon, regardless of the message checks above.
                    icdfNotification.IsExtend = false;
                    if (icdfNotification.expandedChild.notificationStyle == NotificationStyleCRedef.DEFAULT)
                    {
                        icdfNotification.ExtendIconVisi = Visibility.Collapsed;
                    }
                    GroupStateCRedef groupState = new GroupStateCRedef();
                    if (data.GroupState != null)
                    {
                        groupState.groupName = data.GroupState.GroupName;
                        groupState.groupSummary = data.GroupState.GroupSummary == null ? false : (bool)data.GroupState.GroupSummary;
                        // A group summary notification is dropped at this point, after reporting.
                        // Other group members keep their group name, child flag and group line.
                        if (groupState.groupSummary)
                        {
                            return;
                        }
                        groupState.childrenInGroup = data.GroupState.ChildrenInGroup == null ? false : (bool)data.GroupState.ChildrenInGroup;
                        IcdfHybridNotificationCRedef groupLines = new IcdfHybridNotificationCRedef();
                        if (data.GroupState.GroupLine != null)
                        {
                            groupLines.title = data.GroupState.GroupLine.Title;
                            groupLines.text = data.GroupState.GroupLine.Text;
                        }
                        groupState.groupLines = groupLines;
                        icdfNotification.groupState = groupState;
                    }
                    // Custom content notifications are logged and dropped after the group handling
                    // above.
                    icdfNotification.isCustomContent = data.IsCustomContent == null ? false : (bool)data.IsCustomContent;
                    if (icdfNotification.isCustomContent)
                    {
                        log.Info("ActionNotify:自定义布局不显示：" + icdfNotification.headerView?.label);
                        return;
                    }
                    // Only pinned items become banners. Order is read on the freshly built item,
                    // before the same-key lookup below can copy -1 from an earlier entry.
                    if (icdfNotification.pinned && icdfNotification.Order >= 0)
                    {
                        log.Debug("横幅通知：" + icdfNotification.headerView?.label);
                        // Banners are skipped in do-not-disturb mode and while a reply box has
                        // focus, as reported by DataContainer. The item is still added to the list
                        // below.
                        if (!DataContainer.IsNonDisturb && !DataContainer.IsGetReplyFocused)
                        {
                            Thread thread = new Thread(() =>
                             {
                                 // The extra thread only calls Dispatcher.Invoke, because WPF
                                 // windows must be created on the UI thread. Background priority
                                 // lets pending input and rendering run first.
                                 Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new DeleFunc(() =>
                                 {
                                     // No banner is shown while the main case window is open, not
                                     // minimized and active.
                                     if (ConstDefine.CaseWindow != null && ConstDefine.CaseWindow.WindowState != System.Windows.WindowState.Minimized && ConstDefine.CaseWindow.IsActived)
                                     {
                                         log.Info("ActionNotify:焦点不显示");
                                         return;
                                     }

                                     // A chat notification gets the reply banner, which
                                     // CloseReplyPopMessage closes; the others the default one
                                     // (CloseDefaultPopMessage).
                                     if (icdfNotification.expandedChild.notificationStyle == NotificationStyleCRedef.MESSAGING_STYLE)
                                     {
                                         Slogan.View.ViewControl.MessagingReplyPop replyPop = new Slogan.View.ViewControl.MessagingReplyPop(icdfNotification);
                                         replyPop.TopForm = SystemParameters.WorkArea.Height;
                                         replyPop.Show();
                                         return;
                                     }
                                     PopPhoneMessageBox popPhoneMessageBox = new PopPhoneMessageBox(icdfNotification);
                                     popPhoneMessageBox.Show();
                                 }));
                             });
                            thread.IsBackground = true;
                            thread.Start();
                        }
                    }
                    log.Info("ActionNotify:横幅是否通知：" + icdfNotification.headerView?.label + icdfNotification.pinned.ToString());
                    // Installs a dispatcher context on the worker thread so that the Post below
                    // queues the list update on the UI thread, where ObservableCollection changes
                    // reach bound views. The worker does not wait for the update to run.
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                    SynchronizationContext.Current.Post(pl =>
                    {
                        // Same-key replacement removes the existing entry and appends the new item
                        // at the end, so an update moves to the end of the list until the next
                        // ranking. An entry that ranking had marked -1 stays -1 in its
                        // replacement.
                        if (ResultList.FirstOrDefault(o => o.key == icdfNotification.key) != null)
                        {
                            var oldInfo = ResultList.FirstOrDefault(o => o.key == icdfNotification.key);
                            if (oldInfo.Order == -1)
                            {
                                icdfNotification.Order = -1;
                            }
                            lock (DataListLock)
                            {
                                ResultList.Remove(oldInfo);
                            }
                        }
                        lock (DataListLock)
                        {
                            ResultList.Add(icdfNotification);
                        }
                        // Publishes the current collection and announces the change.
                        // NotifiListSend and ShowNotifyMessage are sent and the global message
                        // flag is set for each displayed notification.
                        Slogan.Model.DataContainer.list = this.ResultList;
                        Messenger.Default.Send(new Slogan.Entity.Message.NotifiListSend());
                        Messenger.Default.Send(new Slogan.Entity.Message.ShowNotifyMessage());
                        Commonlib.Global.MessageCountTrue = true;

                    }, null);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Applies a ranking map from notification key to rank. Listed items get their rank as
        /// Order, unlisted items get -1, and then the list is rebuilt in ascending Order. Runs on
        /// the worker thread and holds DataListLock for the whole update.
        /// </summary>
        private void ActionSort(IcdfRankingMap icdfRankingMap)
        {
            try
            {
                Dictionary<int, string> rankingList = new Dictionary<int, string>();
                foreach (var info in icdfRankingMap.RankingMap)
                {
                    // The map is inverted to rank → key. Two keys with the same rank make Add
                    // throw, and the catch then skips the whole reordering.
                    rankingList.Add(info.Value, info.Key);
                }
                lock (DataListLock)
                {
                    for (int i = 0; i < this.ResultList.Count; i++)
                    {
                        var item = this.ResultList[i];
                        // An unmatched lookup returns the default pair, whose null Value marks the
                        // item as unranked. CloseDefaultPopMessage is sent once for each unranked
                        // item.
                        var pair = rankingList.FirstOrDefault(o => o.Value == item.key);
                        if (pair.Value == null)
                        {
                            item.Order = -1;

                            Messenger.Default.Send(new Slogan.Entity.Message.CloseDefaultPopMessage());
                        }
                        else
                        {
                            item.Order = pair.Key;
                        }
                    }
                    // OrderBy is stable and ascending, so unranked items (-1) come first, in their
                    // current order. For ranking {a:2, b:0} and list [a, b, c], the Orders become
                    // 2, 0 and -1, and the new list is [c, b, a].
                    var temp = ResultList.OrderBy(o => o.Order);
                    // Assigning a new collection goes through the setter, which raises
                    // PropertyChanged. The items are the same objects, so running time-label
                    // threads still find their item by reference.
                    this.ResultList = new System.Collections.ObjectModel.ObservableCollection<IcdfNotificationCRedef>(temp);
                    Slogan.Model.DataContainer.list = this.ResultList;
                    Messenger.Default.Send(new Slogan.Entity.Message.NotifiListSend());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
