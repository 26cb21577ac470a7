namespace Slogan.View.MaskWindows
{
    /// <summary>
    /// Which mask a mask message is about; also sent alone (token "CloseMaskWin") to close it.
    /// </summary>
    public enum MaskType
    {
        All,
        PhoneCallPrivacy
    }
}
