using System;
using System.Runtime.InteropServices;

namespace Slogan.CommManager
{
    /// <summary>
    /// A command to the drag windows and helper processes, serialized to XML and sent with
    /// WM_COPYDATA: arg1 is the command code, arg2/arg3 its arguments.
    /// </summary>
    public class MessageArgs
    {
        public string arg1 { get; set; }

        public string arg2 { get; set; }

        public string arg3 { get; set; }

        public int type { get; set; }

        public int nu { get; set; }

        public string fN { get; set; }
    }

    /// <summary>
    /// A command to the drag mask with the area it covers (screen position and size, the heights
    /// of the title and bottom bars, MainView 1 for the main cast window).
    /// </summary>
    public class PosMessageArgs
    {
        public string arg1 { get; set; }

        public string arg2 { get; set; }

        public string arg3 { get; set; }

        public double top { get; set; }

        public double left { get; set; }

        public double width { get; set; }

        public double height { get; set; }

        public double header { get; set; }

        public double footer { get; set; }

        public int MainView { get; set; }
    }

    /// <summary>
    /// The WM_COPYDATA payload: dwData a tag, lpdata the text, cbData its length in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;

        public int cbData;

        [MarshalAs(UnmanagedType.LPStr)]
        public string lpdata;
    }

    /// <summary>
    /// Flags of the Windows calls made with these messages.
    /// </summary>
    public static class PInvoke
    {
        /// <summary>
        /// MoveFileEx: delete (or move) the file at the next restart.
        /// </summary>
        public const uint MOVEFILE_DELAY_UNTIL_REBOOT = 0x4;
    }
}
