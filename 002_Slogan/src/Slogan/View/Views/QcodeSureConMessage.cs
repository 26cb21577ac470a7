namespace Slogan.View.Views
{
    /// <summary>
    /// The message of the QR-code confirm screen (QcodeSureConUserCtrl), which drops its
    /// registrations for it when unloaded.
    /// </summary>
    public class QcodeSureConMessage
    {
    }
}
