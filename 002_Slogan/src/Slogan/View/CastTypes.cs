namespace Slogan.View
{
    /// <summary>
    /// Edge-hide states of a cast window (hideType); 1, 2 and 3 are the top, left and right edges.
    /// </summary>
    public static class HideType
    {
        public const int None = 0;
        /// <summary>
        /// Not hidden at any edge, the same as None.
        /// </summary>
        public const int hideNo = 0;
    }

    /// <summary>
    /// ConnectOkMessage.ConType of a connection whose P2P channel is up.
    /// </summary>
    public static class ConnectType
    {
        public const int P2P = 1;
    }

    /// <summary>
    /// Values of ConstDefine.OAFPairType: 0 is a phone joined without wireless pairing (by cable
    /// or broadcast).
    /// </summary>
    public static class OAFPairType
    {
        public const int NONE = 0;
        public const int UsbOnly = 0;
    }

    /// <summary>
    /// The first byte of a control packet sent to the phone (CommSynergy.PhoneControl); a touch
    /// event is 2.
    /// </summary>
    public enum control_type : byte
    {
        INJECT_KEYCODE = 0,
        INJECT_SCROLL_EVENT = 3
    }

    /// <summary>
    /// Rotation reported with a new cast's picture size, in degrees.
    /// </summary>
    public enum ASpectRatioTypeEnum
    {
        LandscapeLeft90 = 90,
        LandscapeRight270 = 270
    }
}
