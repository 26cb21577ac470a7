/*
 * Message payload classes. Empty ones signal by type alone; others carry a flag, a name, a key or
 * app details. Constructors, where present, set every property.
 */
using System.Security.Policy;
using System.Windows.Media;

namespace Slogan.Entity.OS13Message
{
    public class AbortOShareConnectionMessage
    {

    }

    public class AllowStartRelayMsg
    {
        public bool IsAllow { get; set; }
    }

    public class AllowStartMirrorMsg
    {
        public bool IsAllow { get; set; }
    }

    public class SubWindowClosedMsg
    {
        
    }

    public class CastWindowShownMsg
    {
        public bool IsShow { get; set; }
    }
    public class OpenRelaySubViewMessage
    {
        /// <summary>
        /// The arguments come in the order name, package, logo, while the body sets the package
        /// first. Callers must pass the app name before the package name, or the two end up
        /// swapped.
        /// </summary>
        public OpenRelaySubViewMessage(string appName, string pkgName, ImageSource logo)
        {
            AppPkgName = pkgName;
            AppName = appName;
            AppLogo = logo;
        }

        public string AppPkgName { get; set; }
        public string AppName { get; set; }
        /// <summary>
        /// Holds the WPF ImageSource as given; null is accepted.
        /// </summary>
        public ImageSource AppLogo { get; set; }
    }

    public class NewHomeWindowShownMessage
    {
        
    }

    public class ChangeONetPeerDeviceNameMessage
    {
        public string DeviceName { get; set; }
    }

    public class NotifyLanguageChangedMessage
    {
        
    }

    public class RemoteAccountStatusChangeMessage
    {
        /// <summary>
        /// 本端登陆账号与远端一致
        /// </summary>
        public bool IsSame { get; set; }
    }

    public class P2PConfictConfirmMsg
    {
        public int ErrorType { get; set; }
        /// <summary>
        /// Nullable, so besides true and false it can hold null, which is its value until something
        /// sets it.
        /// </summary>
        public bool? Result { get; set; }
    }

    public class ShowNewHomeTabMessage
    {
        /// <summary>
        /// The key is stored as given; null is not rejected.
        /// </summary>
        public ShowNewHomeTabMessage(string key)
        {
            Key = key;
        }
        public string Key { get; set; }
    }

    public class IsAppRelayStateChangedMsg
    {
        public bool IsChecked { get; set; }
    }

    public class StartMirrorMessage
    {
    }

    public class ToastToNewHomeWindowMessage
    {
        /// <summary>
        /// Leaving out isShow gives true, so a toast message asks to be shown unless false is
        /// passed.
        /// </summary>
        public ToastToNewHomeWindowMessage(string messageText, bool isShow = true)
        {
            Message = messageText;
            IsShow = isShow;
        }
        public string Message { get; set; }
        public bool IsShow { get; set; }
    }

    public class ShowNotLoginNotConnectViewMessage
    {

    }

    /// <summary>
    /// 已登录，但当前用户没有绑定设备，已经保存了设备信息
    /// </summary>
    public class ShowLoginNoDeviceViewMessage
    {

    }
}
