/*
 * Shows a login web page in an embedded Chromium browser and keeps retrying until the page is
 * confirmed as loaded. ReLoad starts each attempt: it shows the loading state, starts a 15-second
 * timeout monitor and checks network status in the background. The browser's frame-load and
 * console events then decide the outcome. Either a 200 response for the target frame or a specific
 * console message cancels the monitor and hides the loading state. A failed load triggers at most
 * one automatic retry, while each timeout marks the web cache for clearing and starts a new
 * attempt.
 */
using log4net;
using Newtonsoft.Json.Linq;
using Slogan.CommManager;
using Slogan.Entity;
using Slogan.View.Animation;
using Slogan.WebSdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CefSharp;
using System.Management;
using System.Drawing;
using System.Configuration;
using System.Windows.Input;
using System.Threading;
using Commonlib;

namespace Slogan.View
{
    /// <summary>
    /// LoginCef.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("border_Main", "23", IsEnabledCorner = true, IsIgnoreGlobalEnable = true)]
    [OpenWindowAnimation]
    [CloseWindowAnimation]
    public partial class LoginCef : BaseWindow
    {
        /// <summary>
        /// Bridge object exposed to page JavaScript; the constructor registers it asynchronously
        /// under the name jsFun, so script calls to it return promises.
        /// </summary>
        public CefSharpManagerExt cefSharpManager;
        public int openType { get; set; }

        private string _WebSDK_UrlLogin { get; set; }
        /// <summary>
        /// Built lazily from the WebSDK_UrlNewLogin app setting plus a version query, and rebuilt
        /// on each read while empty.
        /// </summary>
        public string WebSDK_UrlLogin
        {
            get
            {
                // 可能配置文件丢失导致的url为空异常
                if (string.IsNullOrEmpty(_WebSDK_UrlLogin))
                {
                    // Concatenation treats a missing setting as empty, so an absent key yields
                    // just "?version=" + ConstDefine.Vision. That value is non-empty, so it is
                    // cached rather than retried.
                    _WebSDK_UrlLogin = ConfigurationManager.AppSettings["WebSDK_UrlNewLogin"] + "?version=" + ConstDefine.Vision;
                }
                return _WebSDK_UrlLogin;
            }
            set
            {
                _WebSDK_UrlLogin = value;
                NotifyPropertyChanged("WebSDK_UrlLogin");
            }
        }

        private bool _IsNetWork { get; set; }
        public bool IsNetWork
        {
            get
            {
                return _IsNetWork;
            }
            set
            {
                _IsNetWork = value;
                NotifyPropertyChanged("IsNetWork");
            }
        }

        /// <summary>
        /// Starts true so the loading animation shows before the first attempt finishes.
        /// </summary>
        private bool _IsLoading { get; set; } = true;
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                _IsLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }
        string url = string.Empty;
        private int urlLoadNum = 0;//检查页面是否重新加载，排除第一次部分页面跳转
        private short ReLoadNotSuccessNum = 1;//重新加载登录页次数

        private int ReLoadErrorNum = 1;
        private CancellationTokenSource tsTimeout = null;//加载超时任务的 取消令牌

