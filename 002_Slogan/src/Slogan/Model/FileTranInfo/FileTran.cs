/*
 * Constants and marshalling structures for file transfer. It defines two buffer sizes, command
 * codes grouped in thousands by their names (1000s for preview and send to the PC, 2000s for send
 * to the phone, 3000s for play on the PC), a status enum, and structs for file data, file info,
 * results and progress. The structs use sequential layout, so their fields keep their declared
 * order when marshalled to unmanaged memory.
 */
using System.IO;
using System.Runtime.InteropServices;

using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Slogan.Model.FileTranInfo
{
    public class FileTran
    {
        /// <summary>
        /// 512 * 1024 = 524288 bytes and 400 * 1024 = 409600 bytes.
        /// </summary>
        public const int BufferSize512KB = 512*1024;
        public const int BufferSize400KB = 400*1024;

        /// <summary>
        /// These codes are static fields rather than const, so they cannot be used as case labels
        /// in a switch.
        /// </summary>
        public static int PLAY_FILE_ON_PC = 3001 ;
        public static int PLAY_FILE_ON_PC_CANCLE = 3002 ;
        public static int PLAY_FILE_ON_PC_DONE = 3003 ;

        public static int SEND_FILE_TO_PHONE = 2001;
        public static int SEND_FILE_TO_PHONE_CANCLE = 2002;
        public static int SEND_FILE_TO_PHONE_DONE = 2003;

        public static int SEND_FILE_PREVIEW_TO_PC = 1001;
        public static int SEND_FILE_PREVIEW_TO_PC_DONE = 1002;
        public static int SEND_FILE_PREVIEW_TO_PC_FAIL = 1003;
        public static int SEND_FILE_TO_PC = 1004;
        public static int SEND_FILE_TO_PC_CANCLE = 1005;
        public static int SEND_FILE_TO_PC_DONE = 1006;


        #region redef struct

        [StructLayout(LayoutKind.Sequential,CharSet =CharSet.Unicode)]
        public struct FileDataRedef
        {
            /// <summary>
            /// The explicit LPStr overrides the struct's CharSet.Unicode, so this string is
            /// marshalled as a single-byte ANSI string. The same applies to the other LPStr fields
            /// below.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string info;

            public long length; //number of vaild bytes in the buffer.

            /// <summary>
            /// Marshalled inline as a fixed block of 400 bytes. The length field, not the array
            /// size, tells how many of those bytes are valid.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)]
            public byte[] buffer;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FileInfoRedef
        {
            /**
             * /The full path of the file
         */
            [MarshalAs(UnmanagedType.LPStr)]
            public string filepath;
            /**
         * /File length
         */
            public long len; //len(bytes)

            /**
             * Block, permission description
             */
            public long flags;

            /**
             * Channel Resource Locator
             */
            [MarshalAs(UnmanagedType.LPStr)]
            public string uri;

            /**
             * Reserved parameters
             */
            public Dictionary<string, string> extras;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FileResultRedef
        {
            /**
         * Status
         */
            [MarshalAs(UnmanagedType.SysInt)]
            public int status;

            /**
         * Description
         */
            [MarshalAs(UnmanagedType.LPStr)]
            public string info;

           
            /**
             * The file corresponding to the current status
             */
            [MarshalAs(UnmanagedType.LPStr)]
            public string file;
        }

        /**
     *file status
     */
        public enum FileStatus
        {
            success = 0, // 成功
            failed = 1,// 失败
            busy = 2,// 文件正在传输
            exception = 3 // 执行异常
        }

        /**
   * File status, support transmission progress and transmission status
   */
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FileStatusRedef
        {
            [MarshalAs(UnmanagedType.SysInt)]
            public int status;

            /**
             * Transferred size, unit byte.
             */
            public long length;

        }
        #endregion
    }
}
