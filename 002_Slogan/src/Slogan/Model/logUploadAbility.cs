namespace Slogan.Model
{
    /// <summary>
    /// Whether the phone's logs may be uploaded (ConstDefine.logUploadAbility): the answer of the
    /// log service, 1 when it allows it.
    /// </summary>
    public enum logUploadAbility : short
    {
        DEVICE_SUPPORT_LOG_UPLOAD = 1
    }
}
