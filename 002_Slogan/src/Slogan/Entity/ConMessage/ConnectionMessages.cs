namespace Slogan.Entity.ConMessage
{
    /// <summary>
    /// The QR code the phone scans to connect (LoadDll's QR callback): its JSON, or null with
    /// the name of the error code when none could be made.
    /// </summary>
    public class QcodeConnInfoMessage
    {
        public string QcodeInfo { get; set; }

        public string ErrorCode { get; set; }
    }

    /// <summary>
    /// The user confirmed the connection from the QR code on the phone.
    /// </summary>
    public class QcodeSureConMessage
    {
    }

    /// <summary>
    /// Whether the phone's details are kept for the next connection.
    /// </summary>
    public class SaveConMessage
    {
        public bool Issave { get; set; }
    }
}
