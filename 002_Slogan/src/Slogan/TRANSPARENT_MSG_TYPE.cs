namespace Slogan
{
    /// <summary>
    /// Kind of a message that the native bridge passes through to the phone unchanged (the type
    /// byte of LoadDll.WebSocketSendMessage).
    /// </summary>
    public enum TRANSPARENT_MSG_TYPE : byte
    {
        /// <summary>
        /// From the client to the phone's app.
        /// </summary>
        TRANSPARENT_MSG_APP_TO_APP
    }
}
