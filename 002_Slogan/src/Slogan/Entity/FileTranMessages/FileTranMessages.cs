/*
 * Declares file-transfer message types that only hold data. The empty classes act as signals
 * identified by their type. The rest carry counts, progress, file names, session codes, screen
 * points or transfer records for a receiver to read. None of them validates input or keeps state
 * beyond its own fields.
 */
using Slogan.CommManager.JsonMedol;
using Slogan.Entity.Message;
using Slogan.Model.FileTranInfo;

namespace Slogan.Entity.FileTranMessages
{
    public class CanNewWinMessage
    {
        private bool isCanNewWin;



        public bool IsCanNewWin { get => isCanNewWin; set => isCanNewWin = value; }
    }

    public class FilesTranNumMessage
    {
        /// <summary>
        /// The file count is kept as a string here, unlike the int FileNum in
        /// NewFiletransProMessage, so a reader must parse it before doing arithmetic.
        /// </summary>
        private string fileNum;


        public string FileNum { get => fileNum; set => fileNum = value; }
    }

    public class NewFiletransCanalMessage
    {
    }

    public class NewFiletransCloseMessage
    {
    }

    public class NewFiletransCloseOtherMessage
    {
    }

    public class NewFiletransFailMessage
    {
    }

    public class RetopmostSetFialMessage
    {
    }

    public class NewFiletransFileMessage
    {
        private string filenames;

        public string Filenames { get => filenames; set => filenames = value; }
    }

    public class NewFiletransProMessage
    {
        /// <summary>
        /// Progress is a double with no clamping; any value, including a negative one, passes
        /// through unchanged.
        /// </summary>
        private double provalue;
        private int fileNum;

        public double Provalue { get => provalue; set => provalue = value; }
        public int FileNum { get => fileNum; set => fileNum = value; }
    }

    public class NewFiletransMessage
    {
        private string tile;
        private string filenames;

        public string Tile { get => tile; set => tile = value; }
        public string Filenames { get => filenames; set => filenames = value; }
    }


    /// <summary>
    /// Identifies the transfer by session code and carries the related FileOpenPcJson record;
    /// either may be null if the sender leaves it unset.
    /// </summary>
    public class FileCancleMessage
    {
        private string sessionCode;
        private FileOpenPcJson fOPJ;

        public string SessionCode { get => sessionCode; set => sessionCode = value; }
        public FileOpenPcJson FOPJ { get => fOPJ; set => fOPJ = value; }
    }

    public class FileCreateMessage
    {
        private FileResult fr;

        public FileResult Fr { get => fr; set => fr = value; }
    }

    /// <summary>
    /// Has no access modifier, so it is internal and usable only inside this assembly, unlike its
    /// public neighbours.
    /// </summary>
    class FileDoneMessage
    {
        private string sessionCode;

        public string SessionCode { get => sessionCode; set => sessionCode = value; }
    }

    public class FileDropdrawMessage
    {
    }

    public class FileFailMessage
    {
        public bool IsDisconnect { get; set; }
    }

    public class FileOpenMessage
    {
    }

    /// <summary>
    /// Both coordinates start at 0 while DisplayId starts at -1, so a reader can tell an unset
    /// display from display 0; declaring the field after the property does not change this.
    /// </summary>
    public class FileOpenPointMessage
    {
        private int _point_x;
        private int _point_y;

        public int point_x { get => _point_x; set => _point_x = value; }
        public int point_y { get => _point_y; set => _point_y = value; }
        public int DisplayId { get => _DisplayId; set => _DisplayId = value; }

        private int _DisplayId = -1;
    }

    public class FilePreviewMessage
    {
        private FileOpenPcJson fOPJ;

        public FileOpenPcJson FOPJ { get => fOPJ; set => fOPJ = value; }
    }

    public class FileTranDisMessage
    {
    }

    /// <summary>
    /// The backing field is named _FileStatus but holds a FileData record, exposed through the
    /// FileData property.
    /// </summary>
    public class FileTransferMessage
    {
        private FileData _FileStatus;
        /// <summary>
        /// 文件是否是从手机发送到PC
        /// </summary>
        private bool isPhonetoPC;


        /// <summary>
        /// 文件发送状态
        /// </summary>
        public FileData FileData { get => _FileStatus; set => _FileStatus = value; }
        /// <summary>
        /// 文件方向
        /// </summary>
        public bool IsPhonetoPC { get => isPhonetoPC; set => isPhonetoPC = value; }
    }

    public class GetPhoneWriteFileHomeMessage
    {
        /// <summary>
        /// Wraps a GetPhoneWriteFileMessage and is null until assigned.
        /// </summary>
        public GetPhoneWriteFileMessage FileInfo { get; set; }
    }

    public class GetPhoneWriteFileMessage
    {
        private FileData _FileStatus;
        /// <summary>
        /// 文件是否是从手机发送到PC
        /// </summary>
        private bool isPhonetoPC;


        /// <summary>
        /// 文件发送状态
        /// </summary>
        public FileData FileData { get => _FileStatus; set => _FileStatus = value; }
        /// <summary>
        /// 文件方向
        /// </summary>
        public bool IsPhonetoPC { get => isPhonetoPC; set => isPhonetoPC = value; }

        /// <summary>
        /// Stored as a long, so lengths past the int range fit; it starts at 0.
        /// </summary>
        public long ReceiveLen { get; set; }

        /// <summary>
        /// 是否拖放来的文件
        /// </summary>
        public bool IsDragFromPhone { get; set; }

        /// <summary>
        /// 是否传输完成
        /// </summary>
        public bool IsDone { get; set; }
    }
}
