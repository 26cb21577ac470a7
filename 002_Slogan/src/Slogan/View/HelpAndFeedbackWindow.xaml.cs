/*
 * Shows a help window that lists question-and-answer entries read from an embedded XML resource,
 * where answers can contain clickable links, and offers a link to a customer-service web page. On
 * load, the window resolves its title and headings through language keys. It then parses the XML
 * with the nested QAHelper into QaItem records and turns each one into a QaModel with localized
 * text. Next it sorts and filters the default collection view over Qas by region. After a forced
 * layout pass, FormatAnswerText rewrites each answer TextBlock so its placeholders become
 * Hyperlink inlines, and clicks on those links bubble to IcQas_Click, which opens them through the
 * shell. The region flag _isEU is shared state: the Loaded handler sets it, and loading and
 * filtering read it.
 */
using Commonlib;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml.Linq;

namespace Slogan.View
{
    /// <summary>
    /// HelpAndFeedbackWindow.xaml 的交互逻辑
    /// </summary>
    [SetCornerForEffectBorder("bdRoot", "16", IsEnabledCorner = false, IsIgnoreGlobalEnable = false)]
    public partial class HelpAndFeedbackWindow : GlobalBaseWindow, INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger("HelpAndFeedbackWindow");
        /// <summary>
        /// Value from the caller, passed only to the two usage reports; it does not change which
        /// entries are shown.
        /// </summary>
        private int LocationType { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        /// <summary>
        /// Filled once by LoadFromFile. Sorting and filtering act on its default collection view,
        /// so entries hidden by the filter still stay in this collection.
        /// </summary>
        public ObservableCollection<QaModel> Qas { get; } = new ObservableCollection<QaModel>();
        private string commonQuestion;
        public string CommonQuestion
        {
            get => commonQuestion;
            set
            {
                commonQuestion = value;
                OnPropertyChanged();
            }
        }
        private string moreQuestion;
        public string MoreQuestion
        {
            get => moreQuestion;
            set
            {
                moreQuestion = value;
                OnPropertyChanged();
            }
        }
        private string customerService;
        public string CustomerService
        {
            get => customerService;
            set
            {
                customerService = value;
                OnPropertyChanged();
            }
        }
        private string windowTitle;
        public string WindowTitle
        {
            get => windowTitle;
            set
            {
                windowTitle = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Stays false until the Loaded handler sets it; LoadFromFile reads it to pick each model's
        /// Order, and the filter predicate reads it to pick entries.
        /// </summary>
        private bool _isEU = false;
        public HelpAndFeedbackWindow(int locationType)
        {
            InitializeComponent();
            Loaded += HelpAndFeedbackWindow_Loaded;
            this.LocationType = locationType;
        }

        private void HelpAndFeedbackWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The report runs on a thread-pool thread and is not awaited, so the UI thread does
            // not wait for it and its exceptions are not observed here.
            Task.Run(() =>
            {
                DataReportHelper.ReportS017(LocationType);
            });
            // This must be set before LoadQas, because each model's Order is copied from EUOrder
            // or Order according to this flag.
            _isEU = ConstDefine.VerArea == (int)ConstDefine.AREA_TYPE.EU;
            WindowTitle = LANBETECMethod.GetLanguageText("OS140_0004");
            CommonQuestion = LANBETECMethod.GetLanguageText("OS140_0003");
            MoreQuestion = LANBETECMethod.GetLanguageText("OS140_0005");
            CustomerService = LANBETECMethod.GetLanguageText("OS140_0006");
            // The order is load, sort, filter, then format. FormatAnswerText runs last because it
            // needs item containers, and those exist only after the items are added and laid out.
            LoadQas();
            SortQas();
            FilterQas();
            // Items were just added, so force a layout pass to generate their containers.
            icQas.UpdateLayout();
            FormatAnswerText();
            log.Debug($"{nameof(HelpAndFeedbackWindow)} loaded, {nameof(LocationType)} = [{LocationType}], {nameof(_isEU)} = [{_isEU}]");
        }
        private void SortQas()
        {
            // GetDefaultView returns the same view each time for the same collection, so this sort
            // and the filter in FilterQas act on one view.
            var view = CollectionViewSource.GetDefaultView(Qas);
            // Each call adds another sort description, so this method is meant to run once per
            // window.
            view.SortDescriptions.Add(new SortDescription(nameof(QaModel.Order), ListSortDirection.Ascending));
        }
        private void FilterQas()
        {
            var view = CollectionViewSource.GetDefaultView(Qas);
            // Shared entries always pass; the rest pass only when their IsEU equals the window's
            // region. For example, with _isEU false, an entry with IsShared=false and IsEU=true is
            // hidden.
            view.Filter = item =>
            {
                var qaModel = item as QaModel;
                if (_isEU)
                {
                    return qaModel.IsShared || (!qaModel.IsShared && qaModel.IsEU);
                }
                return qaModel.IsShared || (!qaModel.IsShared && !qaModel.IsEU);
            };
        }
        private void LoadQas()
        {
            LoadFromFile();
        }
        private void LoadFromFile()
        {
            try
            {
                // If reading or parsing fails inside QAHelper.Load, Qas stays empty, because Load
                // returns its list only after parsing every item. A failure later in the loop
                // keeps the models already added.
                var resourceInfo = Application.GetResourceStream(new Uri("View/HelpQAs.xml", UriKind.Relative));
                var items = QAHelper.Load(resourceInfo.Stream);
                foreach (var item in items)
                {
                    var q = LANBETECMethod.GetLanguageText(item.Q.Key);
                    // The localized answer may hold placeholders such as {0}, which
                    // FormatAnswerText later replaces with this entry's links.
                    var aKey = LANBETECMethod.GetLanguageText(item.A.Key);
                    var model = new QaModel
                    {
                        Q = q,
                        A = aKey,
                        Order = _isEU ? item.EUOrder : item.Order,
                        IsEU = item.IsEU,
                        IsShared = item.IsShared
                    };
                    // Links keep their XML order, and that order decides which placeholder each
                    // link fills.
                    foreach (var hx in item.A.Hyperlink)
                    {
                        var text = LANBETECMethod.GetLanguageText(hx.Key);
                        var lhm = new ALinkModel
                        {
                            Text = LANBETECMethod.GetLanguageText(hx.Key),
                            Url = hx.Url
                        };
                        model.HeyperlinkExts.Add(lhm);
                    }
                    Qas.Add(model);
                }
            }
            catch (Exception ex)
            {
                log.Warn("load QaModels error from file [View/HelpQAs.xml], exception:", ex);
            }
        }
        private void FormatAnswerText()
        {
            foreach (var q in Qas)
            {
                // Answers without links keep the text the template shows for A.
                if (q.HeyperlinkExts.Count == 0)
                    continue;
                // Returns null for entries the filter hides, since no container is generated for
                // them; such entries are skipped.
                var dpContainer = icQas.ItemContainerGenerator.ContainerFromItem(q);
                var cp = dpContainer as ContentPresenter;
                if (cp == null)
                    continue;
                // The template is applied first so that tbAnswer exists and FindName can find it
                // within the presenter.
                cp.ApplyTemplate();
                var icTbAnswer = cp.ContentTemplate.FindName("tbAnswer", cp);
                if (icTbAnswer is TextBlock tbAnswer)
                {
                    // The bound or template text is removed so the runs and links below are the
                    // only content.
                    tbAnswer.Inlines.Clear();
                    var queue = new Queue<ALinkModel>(q.HeyperlinkExts);
                    try
                    {
                        // The pattern matches {}, {0}, {12} and so on. For example, "See {0} or
                        // {1}." splits into "See ", " or " and ".", and with two links queued this
                        // gives See [link1] or [link2].
                        var seps = Regex.Split(q.A, @"\{\d*\}");
                        for (int i = 0; i < seps.Length; i++)
                        {
                            tbAnswer.Inlines.Add(new Run(seps[i]));
                            // A link is added after each text segment while links remain. With
                            // more placeholders than links, the extra placeholders vanish; with
                            // more links than placeholders, the extra links follow the later
                            // segments.
                            if (queue.Count > 0)
                            {
                                var lhm = queue.Dequeue();
                                // new Uri throws on a null or relative Url; the catch below then
                                // moves on to the next entry.
                                tbAnswer.Inlines.Add(new Hyperlink(new Run(lhm.Text)) { NavigateUri = new Uri(lhm.Url) });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Inlines added before the failure stay in the TextBlock.
                        log.Warn($"formatAnswerText error, qusetion = [{q.Q}], exception:", ex);
                        continue;
                    }
                }
            }
        }

        private void HlCustomerService_Click(object sender, RoutedEventArgs e)
        {
            OpenCustomerServiceWebPage();
        }

        private void IcQas_Click(object sender, RoutedEventArgs e)
        {
            // A Hyperlink's Click routes up to the ItemsControl, and OriginalSource is the
            // Hyperlink itself. Links built by FormatAnswerText always start with a Run, so they
            // pass this check.
            if (e.OriginalSource is Hyperlink hlAnswer
                && hlAnswer.Inlines.FirstInline is Run runFirstAns)
            {
                // UseShellExecute = true lets the shell open the address in the default browser
                // instead of treating it as an executable.
                Process.Start(new ProcessStartInfo(hlAnswer.NavigateUri.AbsoluteUri) { UseShellExecute = true });
            }
        }
        private void OpenCustomerServiceWebPage()
        {
            // The usage report is started before the page opens and does not delay it.
            Task.Run(() =>
            {
                DataReportHelper.ReportS018(LocationType);
            });
            var serverUrl = @"https://chat.support.example/chat/pc/v2/index.html?sysnum=YOUR_SYSNUM&channelid=3";
            try
            {
                Process.Start(new ProcessStartInfo(serverUrl) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                log.Warn($"open customer service web page error, exception:", ex);
            }
        }
        private void OpenSupportedDevicesWebPage()
        {
            // Built as the base address returned by GetUrlByLoactionR, then "/", then the
            // localized LANGUAGE_CODE text, then "/adaptedModels".
            var hintUrl = ConstDefine.GetUrlByLoactionR() + @"/" + LANBETECMethod.GetLanguageText("LANGUAGE_CODE") + @"/adaptedModels";
            try
            {
                Process.Start(new ProcessStartInfo(hintUrl) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                log.Warn($"open supported devices web page error, exception:", ex);
            }
        }

        /// <summary>
        /// Reads the help XML. The root's QaItem children carry Order, EUOrder, IsEU and IsShared
        /// attributes and a Q and an A child with Key and Url attributes; A can also hold Hyperlink
        /// children. Element and attribute names come from nameof, so renaming a property changes
        /// the XML name it expects.
        /// </summary>
        private static class QAHelper
        {
            public class QaItem
            {
                public int Order { get; set; }
                public int EUOrder { get; set; }
                public bool IsEU { get; set; }
                public bool IsShared { get; set; }
                public QAMeta Q { get; set; }
                public AMeta A { get; set; }

            }
            public class QAMeta
            {
                public string Key { get; set; }
                public string Url { get; set; }
            }
            public class AMeta : QAMeta
            {
                public AMeta()
                {

                }
                /// <summary>
                /// Copies Key and Url so GetAMeta can reuse GetQAMeta's attribute parsing.
                /// </summary>
                public AMeta(QAMeta qaMeta)
                {
                    this.Key = qaMeta.Key;
                    Url = qaMeta.Url;
                }
                public IEnumerable<QAMeta> Hyperlink { get; set; }
            }

            /// <summary>
            /// Unknown attributes are ignored, and missing ones leave Key or Url null.
            /// </summary>
            private static QAMeta GetQAMeta(XElement element)
            {
                var model = new QAMeta();
                foreach (var attribute in element.Attributes())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case nameof(model.Key):
                            model.Key = attribute.Value;
                            break;
                        case nameof(model.Url):
                            model.Url = attribute.Value;
                            break;
                    }
                }
                return model;
            }
            private static AMeta GetAMeta(XElement element)
            {
                var meta = GetQAMeta(element);
                var model = new AMeta(meta);
                // Only direct Hyperlink children are read, in document order.
                var hxele = element.Elements(nameof(model.Hyperlink));
                var hyis = new List<QAMeta>();
                foreach (var ele in hxele)
                {
                    var hy = GetQAMeta(ele);
                    hyis.Add(hy);
                }
                model.Hyperlink = hyis;
                return model;
            }
            public static IEnumerable<QaItem> Load(Stream stream)
            {
                var doc = XElement.Load(stream);
                var eles = doc.Elements(nameof(QaItem));
                // Count() enumerates the elements once, only to size the list.
                var list = new List<QaItem>(eles.Count());
                foreach (var ele in eles)
                {
                    var item = new QaItem();
                    bool isParseAttributeError = false;
                    foreach (var attribute in ele.Attributes())
                    {
                        // Each attribute is parsed separately. One bad value, such as Order="x",
                        // logs a warning and skips the whole item, while missing attributes keep
                        // their defaults of 0 or false.
                        try
                        {
                            switch (attribute.Name.LocalName)
                            {
                                case nameof(item.IsEU):
                                    item.IsEU = bool.Parse(attribute.Value);
                                    break;
                                case nameof(item.IsShared):
                                    item.IsShared = bool.Parse(attribute.Value);
                                    break;
                                case nameof(item.Order):
                                    item.Order = int.Parse(attribute.Value);
                                    break;
                                case nameof(item.EUOrder):
                                    item.EUOrder = int.Parse(attribute.Value);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Warn($"parse QaItem error, attribute = [{attribute.Name.LocalName}], exception:", ex);
                            isParseAttributeError = true;
                            break;
                        }
                    }
                    if (isParseAttributeError)
                    {
                        continue;
                    }
                    // Element returns null when the child is absent.
                    var qEle = ele.Element(nameof(item.Q));
                    var aEle = ele.Element(nameof(item.A));
                    var q = GetQAMeta(qEle);
                    var a = GetAMeta(aEle);
                    item.Q = q;
                    item.A = a;
                    list.Add(item);
                }
                return list;
            }
        }
        /// <summary>
        /// Holds one displayed entry: localized Q and A text, its sort key and region flags, and
        /// the links that FormatAnswerText puts into the answer.
        /// </summary>
        public class QaModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged([CallerMemberName] string name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            public ObservableCollection<ALinkModel> HeyperlinkExts { get; set; } = new ObservableCollection<ALinkModel>();
            private string q;
            public string Q
            {
                get => q;
                set
                {
                    q = value;
                    OnPropertyChanged();
                }
            }
            private string a;
            public string A
            {
                get => a;
                set
                {
                    a = value;
                    OnPropertyChanged();
                }
            }
            private int order;
            public int Order
            {
                get => order;
                set
                {
                    order = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// These two properties raise no change notification; they are set when the model is
            /// created and read by the view filter.
            /// </summary>
            public bool IsEU { get; set; }
            public bool IsShared { get; set; }
        }
        public class ALinkModel
        {
            public string Text { get; set; }
            public string Url { get; set; }
        }
    }
}
