namespace Commonlib
{
    /// <summary>
    /// Sizes of the mirroring window's frame, in pixels.
    /// </summary>
    public static class CommonUIConstDefine
    {
        /// <summary>
        /// Height of the status bar at the top of the window.
        /// </summary>
        public const int BAR_HEIGHT = 44;

        /// <summary>
        /// Width of the side control bar, the same as BAR_HEIGHT.
        /// </summary>
        public const int BAR_WIDTH = 44;
    }
}
