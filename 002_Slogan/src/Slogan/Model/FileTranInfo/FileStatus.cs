namespace Slogan.Model.FileTranInfo
{
    /// <summary>
    /// Progress of a file being written to the phone (FiletransMessage): Status 0 while it goes
    /// on, 2 when the channel is busy (see FileTran.FileStatus), and the bytes written so far.
    /// </summary>
    public class FileStatus
    {
        public int Status { get; set; }

        public long Length { get; set; }
    }
}
