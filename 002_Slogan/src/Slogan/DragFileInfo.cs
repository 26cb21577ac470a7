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

        /// <summary>
        /// One entry per file of a drag to the phone app: true while that file is being written.
        /// </summary>
        public bool[] CheckboxStates { get; set; }

        /// <summary>
        /// The number of files in the drag.
        /// </summary>
        public int PaNum { get; set; }

        public bool IsError { get; set; }

    }
}
