namespace Slogan.Entity.ConMessage
{
    /// <summary>
    /// The pairing QR code's content (JSON) once the library has built it, or the error code
    /// when it could not.
    /// </summary>
    public class QcodeConnInfoMessage
    {
        public string QcodeInfo { get; set; }

        public string ErrorCode { get; set; }
    }
}
