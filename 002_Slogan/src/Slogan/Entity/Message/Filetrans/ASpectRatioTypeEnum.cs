namespace Slogan.Entity.Message.Filetrans
{
    /// <summary>
    /// The phone screen's rotation a new-cast size callback reports (nRet): the two landscape
    /// ones.
    /// </summary>
    public enum ASpectRatioTypeEnum
    {
        LandscapeLeft90 = 1,
        LandscapeRight270 = 3
    }
}
