/*
 * Hosts an embedded Chromium browser that shows a login page in a borderless, draggable window
 * with a loading spinner and a no-network fallback. The constructor exposes a CefSharpManager to
 * page scripts as "jsFun". Loading the window clears cookies, hooks the browser events and calls
 * ReLoad. Each ReLoad starts a 15-second timeout monitor tied to tsTimeout and a connectivity
 * check. If the page signals it is ready, through a particular URL finishing or a particular
 * console message, the monitor is cancelled, the cache-clear flag is saved as false and the
 * spinner is hidden; if the timeout runs out, the flag is saved as true.
 */
using CefSharp;
using Commonlib;
using log4net;
using Slogan.CommManager;
using Slogan.View.Animation;
using Slogan.View.ViewControl;
using Slogan.WebSdk;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using static log4net.Appender.ColoredConsoleAppender;
using static log4net.Appender.RollingFileAppender;

namespace Slogan.View
{
    /// <summary>
    /// WebviewLoginCef.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("border_Main", "23", IsEnabledCorner = true, IsIgnoreGlobalEnable = true)]
    [OpenWindowAnimation()]
    [CloseWindowAnimation()]
    public partial class WebviewLoginCef : BaseWindow
    {
        /// <summary>
        /// The new modifier hides any inherited member named log, so this logger is tagged with
        /// this window's type.
        /// </summary>
        new ILog log = LogManager.GetLogger(typeof(WebviewLoginCef));
        public int openType { get; set; }
        /// <summary>
        /// Constructed with this window and registered as the page-side object "jsFun".
        /// </summary>
        public CefSharpManager cefSharpManager;

        public bool IsNetWork
        {
            get { return _IsNetWork; }
            set
            {
                _IsNetWork = value;
                NotifyPropertyChanged("IsNetWork");
            }
        }
        private bool _IsNetWork { get; set; }
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Starts true so the spinner shows before the first load has begun.
        /// </summary>
        private bool _IsLoading { get; set; } = true;
        /// <summary>
        /// Login page address from app settings, loaded by ReLoad only on retries.
        /// </summary>
        private string WebSDK_UrlLogin = ConfigurationManager.AppSettings["WebSDK_UrlLogin"];
        private string WebSDK_UrlResult = ConfigurationManager.AppSettings["WebSDK_UrlResult"];
        /// <summary>
        /// Makes FrameLoadStart shrink the zoom once per load; ReLoad resets it before an explicit
        /// Load.
        /// </summary>
        private bool isSmall = false;
        /// <summary>
        /// Lets the first ReLoad, called from Loaded, skip calling Load, while retries reload the
        /// page.
        /// </summary>
        private bool isFirstLoad = true;
        /// <summary>
        /// Source for the running timeout monitor; ReLoad replaces it, and the ready paths and
        /// closing cancel it.
        /// </summary>
        private CancellationTokenSource tsTimeout = null;

        public WebviewLoginCef(int _openType)
        {
            InitializeComponent();
            cefSharpManager = new CefSharpManager(this);
            // isAsync makes page scripts call this object's methods asynchronously.
            cefChrom.JavascriptObjectRepository.Register("jsFun", cefSharpManager, isAsync: true, options: BindingOptions.DefaultBinder);
            IsLoading = true;
            IsNetWork = false;
            openType = _openType;

            try
            {
                // If any video controller has one particular name and an ordinal DriverVersion at
                // or below a fixed string, WPF rendering for the whole process switches to
                // software; any query failure is swallowed and hardware rendering stays on.
                ManagementObjectCollection managementObjectCollection = new ManagementObjectSearcher(new SelectQuery("Win32_VideoController")).Get();
                if (managementObjectCollection != null && managementObjectCollection.Count > 0)
                {
                    foreach (ManagementObject mo in managementObjectCollection)
                    {
                        // The comparison is ordinal, character by character: "30.0.100.9000"
                        // against "30.0.100.9667" differs first at '0' versus '6', so it is
                        // counted as at or below.
                        if ((string)mo["Name"] == "Intel(R) Iris(R) Xe Graphics" && string.CompareOrdinal((string)mo["DriverVersion"], "30.0.100.9667") <= 0)
                        {
                            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                            break;
                        }
                    }
                }
            }
            catch
            { }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //绑定语言
            txtNoNetWorkLink.Text = LANBETECMethod.GetLanguageText("OS1310NONETWORKLINK_0002");
            txtCheckNetWorkTryAgain.Text = LANBETECMethod.GetLanguageText("OS1310CHECKNETWORKTRYAGAIN_0003");
            butTryAgain.Content = LANBETECMethod.GetLanguageText("OS1310ButRetry_0004");

            //清除缓存
            var cookeInfo = CefSharp.Cef.GetGlobalCookieManager();
            // Null URL and null name delete every cookie in the global manager, so each login
            // starts with no earlier session.
            cookeInfo.DeleteCookies(null, null);
            cookeInfo.Dispose();

            // The handlers are hooked before ReLoad so that events from the first load are caught.
            InitializeAsync();
            ReLoad();
            isFirstLoad = false;
            // Asks the browser control to prefer alphanumeric IME input.
            InputMethod.SetPreferredImeConversionMode(cefChrom, ImeConversionModeValues.Alphanumeric);
        }

