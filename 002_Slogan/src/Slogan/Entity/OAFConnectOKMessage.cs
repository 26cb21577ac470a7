/*
 * Two flags, both false by default, saying whether notification and clipboard registration are
 * needed.
 */
namespace Slogan.Entity
{
    public class OAFConnectOKMessage
    {
        public bool IsNeedRegNotification { get; set; }

        public bool IsNeedRegClipBoard { get; set; }
    }
}
