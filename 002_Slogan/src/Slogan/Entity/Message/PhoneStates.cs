namespace Slogan.Entity.Message
{
    /// <summary>
    /// The phone's ringing state in a PhoneCallMessage (the phone names it in its JSON); DEFAULT
    /// is the client's "none seen yet".
    /// </summary>
    public enum PhoneState
    {
        DEFAULT,
        IDLE,
        RINGING
    }

    /// <summary>
    /// The state of one call in a PhoneCallMessageV2 (the phone names it in its JSON).
    /// </summary>
    public enum PhoneCallState
    {
        IDLE,
        RINGING,
        CONNECTING,
        ACTIVE,
        ONHOLD,
        DISCONNECTING,
        DISCONNECTED
    }

    /// <summary>
    /// The outcome of a file transfer step: Status 0 is success, and File the file it concerns.
    /// </summary>
    public class FileResult
    {
        public static readonly FileResult Success = new FileResult { Status = 0 };

        public static readonly FileResult Fail = new FileResult { Status = 1 };

        public int Status { get; set; }

        public string File { get; set; }
    }

    /// <summary>
    /// The outcome of receiving a new file from the phone (NewFileOk).
    /// </summary>
    public enum NewFileResult
    {
        Success,
        Fail
    }
}
