namespace Slogan.CommManager.JsonMedol
{
    /// <summary>
    /// A file the phone writes to this PC: its name (Info), size, phone-side Uri, and the chunk
    /// just received. Flag 8 marks a file the PC opens once it has arrived.
    /// </summary>
    public class FileData
    {
        public long Length { get; set; }

        public string Info { get; set; }

        public string Uri { get; set; }

        public byte[] Buffer { get; set; }

        public int Flag { get; set; }
    }
}
