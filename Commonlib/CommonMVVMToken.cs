namespace Commonlib
{
    /// <summary>
    /// Tokens of the client's messages that carry no data (CommonNoParamMessage).
    /// </summary>
    public static class CommonMVVMToken
    {
        /// <summary>
        /// Ends the Office helper process (owork) that the home window started.
        /// </summary>
        public const string KillOworkProcess = "KillOworkProcess";

        /// <summary>
        /// Restarts the phone's file access (DFM) of the mirroring window.
        /// </summary>
        public const string InitDFM = "InitDFM";
    }
}
