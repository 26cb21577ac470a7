namespace Slogan.View.GlobalArrange
{
    /// <summary>
    /// The kind of a window that GlobalBaseWindow places among the other open ones.
    /// </summary>
    public enum ArrangeWindowType
    {
        MainWindow,
        CastWindow,
        MirrorWindow,
        TripleWindow
    }

    /// <summary>
    /// A window that GlobalBaseWindow places next to the other open windows when it loads.
    /// </summary>
    public interface IGlobalArrageWindow
    {
        ArrangeWindowType WindowType { get; }

        /// <summary>
        /// Whether the window counts as on screen for the placement of the others.
        /// </summary>
        bool IsVisible();
    }
}
