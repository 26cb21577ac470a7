/*
 * String constants used as tokens, where each value is the same text as its constant's name.
 * Because they are const, their values are compiled into every caller, so changing a value means
 * those callers must be rebuilt to see it.
 */
namespace Slogan.Entity
{
    public class MsgTokens
    {
       public const string ShowDialogMsg = "ShowDialogMsg";
       public const string ShowNoticeMsg="ShowNoticeMsg";
       public const string CloseNoticeMsg="CloseNoticeMsg";
       public const string OpenLoginView="OpenLoginView";
       public const string HideUserInfo = "HideUserInfo";
       public const string UpdateUserInfo = "UpdateUserInfo";
       public const string UpdateUserHead = "UpdateUserHead";
       public const string RevAppRelayMsg = "RevAppRelayMsg";
       public const string StartMirror_131 ="StartMirror_131";
       public const string UpdateStartMirrorState ="UpdateStartMirrorState";
        public const string AppShutDown = "AppShutDown";
        
        public const string ShowWelcomePage = "ShowWelcomePage";

        public const string SwitchViewByAccountStateAfterConnected = "SwitchViewByAccountStateAfterConnected";

    }

}
