namespace Slogan
{
    /// <summary>
    /// Which native callback a connection message comes from.
    /// </summary>
    public enum CallbackType
    {
        QrCode,
        OShare
    }
}
