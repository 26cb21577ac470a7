/*
 * Hosts an embedded browser for signing out and closes itself once a frame finishes loading a
 * fixed page, which counts as successful sign-out. Handlers are attached on load and removed, with
 * the browser disposed, on unload.
 */
using CefSharp;
using log4net;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Slogan.View
{
    /// <summary>
    /// 登出
    /// </summary>
    public partial class logout : BaseWindow
    {
        ILog log = log4net.LogManager.GetLogger(typeof(logout));
        public logout()
        {
            InitializeComponent();
            
        }
        /// <summary>
        /// 显示Logout
        /// </summary>
        /// <param name="sender">Logout</param>
        /// <param name="e">Logout</param>
        private void BaseWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeAsync();
        }

        private void BaseWindow_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                cefChrom.FrameLoadEnd -= CefChrom_FrameLoadEnd;
                cefChrom.FrameLoadStart -= CefChrom_FrameLoadStart;
                cefChrom.Dispose();
            }
            catch
            { }
        }
        private async void InitializeAsync()
        {
            cefChrom.FrameLoadEnd += CefChrom_FrameLoadEnd;
            cefChrom.FrameLoadStart += CefChrom_FrameLoadStart;
        }
        private void CefChrom_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
        }
        private void CefChrom_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                // The match is a substring test, so any URL containing that address, including
                // query variants, closes the window.
                if (e.Url.Contains("https://id.lanbetec.com/index.html"))
                {//登出成功，关闭webview
                    // The close is queued on the window's dispatcher, since this event is raised
                    // off the WPF thread.
                    Dispatcher.BeginInvoke(new Action(() => Close()));
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
