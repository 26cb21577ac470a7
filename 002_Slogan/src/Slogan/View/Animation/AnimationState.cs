namespace Slogan.View.Animation
{
    /// <summary>
    /// Progress of a window's close animation: not started, running, or done (the close then
    /// goes through).
    /// </summary>
    public enum AnimationState
    {
        Animate,
        Animating,
        Animated
    }
}
