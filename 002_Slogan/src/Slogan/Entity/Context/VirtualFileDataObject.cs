using System.Collections.Generic;
using System.IO;

namespace Slogan.Entity.Context
{
    /// <summary>
    /// Builds the drag data of files that are on this PC: each file is offered by name and size
    /// and its bytes are read from the disk when the drop target asks for them.
    /// </summary>
    public static class VirtualFileDataObject
    {
        public static TempFileDataLanbetecObject CreateFileDataObject(string[] fileNames)
        {
            TempFileDataLanbetecObject dataObject = new TempFileDataLanbetecObject(null, null);
            List<TempFileDataLanbetecObject.FileDescriptor> files = new List<TempFileDataLanbetecObject.FileDescriptor>();
            foreach (string fileName in fileNames)
            {
                string path = fileName;
                files.Add(new TempFileDataLanbetecObject.FileDescriptor
                {
                    Name = Path.GetFileName(path),
                    Length = File.Exists(path) ? new FileInfo(path).Length : 0,
                    StreamContents = (stream, result) =>
                    {
                        using (FileStream source = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        {
                            source.CopyTo(stream);
                        }
                    }
                });
            }
            dataObject.SetData(files);
            return dataObject;
        }
    }
}
