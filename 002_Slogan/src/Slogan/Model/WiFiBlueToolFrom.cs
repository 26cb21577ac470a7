namespace Slogan
{
    /// <summary>
    /// Who asks, through WiFiBlueToolMessage, to turn Wi-Fi and Bluetooth on.
    /// </summary>
    public enum WiFiBlueToolFrom
    {
        QrCode,
        OShare
    }
}
