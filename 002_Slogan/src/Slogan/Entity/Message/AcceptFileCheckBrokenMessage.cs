/*
 * Message payload classes. Many are empty, so the type alone is the signal; the rest carry a few
 * flags, IDs or names that the sender sets. None of them does anything beyond holding values. The
 * defaults that matter are set in initializers or constructors: ChangeDialogDragMessage starts
 * with DoDrag true, and ClosePhoneCallMsg starts with Flag at -1.
 */
using System.Windows;

namespace Slogan.Entity.Message
{
    public class AcceptFileCheckBrokenMessage
    {
    }

    public class AllDropStateMessage
    {
        public bool AllDrop { get; set; }
    }

    /// <summary>
    /// Has the same single flag as AllDropStateMessage, so only the type tells the two apart.
    /// </summary>
    public class AllDropStateMessageSameThread
    {
        public bool AllDrop { get; set; }
    }

    public class AnswerPhoneMsg
    {
        public int DevType { get; set; }
        public int AudioType { get; set; }
        public int AcceptSource { get; set; }
        /// <summary>
        /// All three values must be given at construction and are stored as passed. The properties
        /// can still be changed afterwards.
        /// </summary>
        public AnswerPhoneMsg(int devType, int audioType, int acceptSource)   //接受手机连接请求源
        {
            DevType = devType;
            AudioType = audioType;
            AcceptSource = acceptSource;
        }
    }

    public class AppExceptionMessage
    {
        public int ErrCode { get; set; }
        public AppExceptionMessage(int errCode)
        {
            this.ErrCode = errCode;
        }
    }

    public class AppInfoUpdateMessage
    {
        public string NewAppName { get; set; }

        public string PackageName { get; set; }

        public int DisplayId { get; set; }
    }

    public class BlenotSupportMessage
    {
        
    }

    public class ChangeDialogDragMessage
    {
        /// <summary>
        /// Defaults to true, so a message created without setting it asks for dragging.
        /// </summary>
        public bool DoDrag { get; set; } = true;
    }

    public class ChangeHitEventStatusMessage
    {
        public bool IsHitEvent { get; set; }

        public bool IsFromSelf { get; set; }

        public int CurDisplayID { get; set; }

        public string ExecuteFlag { get; set; }
    }

    public class CheckDeviceInfoMessaage
    {
        /// <summary>
        /// Starts at 0 unless the sender assigns another ID.
        /// </summary>
        public int MsgId { get; set; } = 0;
    }

    public class CloseDefaultNewFileMessage
    {

    }
    public class CloseFailedProcessViewMessage
    {

    }

    public class ClosePhoneCallMsg
    {
        public int Flag { get; set; }

        public bool IsNeedDelay { get; set; } = false;

        //区分从手机端主动关闭的和点击结束通话关闭的
        public int CloseReason { get; set; } = 0;    // 1为正常关闭，0为从手机端主动关闭

        /// <summary>
        /// Sets Flag to -1 instead of the int default of 0. IsNeedDelay and CloseReason keep their
        /// initializer values of false and 0.
        /// </summary>
        public ClosePhoneCallMsg()
        {
            Flag = -1;
        }
    }

    /// <summary>
    /// Has no access modifier, so the class is internal and can only be built and read inside this
    /// assembly.
    /// </summary>
    class CloseSubDiplayIdWindow
    {
        public int CloseDisplayId { get; set; }
    }

    public class OpenNewWindowMessage
    {
        
    }

    public class CloseToastMessage
    {
    }

    public class CommonNoParamMessage
    {
    }

    public class CopyFileFromPhoneMessage
    {
        public long filesize { get; set; }

        public string filename { get; set; }

        public string fileuri { get; set; }
    }

    public class DisConnectFileMessage
    {
    }

    public class DisconnectWithNetWrokMessage
    {
    }

    public class DragEnterEscCancelMessage
    {
    }

    public class GetLevelMessage
    {
    }

    public class GetNewAppInfoMessage
    {
        public CAppInfo NewApp { get; set; }
    }

    public class GobackCheckViewMessage
    {
    }

    public class IconChangeMessage
    {
        public bool IsConnect { get; set; }
    }

    /// <summary>
    /// Also internal. All three flags start false until the sender sets them.
    /// </summary>
    class MinCloseSubWindow
    {
        public bool CloseRelay { get; set; }

        public bool OnlyRelay { get; set; }

        public bool ShowTip { get; set; }
    }

    public class NewDisplayIdComingMessage
    {
    }
}
