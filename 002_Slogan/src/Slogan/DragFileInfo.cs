using System.IO;

namespace Slogan
{
    /// <summary>
    /// Holds one dragged file's name, total size, current size, target stream and result.
    /// </summary>
    public class DragFileInfo
    {
        public long fileSize { get; set; }
        public Stream TargetStream { get; set; }
        public string fileName { get; set; }
        public long currentSize { get; set; }

        public ActionResult CurrentActionReulst { get; set; }

    }
}
