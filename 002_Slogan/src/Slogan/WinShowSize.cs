namespace Slogan
{
    /// <summary>
    /// How the mirrored phone screen is shown on the PC (ConstDefine.screenstate); UN until a
    /// mirroring window has set it.
    /// </summary>
    public enum WinShowSize
    {
        UN
    }
}
