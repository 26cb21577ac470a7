namespace Slogan
{
    /// <summary>
    /// What a popup window notifies of; a phone call outranks the others while it is shown.
    /// </summary>
    public enum NotifyLevel
    {
        NONE,
        NORMAL,
        NEWFILE,
        PHONECALL
    }
}
