// Stand-in for CefSharp (not served): the engine settings that 002's App fills in.
using System.Collections.Generic;

namespace CefSharp.Wpf
{
    /// <summary>
    /// The settings of the browser engine of a WPF program.
    /// </summary>
    public class CefSettings
    {
        public string Locale { get; set; }

        public string BrowserSubprocessPath { get; set; }

        public string LocalesDirPath { get; set; }

        public string ResourcesDirPath { get; set; }

        public string LogFile { get; set; }

        public string UserDataPath { get; set; }

        public string CachePath { get; set; }

        /// <summary>
        /// Command-line switches of the engine, name to value.
        /// </summary>
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }
}
