namespace ControlLib
{
    /// <summary>
    /// The first byte of a control packet sent to the phone, which tells its kind: a key
    /// (action, key code and meta state follow) or a scroll.
    /// </summary>
    public enum control_type : byte
    {
        INJECT_KEYCODE = 0,
        INJECT_SCROLL_EVENT = 3
    }
}