        private void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Handlers are removed before Dispose; any exception during teardown is ignored.
                cefChrom.FrameLoadEnd -= CefChrom_FrameLoadEnd;
                cefChrom.FrameLoadStart -= CefChrom_FrameLoadStart;
                cefChrom.ConsoleMessage -= CefChrom_ConsoleMessage;
                cefChrom.Dispose();
            }
            catch
            {             }
        }

        private void BaseWindow_MouseMove(object sender, MouseEventArgs e)
        {
            var ss_deworth = 40;
            // Only the top 40 pixels act as a title bar for dragging.
            if (e.GetPosition(this).Y > ss_deworth)
                return;
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                UpdateLayout();
                DragMove();
                UpdateLayout();
            }
        }

        private void CloseWin_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling first stops a monitor that is still running from saving the cache-clear
            // flag after the window closes.
            tsTimeout?.Cancel();
            Close();
        }

        private void butTryAgain_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the spinner; ReLoad sets IsLoading back to true and checks the network
            // again.
            loadingN.Start();
            ReLoad();
        }

        private void CefChrom_FrameLoadStart(object sender, CefSharp.FrameLoadStartEventArgs e)
        {
            if (!isSmall)
            {
                // CefSharp raises this off the UI thread, so the zoom change is sent through the
                // Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    cefChrom.SetZoomLevel(-0.5);
                });
                isSmall = true;
            }
        }

        private void CefChrom_FrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            log.Info("加载完毕的URL:" + e.Url);
            // Reaching this page counts as ready: the zoom returns close to default, the timeout
            // is cancelled, the flag is saved as false, and after 800 ms on a pool thread the
            // spinner is hidden.
            if (e.Url.Contains("https://id.lanbetec.com/v2/popper.html"))
            {
                Dispatcher.Invoke(() =>
                {
                    cefChrom.SetZoomLevel(0.01);
                });
                tsTimeout?.Cancel();
                ConfigDataInfoHelper.SaveNeedClearWebCache(false);
                var ss = Task.Run(() => {
                    Thread.Sleep(800);
                    IsLoading = false;
                    //隐藏加载
                    loadingN.Stop();
                });
            }
        }

        private void CefChrom_ConsoleMessage(object sender, CefSharp.ConsoleMessageEventArgs e)
        {
            switch (e.Message)
            {
                // This exact console text is a second ready signal, handled the same way as the
                // URL check in FrameLoadEnd.
                case "%c[AccountClient-Web-log]: channel port posted.":
                    {
                        Thread.Sleep(300);
                        // Makes the popup mask transparent and hides an element found by class
                        // name, run in every frame.
                        var js = "document.body.getElementsByClassName('ucolor-popup__mask')[0].style.background = 'transparent'; document.body.getElementsByClassName('basepopper_clear__pcpkmh')[0].style.display = 'none';";
                        
                        tsTimeout?.Cancel();
                        ConfigDataInfoHelper.SaveNeedClearWebCache(false);
                        var frames = cefChrom.GetBrowser().GetFrameIdentifiers();
                        foreach (var frameid in frames)
                        {
                            var f = cefChrom.GetBrowser().GetFrame(frameid);
                            f.ExecuteJavaScriptAsync(js, "about:blank");
                        }

                        Task.Run(() =>
                        {
                            Thread.Sleep(100);
                            IsLoading = false;
                            //隐藏加载
                            loadingN.Stop();
                        });
                        break;
                    }
            }
        }

        /// <summary>
        /// Public counterpart of the close button that also cancels the timeout monitor.
        /// </summary>
        public void closeWin()
        {
            tsTimeout?.Cancel();
            Close();
        }

        private void InitializeAsync()
        {
            cefChrom.FrameLoadEnd += CefChrom_FrameLoadEnd;
            cefChrom.FrameLoadStart += CefChrom_FrameLoadStart;
            cefChrom.ConsoleMessage += CefChrom_ConsoleMessage;
            cefChrom.LifeSpanHandler = new CefLifeSpanHandler();
        }

        private void ReLoad()
        {
            IsLoading = true;
            IsNetWork = false;
            tsTimeout?.Cancel();
            // A fresh source per reload means cancelling the old token cannot stop the new
            // monitor.
            tsTimeout = new CancellationTokenSource();
            Task.Run(() => StartLoadWebPageTimeOutMonitor(tsTimeout.Token));
            if (!isFirstLoad)
            {
                isSmall = false;
                cefChrom.Load(WebSDK_UrlLogin);
            }
            // The result is applied on the UI thread; when offline, loading is cleared and the
            // spinner is stopped at once rather than waiting for a ready signal.
            GetInternetConStatus.IsNetWork().ContinueWith(a =>
            {
                Dispatcher.Invoke(() =>
                {
                    IsNetWork = a.Result;
                    if (!IsNetWork)
                    {
                        IsLoading = false;
                        //隐藏加载
                        loadingN.Stop();
                    }
                });
            });
        }

        /// <summary>
        /// Checks the token once per second for 15 seconds and returns as soon as it is cancelled;
        /// for example, a cancel at 7 s means nothing is written. Only a full run logs and saves
        /// the cache-clear flag as true, and exceptions are logged.
        /// </summary>
        private void StartLoadWebPageTimeOutMonitor(CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested) return;
                var timeout = 15;
                while (timeout > 0)
                {
                    timeout--;
                    Thread.Sleep(1000);
                    if (token.IsCancellationRequested) return;
                }

                if (timeout == 0)
                {
                    log.Debug("load webpage timeout set clearcache.");
                    ConfigDataInfoHelper.SaveNeedClearWebCache(true);
                }
            }
            catch (Exception ex)
            {
                log.Error("StartLoadWebPageTimeOutMonitor error:" + ex.ToString());
            }
        }
    }
}
