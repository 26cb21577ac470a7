// Stand-in for CefSharp (not served): the browser, frame, cookie, script-binding and handler types and the event arguments that 002's login windows use.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    public interface IBrowser
    {
        List<long> GetFrameIdentifiers();

        IFrame GetFrame(long identifier);
    }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    /// <summary>
    /// The cookie store of the browser engine.
    /// </summary>
    public interface ICookieManager : IDisposable
    {
        /// <summary>
        /// Deletes the cookies of url (every url when null) named name (every name when null).
        /// </summary>
        bool DeleteCookies(string url = null, string name = null);
    }

    /// <summary>
    /// Handles the opening and closing of browser windows (popups).
    /// </summary>
    public interface ILifeSpanHandler
    {
    }

    /// <summary>
    /// The objects a page's script may call, registered by name.
    /// </summary>
    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
    }

    /// <summary>
    /// How bound objects' members are named and converted for script.
    /// </summary>
    public class BindingOptions
    {
        public static BindingOptions DefaultBinder { get; } = new BindingOptions();
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url, int httpStatusCode)
        {
            Url = url;
            HttpStatusCode = httpStatusCode;
        }

        public string Url { get; }

        public int HttpStatusCode { get; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool canGoForward, bool canGoBack, bool isLoading, bool canReload)
        {
            CanGoForward = canGoForward;
            CanGoBack = canGoBack;
            IsLoading = isLoading;
            CanReload = canReload;
        }

        public bool CanGoForward { get; }

        public bool CanGoBack { get; }

        public bool IsLoading { get; }

        public bool CanReload { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
    }
}