        public LoginCef(int _openType)
        {
            InitializeComponent();
            cefSharpManager = new CefSharpManagerExt(this);
            // Must be registered before the first page loads so page scripts can find jsFun.
            cefChrom.JavascriptObjectRepository.Register("jsFun", cefSharpManager, isAsync: true, options: BindingOptions.DefaultBinder);
            IsLoading = true;
            IsNetWork = false;
            openType = _openType;

            //intel(R) Iris(R) Xe Graphics
            //DriverVersion  30.0.100.9667 
            try
            {
                // WMI query of the installed video adapters; any failure here is swallowed and
                // rendering stays unchanged.
                ManagementObjectCollection moc = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController").Get();
                if (moc != null && moc.Count > 0)
                {
                    foreach (ManagementObject mo in moc)
                    {
                        // Ordinal string comparison: the branch runs when the adapter name matches
                        // exactly and the driver string does not sort after the listed version.
                        if ((string)mo["Name"] == "Intel(R) Iris(R) Xe Graphics" && !(string.CompareOrdinal((string)mo["DriverVersion"], "30.0.100.9667") > 0))
                        {
                            // Forces software rendering for the whole process, not just this
                            // window, and stops checking further adapters.
                            System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                            break;
                        }
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Stays true during the first ReLoad so that call skips the explicit cefChrom.Load.
        /// </summary>
        bool isFirstLoad = true;
        ILog log = log4net.LogManager.GetLogger(typeof(LoginCef));
        string WebSDK_UrlResult = ConfigurationManager.AppSettings["WebSDK_UrlResult"];
        /// <summary>
        /// Set only by a 200 load of the target frame and never cleared here, so once true the
        /// fallback retry in CefChrom_FrameLoadEnd no longer fires.
        /// </summary>
        public bool isSuccessLoad = false;
        /// <summary>
        /// Ensures the -0.5 zoom is applied once per attempt; ReLoad clears it before navigating
        /// again.
        /// </summary>
        bool isSmall = false;
        /// <summary>
        /// 显示webview 
        /// </summary>
        private void BaseWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            txtNoNetWorkLink.Text = LANBETECMethod.GetLanguageText("OS1310NONETWORKLINK_0002");
            txtCheckNetWorkTryAgain.Text = LANBETECMethod.GetLanguageText("OS1310CHECKNETWORKTRYAGAIN_0003");
            butTryAgain.Content = LANBETECMethod.GetLanguageText("OS1310ButRetry_0004");
            //清空cookie
            using (ICookieManager cookieManger = Cef.GetGlobalCookieManager())
            {
                // Every attempt in this window starts without cookies left by earlier sessions.
                cookieManger.DeleteCookies();
            }
            // Handlers are attached before ReLoad so the first load's events are observed.
            InitializeAsync();
            ReLoad();
            // Cleared only after the first ReLoad, so later attempts, from retry, timeout or the
            // button, navigate explicitly.
            isFirstLoad = false;
            InputMethod.SetPreferredImeConversionMode(cefChrom, ImeConversionModeValues.Alphanumeric);
        }

        private void BaseWindow_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                cefChrom.FrameLoadEnd -= CefChrom_FrameLoadEnd;
                cefChrom.FrameLoadStart -= CefChrom_FrameLoadStart;
                cefChrom.ConsoleMessage -= CefChrom_ConsoleMessage;
                cefChrom.Dispose();
            }
            catch
            { }
        }

        private void BaseWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int NormalTopNeight = 40;
            // Dragging is allowed only within the top 40 pixels and only while the left button is
            // held.
            if (e.GetPosition(this).Y > NormalTopNeight) return;

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                ResizeMode resizeMode = this.ResizeMode;
                this.UpdateLayout();
                this.DragMove();
                this.UpdateLayout();
            }
        }

        private void CloseWin_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling first stops the timeout monitor from calling ReLoad on a closed window.
            tsTimeout?.Cancel();
            Close();
        }

        private void butTryAgain_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the animation that a failed network check stopped, then begins a fresh
            // attempt.
            loadingN.Start();
            ReLoad();
        }

        /// <summary>
        /// 页面加载
        /// </summary>    
        /// <param name="sender">页面</param>
        /// <param name="e">页面</param>
        private void CefChrom_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // Counts every frame start, subframes included, and is never reset.
            url = e.Url;
            urlLoadNum++;
            log.Info("Load Start URL:" + e.Url);
            if (!isSmall)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Zoom is changed on the dispatcher because this event is raised off the WPF
                    // thread.
                    cefChrom.SetZoomLevel(-0.5);
                }));
                isSmall = true;
            }
        }
        /// <summary>
        /// 页面加载
        /// </summary>    
        /// <param name="sender">页面</param>
        /// <param name="e">页面</param>
        private void CefChrom_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                log.Info(string.Format("Load end URL:{0};HttpStatusCode:{1}", e.Url, e.HttpStatusCode));
                // Only this frame decides success; other frames fall to the fallback branch.
                if (e.Url.Contains("https://id.lanbetec.com/v2/popper.html"))
                {
                    if (e.HttpStatusCode == 200)//success load
                    {
                        isSuccessLoad = true;
                        // Zero disables any further automatic retry from either branch.
                        ReLoadNotSuccessNum = 0;
                        log.Info("isSuccessLoad:" + isSuccessLoad.ToString());
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            cefChrom.SetZoomLevel(0.01);
                        }));
                        // Cancelling the monitor prevents a pending timeout from reloading a page
                        // that already succeeded.
                        tsTimeout?.Cancel();
                        ConfigDataInfoHelper.SaveNeedClearWebCache(false);
                        // The 800 ms pause runs on a worker thread so the event thread is not
                        // blocked before hiding the loading state.
                        Task.Run(() =>
                        {
                            System.Threading.Thread.Sleep(800);
                            IsLoading = false;
                            //由于时序问题，临时改成这样。
                            loadingN.Stop();
                        });
                    }
                    else//error load
                    {

                        // IsNetWork stays false until the background check in ReLoad reports true.
                        // With the counter starting at 1, the first failed load retries once and
                        // later failures do nothing, because the counter is then 0.
                        if (IsNetWork && ReLoadNotSuccessNum > 0)
                        {
                            log.Info("ReLoad do isSuccessLoad:" + isSuccessLoad.ToString());
                            ReLoadNotSuccessNum--;
                            ReLoad();
                        }
                    }
                }
                else if (urlLoadNum >= 2 && !isSuccessLoad)
                {
                    if (IsNetWork && ReLoadNotSuccessNum > 0)
                    {
                        log.Info("ReLoad do isSuccessLoad:" + isSuccessLoad.ToString());
                        ReLoadNotSuccessNum--;
                        ReLoad();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("加载登录页面错误:" + ex.Message);
                log.Error(ex);
            }
        }

        private void CefChrom_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            string varJsPage;
            List<long> frameIds;
            switch (e.Message)
            {

                case "%c[AccountClient-Web-log]: channel port posted.":
                    // Blocks the event thread for 300 ms before styling the page.
                    System.Threading.Thread.Sleep(300);
                    // Makes the popup mask background transparent and hides a close element. It
                    // throws inside a frame that lacks either element, which does not stop the
                    // other frames.
                    varJsPage = "document.body.getElementsByClassName('ucolor-popup__mask')[0].style.background = 'transparent'; document.body.getElementsByClassName('basepopper_clear__pcpkmh')[0].style.display = 'none';";
                    tsTimeout?.Cancel();
                    ConfigDataInfoHelper.SaveNeedClearWebCache(false);
                    // The script runs in every frame because the frame holding these elements is
                    // not known in advance.
                    frameIds = cefChrom.GetBrowser().GetFrameIdentifiers();
                    foreach (long frameId in frameIds)
                    {
                        IFrame frame = cefChrom.GetBrowser().GetFrame(frameId);
                        frame.ExecuteJavaScriptAsync(varJsPage);
                    }
                    Task.Run(() =>
                    {
                        System.Threading.Thread.Sleep(100);
                        IsLoading = false;
                        //由于时序问题，临时改成这样。
                        loadingN.Stop();
                    });
                    // Any other console message is ignored.
                    break;
            }
        }
        public void closeWin()
        {
            tsTimeout?.Cancel();
            Close();
        }


        /// <summary>
        /// Paired with the removals in BaseWindow_Unloaded, and called once from BaseWindow_Loaded
        /// so handlers are not attached twice.
        /// </summary>
        private void InitializeAsync()
        {
            cefChrom.FrameLoadEnd += CefChrom_FrameLoadEnd;
            cefChrom.FrameLoadStart += CefChrom_FrameLoadStart;
            cefChrom.ConsoleMessage += CefChrom_ConsoleMessage;
            cefChrom.LifeSpanHandler = new CefLifeSpanHandler();
        }

        private void CefChrom_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            log.Info("CefChrom_LoadingStateChanged start do");
            log.Info($"LoadingStateChangedEventArgs CanGoForward:{e.CanGoForward};CanGoBack:{e.CanGoBack};IsLoading:{e.IsLoading};CanReload:{e.CanReload}");
        }

        private void CefChrom_LoadError(object sender, LoadErrorEventArgs e)
        {

        }

       
        /// <summary>
        /// 重新加载
        /// </summary>
        private void ReLoad()
        {
            // Resetting IsNetWork blocks the retry branches in CefChrom_FrameLoadEnd until the new
            // network check completes.
            IsLoading = true;
            IsNetWork = false;
            
            // Cancelling the previous monitor before starting a new one keeps one active timeout
            // at a time.
            tsTimeout?.Cancel();
            tsTimeout = new CancellationTokenSource();
            CancellationToken token = tsTimeout.Token;
            Task.Run(() => StartLoadWebPageTimeOutMonitor(token)); 
            

            if (!isFirstLoad)
            {
                isSmall = false;
                cefChrom.Load(WebSDK_UrlLogin);
            }
                
            // The result is applied on the dispatcher. When offline, the loading state is hidden
            // so the no-network view and retry button can take over.
            GetInternetConStatus.IsNetWork().ContinueWith(a => {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    IsNetWork = a.Result;
                    if(!IsNetWork)
                    {
                        IsLoading = false;
                        loadingN.Stop();
                    }
                }));
            });
 
        }
        /// <summary>
        /// 加载页面超时监测线程
        /// </summary>
        /// <param name="token">取消任务令牌</param>
        private void StartLoadWebPageTimeOutMonitor(CancellationToken token)
        {
            try
            {
                // Polls once per second for 15 seconds, so cancellation is noticed within about
                // one second.
                if (token.IsCancellationRequested)
                    return;
                int timeoutSec = 15;
                //Delay
                while (timeoutSec > 0)
                {
                    timeoutSec--; 
                    System.Threading.Thread.Sleep(1000);
                    if (token.IsCancellationRequested)
                        return;    
                }
  

                if (timeoutSec == 0)
                {
                    log.Debug("load webpage timeout set clearcache.");
                    // Marks the web cache for clearing before a new attempt. Because ReLoad starts
                    // a new monitor, attempts repeat every 15 seconds until one is cancelled.
                    ConfigDataInfoHelper.SaveNeedClearWebCache(true);
                    ReLoad();
                }

            }
            catch (Exception ex)
            {
                log.Error("StartLoadWebPageTimeOutMonitor error:" + ex.ToString());
            }
        }
    }
}
