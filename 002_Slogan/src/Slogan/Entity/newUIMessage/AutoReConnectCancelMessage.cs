/*
 * Message payload classes. Most are empty and signal by type; others carry flags, sizes, names or
 * app details. Properties are plain get/set wrappers, some over explicit backing fields with
 * initializers. PhoneCastRequestMessage is the exception: it fixes its values at construction.
 */
using System;

namespace Slogan.Entity.newUIMessage
{
   public class AutoReConnectCancelMessage
    {
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool FromCancelBle { get; set; }

    }



    public class AutoReConnectTimeoutMessage
    {

    }

    public class AutoReStartShowBroMessage
    {
         
    }

    public class CancelBleConnectMessage
    {
         
    }

    public class CheckSendfileActionMessage
    {

    }

    public class ClipbordSettingMessage
    {
        public bool EnabledClipbord { get; set; }


    }
    public class ConnectMessage
    {

    }
    public class ConnectOKEndM17Message
    {
         
    }

    public class ConnectOKStartM7Message
    {
        public bool KeepConnectFirst { get; set; }
    }

    public class ConnectSuccessMessage
    { 
    }

    public class DisableFranMessage
    {
        /// <summary>
        /// Both flags, and isMiniButSet below, start false, so a new message has all three off
        /// until set.
        /// </summary>
        private bool isable = false;
        private bool isBable = false;

        public bool Isable
        {
            get { return isable; }
            set { isable = value; }
        }

        public bool IsBable
        {
            get { return isBable; }
            set { isBable = value; }
        }

        //是否是最小化后设置
        private bool isMiniButSet = false;

        public bool IsMiniButSet
        {
            get { return isMiniButSet; }
            set { isMiniButSet = value; }
        }
    }

    public class DisableSubSupportMessage
    {
        public bool isEnable { get; set; }
    }
    public class DoubleAnimMessage
    {
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// Each pair is a private field wrapped by a property with a 1 suffix. Each field starts at
        /// 0, the same as the auto-properties Width and Height, so any size left unset reads as 0.
        /// </summary>
        double VBW = 0;
        public double VBW1 { get => VBW; set => VBW = value; }
        double VBH = 0;
        public double VBH1 { get => VBH; set => VBH = value; }
        double SPGW = 0;
        public double SPGW1 { get => SPGW; set => SPGW = value; }
        double SPGH = 0;
        public double SPGH1 { get => SPGH; set => SPGH = value; }
        double GMainW = 0;
        public double GMainW1 { get => GMainW; set => GMainW = value; }
        double GMainH = 0;
        public double GMainH1 { get => GMainH; set => GMainH = value; }


        /// <summary>
        /// The min and max bounds also start at 0 and accept any value assigned. Nothing here
        /// compares them with each other.
        /// </summary>
        double minWidth = 0;
        public double MinWidth { get => minWidth; set => minWidth = value; }
        double minHeight = 0;
        public double MinHeight { get => minHeight; set => minHeight = value; }
        double maxWidth = 0;
        public double MaxWidth { get => maxWidth; set => maxWidth = value; }
        double maxHeight = 0;
        public double MaxHeight { get => maxHeight; set => maxHeight = value; }
    }

    public class BeginDoubleAnimMessage
    {
        /// <summary>
        /// A 64-bit value stored as given.
        /// </summary>
        public long screen { get; set; }
    }

    public class ExitAppFromIcon
    {

    }
    public class ExitAppMessage
    {

    }
    public class CancelExitAppMessage
    {

    }
    public class HideCastMessage
    {

    }

    public class NotifySettingMessage
    {
        public bool EnableNotify { get; set; }
    }

    public class PhoneAppInfoMessage
    {
        //应用包名。每个应用一个唯一的独立标识
        public string packagename { get; set; }

        //应用名称
        public string app_name { get; set; }

        //手机上应用的图标文件的路径
        public string iconpath { get; set; }

        //应用投射后，桌面坐在屏幕的id
        public int displayid { get; set; }
    }

    public class QRCodeLoadFailMessage
    {
        
    }
    public class RestartComputerMessage
    {

    }

    public class SendBroducastMessage
    {
        public int Type { get; set; }
        /// <summary>
        /// TimeCount starts at 0, and so does Type through the int default. The two old-device
        /// strings start null.
        /// </summary>
        public int TimeCount { get; set; } = 0;
        public string OldDeviceName { get; set; }

        public string OldDeviceType { get; set; }
    }

    public class ShowAboutMessage
    {

    }
    public class ShowBackupWindowMessage
    {
        public string FullPath { get; set; }
    }
    public class ShowCursorMessage
    {
        /// <summary>
        /// Holds a WPF Cursor object as given; null is accepted.
        /// </summary>
        public System.Windows.Input.Cursor TaregCursor { get; set; }
    }
    public class ShowNewDeviceMessage
    {
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool IsOldDevice { get; set; }=false;
    }
    public class ShowNewUIMessage
    {
        /// <summary>
        /// isCastFromPhone starts false, while _FromIcon, declared further down, starts true. A
        /// fresh message therefore reads FromIcon true and IsCastFromPhone false.
        /// </summary>
        bool isCastFromPhone = false;
        public bool FromIcon
        {
            get
            {
                return _FromIcon;
            }
            set
            {
                _FromIcon = value;
            }
        }

        public bool IsCastFromPhone
        {
            get { return isCastFromPhone; }
            set { isCastFromPhone = value; }
        }

        bool _FromIcon = true;
    }

    public class ShowOldDevicedMessage
    {
        /// <summary>
        /// Both strings start null, and ShowAlert starts false.
        /// </summary>
        public string OldDevicedName { get; set; }

        public string OldDeviceType { get; set; }

        public bool ShowAlert { get; set; }

    }

    public class ShowQRMessage
    {

    }

    public class ShowSafeScreenMaskEWindowMessage
    {
    }

    public class ShowWelcomMessage
    {
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool IsShowMsgDirectly { get; set; } =false;
    }

    public class StopCastMessage
    {
        
    }

    public class UpdateHomeBGMessage
    {
    }

    public class UpdateNotifyFromIconMessage
    {
 
    }

    public class PhoneCastRequestMessage
    {
        // GUID必须由发送方创建，防止接收方短时间内多次接受到相同的GUID的消息
        public Guid MessageID { get; }
        /// <summary>
        /// Both properties are get-only, so they are fixed once the constructor returns.
        /// </summary>
        public bool IsDisplayCastRequestUI { get; }
        public PhoneCastRequestMessage(bool isDisplayCastRequestUI)
        {
            // Each construction draws a new GUID. Two messages built for the same request get
            // different IDs, while passing one instance around keeps its ID.
            MessageID = Guid.NewGuid();
            IsDisplayCastRequestUI = isDisplayCastRequestUI;
        }
    }
}
