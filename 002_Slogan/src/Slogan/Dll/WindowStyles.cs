namespace Win32ControlInWpfWindow
{
    /// <summary>
    /// Window styles (WS_*) of the child windows the client creates to host native video.
    /// </summary>
    [System.Flags]
    public enum WindowStyles : uint
    {
        WS_VISIBLE = 0x10000000,
        WS_CHILD = 0x40000000
    }
}
