// Stand-in for CefSharp (not served): the process-wide browser setup and cookie store that 002's App and login windows call. No browser engine runs.
using System;
using System.Runtime.InteropServices;

namespace CefSharp
{
    /// <summary>
    /// The browser engine of the process: initialized once with its settings, shut down at exit.
    /// </summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The settings the engine was started with.
        /// </summary>
        public static CefSharp.Wpf.CefSettings Settings { get; private set; }

        public static bool Initialize(CefSharp.Wpf.CefSettings settings)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("Cef.Initialize may be called only once per process.");
            }
            Settings = settings;
            IsInitialized = true;
            return true;
        }

        public static void EnableHighDPISupport()
        {
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        /// <summary>
        /// The cookie store shared by every browser of the process.
        /// </summary>
        public static ICookieManager GetGlobalCookieManager()
        {
            return new CookieManager();
        }

        private class CookieManager : ICookieManager
        {
            // No page runs, so no cookie is ever stored and deleting always succeeds.
            public bool DeleteCookies(string url = null, string name = null)
            {
                return true;
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// Options that apply to every browser of the process.
    /// </summary>
    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    /// <summary>
    /// The engine's library loaded from its path; invalid when it cannot be loaded.
    /// </summary>
    public class CefLibraryHandle : SafeHandle
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr file, uint flags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);

        private const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;

        public CefLibraryHandle(string path) : base(IntPtr.Zero, true)
        {
            SetHandle(LoadLibraryEx(path, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH));
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return FreeLibrary(handle);
        }
    }
}
