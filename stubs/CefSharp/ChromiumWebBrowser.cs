// Stand-in for CefSharp's WPF browser control (not served; a browser is a renderer and is not rebuilt): a plain control that keeps the address, handler and script objects the client's windows give it; no page loads, so its load and console events are never raised.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IDisposable
    {
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register(nameof(Address), typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null));

        private readonly IBrowser browser = new StandInBrowser();

        // Raised by a loading page; none loads here.
#pragma warning disable 0067
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<LoadErrorEventArgs> LoadError;
#pragma warning restore 0067

        /// <summary>
        /// The page the browser shows; Load sets it too.
        /// </summary>
        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>
        /// The objects bound for page script, by the name the script uses.
        /// </summary>
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public void Load(string url)
        {
            Address = url;
        }

        public void SetZoomLevel(double zoomLevel)
        {
            // No page is rendered, so there is nothing to zoom.
        }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        public void Dispose()
        {
            // No engine browser stands behind the control, so there is nothing to release.
        }

        private class StandInBrowser : IBrowser
        {
            // No page is loaded, so the browser has no frames.
            public List<long> GetFrameIdentifiers()
            {
                return new List<long>();
            }

            public IFrame GetFrame(long identifier)
            {
                return null;
            }
        }
    }

    internal class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            if (objects.ContainsKey(name))
            {
                throw new ArgumentException("An object is already registered under the name " + name + ".", nameof(name));
            }
            objects[name] = objectToBind;
        }
    }
}
