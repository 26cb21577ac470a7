namespace Slogan.Model
{
    /// <summary>
    /// Style of a phone notification in the display models. NotifyDataHelper casts the protobuf
    /// NotificationStyle to it, so each value is the number of that style in the schema.
    /// </summary>
    public enum NotificationStyleCRedef
    {
        DEFAULT = 0,
        BIG_PICTURE_STYLE = 1,
        BIG_TEXT_STYLE = 2,
        InboxStyle = 3,
        MESSAGING_STYLE = 5,
    }
}
