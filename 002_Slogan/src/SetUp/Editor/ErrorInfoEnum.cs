namespace SetUp.Editor
{
    /// <summary>
    /// Error codes a ShowQuestionCheck carries to the connection check page. ErrorInfo is a bit
    /// set there, so each code is its own bit.
    /// </summary>
    public static class ErrorInfoEnum
    {
        public const int FILE_TRANS_RECV = 1;
        public const int FILE_TRANS_SEND = 2;
        public const int FILE_TRANS_DISK_PERMISSION = 4;
        public const int OSTALKCLOSEP2P = 8;
    }
}
