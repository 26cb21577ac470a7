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
    /// Values of ConstDefine.OAFPairType (the phone's verStatus: 0 P2P, 1 Bluetooth, -1 not
    /// paired): with 0 the cast window uses the phone's link as it is and starts no P2P connect.
    /// </summary>
    public static class OAFPairType
    {
        public const int NONE = 0;
        public const int UsbOnly = 0;
    }
}
