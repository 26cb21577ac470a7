// Stand-in for CefSharp's WPF browser control (not served; a browser is a renderer and is not rebuilt): a plain control that lets the client's windows load.
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
    }
}
