namespace Slogan.View.Dialog
{
    /// <summary>
    /// Sent by ShowPhoneInfoUserCtrl when it loads: whether the phone info is to be saved
    /// (Global.IsSavaPhoneInfo).
    /// </summary>
    public class SaveConMessage
    {
        public bool Issave { get; set; }
    }
}
