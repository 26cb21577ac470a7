/*
 * Hands files, file lists or text to an OLE drag-and-drop from WPF code. Each SetData overload
 * registers one Entry per clipboard format: either a factory for a global memory block, or one for
 * a stream. DoDragDrop runs the OLE drag loop with a DropSource, and the drop target then pulls
 * data through the IDataObject members: Find matches its request, and GetData calls the entry's
 * factory. File contents are written into delete-on-close temporary files tracked in openStreams,
 * which are disposed either right after a synchronous drop or at EndOperation of an asynchronous
 * one. The started and inOperation flags make sure startAction and endAction run once per
 * transfer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using ComIDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace Slogan.Entity
{
    /// <summary>
    /// The data of a drag out of the cast window: files that exist only on the phone. The drop
    /// target gets their names and sizes at once (FileGroupDescriptorW) and each file's bytes
    /// only when it asks for them (FileContents): then FileDescriptor.StreamContents fills a
    /// temporary stream, e.g. by reading the file from the phone. A target that supports
    /// asynchronous transfer (Explorer) asks on its own thread; startAction and endAction run
    /// when it starts and ends that transfer.
    /// </summary>
    public class TempFileDataLanbetecObject : ComIDataObject, TempFileDataLanbetecObject.IAsyncOperation
    {
        /// <summary>
        /// One file of the drag. StreamContents writes the file into the stream it is given; it
        /// sets the ActionResult's ActionCode to a Windows error code (1223 when cancelled) when
        /// the file could not be had.
        /// </summary>
        public class FileDescriptor
        {
            /// <summary>
            /// The name written into the descriptor; at most 259 characters are kept so the fixed
            /// 260-character field stays null-terminated.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Size in bytes reported to the target before any content exists, split into high and
            /// low 32-bit halves in the descriptor.
            /// </summary>
            public long Length { get; set; }

            public Action<Stream, ActionResult> StreamContents { get; set; }
        }

        /// <summary>
        /// Logs failures and cancellations while a file's contents are produced.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(TempFileDataLanbetecObject));

        private const string CFSTR_FILEDESCRIPTORW = "FileGroupDescriptorW";
        private const string CFSTR_FILECONTENTS = "FileContents";
        /// <summary>
        /// FD_FILESIZE tells the target the size fields are valid; FD_PROGRESSUI asks it to show a
        /// progress dialog.
        /// </summary>
        private const int FD_FILESIZE = 0x40;
        private const int FD_PROGRESSUI = 0x4000;
        private const int DV_E_FORMATETC = unchecked((int)0x80040064);
        private const int DV_E_TYMED = unchecked((int)0x80040069);
        private const int DV_E_LINDEX = unchecked((int)0x80040068);
        private const int OLE_E_ADVISENOTSUPPORTED = unchecked((int)0x80040003);
        private const int DATA_S_SAMEFORMATETC = 0x00040130;
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int S_OK = 0;

        /// <summary>
        /// One offered format: exactly one of the two factories is set, and each receives the
        /// lindex of the request.
        /// </summary>
        private class Entry
        {
            public FORMATETC Format;
            public Func<int, IntPtr> GetHGlobal;
            public Func<int, IStream> GetStream;
        }

        /// <summary>
        /// At most one entry per clipboard format id, since Add removes an earlier one with the
        /// same id.
        /// </summary>
        private readonly List<Entry> entries = new List<Entry>();
        /// <summary>
        /// Temporary streams handed to the target. They can be added on the target's thread and
        /// cleared on another, hence the lock around each use.
        /// </summary>
        private readonly List<Stream> openStreams = new List<Stream>();
        private readonly Action<TempFileDataLanbetecObject> startAction;
        private readonly Action<TempFileDataLanbetecObject> endAction;
        // The object can be read on the target's thread; a target that does so calls
        // StartOperation/EndOperation around the transfer.
        private bool asyncMode = true;
        private bool inOperation;
        /// <summary>
        /// True once startAction has run for the current transfer, so that it is not invoked a
        /// second time and endAction runs only after it.
        /// </summary>
        private bool started;

        public TempFileDataLanbetecObject(Action<TempFileDataLanbetecObject> startAction, Action<TempFileDataLanbetecObject> endAction)
        {
            this.startAction = startAction;
            this.endAction = endAction;
        }

        /// <summary>
        /// The virtual files of the drag.
        /// </summary>
        public void SetData(IEnumerable<FileDescriptor> fileDescriptors)
        {
            // Copied so that later changes to the caller's sequence cannot change the indices the
            // target asks for.
            List<FileDescriptor> files = new List<FileDescriptor>(fileDescriptors);
            // The descriptor block is rebuilt on every request, because the receiver frees each
            // block it is given.
            Add(CFSTR_FILEDESCRIPTORW, TYMED.TYMED_HGLOBAL, index => ToHGlobal(FileGroupDescriptor(files)), null);
            Add(CFSTR_FILECONTENTS, TYMED.TYMED_ISTREAM, null, index => FileContents(files, index));
        }

        /// <summary>
        /// Data of a clipboard format given by its id, handed out as it is.
        /// </summary>
        public void SetData(short dataFormat, byte[] data)
        {
            // Cloned so that later changes to the caller's array do not alter what the target
            // receives.
            byte[] copy = (byte[])data.Clone();
            Add(DataFormats.GetDataFormat(dataFormat).Name, TYMED.TYMED_HGLOBAL, index => ToHGlobal(copy), null);
        }

        /// <summary>
        /// Data of a named format: a file list (DataFormats.FileDrop, string[]); anything else is
        /// offered as text.
        /// </summary>
        public void SetData(string dataFormat, bool autoConvert, object data)
        {
            byte[] bytes;
            if (dataFormat == DataFormats.FileDrop)
            {
                bytes = DropFiles((string[])data);
            }
            else
            {
                bytes = Encoding.Unicode.GetBytes(Convert.ToString(data) + "\0");
                // Any other format name is replaced by UnicodeText, and the text is made
                // null-terminated UTF-16.
                dataFormat = DataFormats.UnicodeText;
            }
            Add(dataFormat, TYMED.TYMED_HGLOBAL, index => ToHGlobal(bytes), null);
        }

        /// <summary>
        /// Drags the data until it is dropped or cancelled and returns the effect the target
        /// chose. With an asynchronous target the files may still be read after this returns.
        /// </summary>
        public static DragDropEffects DoDragDrop(DependencyObject dragSource, TempFileDataLanbetecObject dataObject, DragDropEffects allowedEffects)
        {
            int effect;
            // A thread made for the drag has no OLE yet; on the UI thread this only counts up.
            int init = NativeMethods.OleInitialize(IntPtr.Zero);
            try
            {
                // Blocks until the user drops or cancels; the target pulls data through the
                // IDataObject members while this runs.
                int hr = NativeMethods.DoDragDrop(dataObject, new DropSource(), (int)allowedEffects, out effect);
                if (hr < 0)
                {
                    Marshal.ThrowExceptionForHR(hr);
                }
            }
            finally
            {
                if (init >= 0)
                {
                    NativeMethods.OleUninitialize();
                }
            }
            // When the target has started an asynchronous operation, the streams stay open until
            // its EndOperation call.
            if (!dataObject.inOperation)
            {
                // Nothing reads the files after a synchronous drop.
                dataObject.CloseStreams();
                if (dataObject.started)
                {
                    dataObject.started = false;
                    dataObject.endAction?.Invoke(dataObject);
                }
            }
            return (DragDropEffects)effect;
        }

        private void Add(string format, TYMED tymed, Func<int, IntPtr> getHGlobal, Func<int, IStream> getStream)
        {
            // DataFormats.GetDataFormat returns the id of a known name or registers the name as a
            // new format. lindex -1 stands for all the data, not one item.
            FORMATETC formatEtc = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat(format).Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = tymed
            };
            // Registering a format again replaces its earlier data.
            entries.RemoveAll(e => e.Format.cfFormat == formatEtc.cfFormat);
            entries.Add(new Entry { Format = formatEtc, GetHGlobal = getHGlobal, GetStream = getStream });
        }

        /// <summary>
        /// Only the format id and the medium are compared; aspect and lindex are not checked.
        /// </summary>
        private Entry Find(ref FORMATETC format, out int hr)
        {
            foreach (Entry entry in entries)
            {
                if (entry.Format.cfFormat != format.cfFormat)
                {
                    continue;
                }
                // The medium field is a bit mask. For example, a request for FileContents with
                // only TYMED_HGLOBAL matches the id but not TYMED_ISTREAM, so it gets DV_E_TYMED
                // instead of DV_E_FORMATETC.
                if ((entry.Format.tymed & format.tymed) == 0)
                {
                    hr = DV_E_TYMED;
                    return null;
                }
                hr = S_OK;
                return entry;
            }
            hr = DV_E_FORMATETC;
            return null;
        }

        private static byte[] FileGroupDescriptor(List<FileDescriptor> files)
        {
            // FILEGROUPDESCRIPTORW: the count, then one 592-byte FILEDESCRIPTORW per file.
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                writer.Write(files.Count);
                foreach (FileDescriptor file in files)
                {
                    writer.Write(FD_FILESIZE | FD_PROGRESSUI);
                    // Zeroed fields between the flags and the size: clsid (16), sizel (8), pointl
                    // (8), attributes (4) and three FILETIMEs (24), so the file's whole record is
                    // 4+60+8+520 = 592 bytes.
                    writer.Write(new byte[16 + 8 + 8 + 4 + 8 + 8 + 8]);
                    // High half first. For example, 5,000,000,000 bytes gives high 1 and low
                    // 0x2A05F200.
                    writer.Write((uint)(file.Length >> 32));
                    writer.Write((uint)(file.Length & 0xFFFFFFFF));
                    char[] name = new char[260];
                    string fileName = file.Name ?? string.Empty;
                    fileName.CopyTo(0, name, 0, Math.Min(fileName.Length, 259));
                    writer.Write(Encoding.Unicode.GetBytes(name));
                }
                writer.Flush();
                return ms.ToArray();
            }
        }

        private static byte[] DropFiles(string[] paths)
        {
            // DROPFILES (offset of the names, point, non-client flag, wide flag), then the
            // names, each ended by a null and the list by one more.
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                // Header total is 4+8+4+4 = 20 bytes, so pFiles is 20; the trailing 1 sets fWide
                // for UTF-16 names. For example, ["a"] yields 20 + 4 + 2 = 26 bytes.
                writer.Write(20);
                writer.Write(0L);
                writer.Write(0);
                writer.Write(1);
                foreach (string path in paths)
                {
                    writer.Write(Encoding.Unicode.GetBytes(path + "\0"));
                }
                // The extra UTF-16 null that ends the list.
                writer.Write((short)0);
                writer.Flush();
                return ms.ToArray();
            }
        }

        private IStream FileContents(List<FileDescriptor> files, int index)
        {
            // The target's lindex selects the file by its position in the descriptor list.
            if (index < 0 || index >= files.Count)
            {
                throw new COMException("no such file", DV_E_LINDEX);
            }
            if (!started)
            {
                // A target that reads synchronously starts the transfer with its first request.
                started = true;
                startAction?.Invoke(this);
            }
            FileDescriptor file = files[index];
            // GetTempFileName creates an empty file, which FileMode.Create reopens. DeleteOnClose
            // removes it again once the stream is disposed, whether on failure below or in
            // CloseStreams.
            string tempPath = Path.GetTempFileName();
            FileStream stream = new FileStream(tempPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            lock (openStreams)
            {
                openStreams.Add(stream);
            }
            ActionResult result = new ActionResult();
            try
            {
                // A missing StreamContents leaves an empty stream with code 0, so an empty file is
                // delivered.
                file.StreamContents?.Invoke(stream, result);
            }
            catch (Exception ex)
            {
                log.Error("FileContents " + file.Name + ": " + ex);
                if (result.ActionCode == 0)
                {
                    // A thrown exception counts as a cancellation (1223) unless the callback
                    // already set its own code.
                    result.ActionCode = 1223;
                }
            }
            if (result.ActionCode != 0)
            {
                log.Debug("FileContents " + file.Name + " failed: " + result.ActionCode);
                stream.Dispose();
                // Turns the Windows error code into an HRESULT by putting its low 16 bits under
                // 0x80070000. For example, 1223 (0x4C7) becomes 0x800704C7.
                throw new COMException(file.Name, unchecked((int)(0x80070000 | (uint)(result.ActionCode & 0xFFFF))));
            }
            // Rewound so that the target reads from the start of the content that was just
            // written.
            stream.Position = 0;
            return new ComStream(stream);
        }

        private void CloseStreams()
        {
            lock (openStreams)
            {
                foreach (Stream stream in openStreams)
                {
                    try
                    {
                        // A failure to close one stream must not keep the others from being
                        // disposed and their temp files deleted.
                        stream.Dispose();
                    }
                    catch
                    {
                    }
                }
                openStreams.Clear();
            }
        }

        private static IntPtr ToHGlobal(byte[] data)
        {
            // At least one byte is allocated, so an empty array still yields a block that can be
            // locked. GHND zero-fills it.
            IntPtr handle = NativeMethods.GlobalAlloc(NativeMethods.GHND, (UIntPtr)(uint)Math.Max(data.Length, 1));
            if (handle == IntPtr.Zero)
            {
                throw new OutOfMemoryException();
            }
            IntPtr pointer = NativeMethods.GlobalLock(handle);
            Marshal.Copy(data, 0, pointer, data.Length);
            NativeMethods.GlobalUnlock(handle);
            return handle;
        }

        #region IDataObject

        void ComIDataObject.GetData(ref FORMATETC format, out STGMEDIUM medium)
        {
            medium = new STGMEDIUM();
            int hr;
            Entry entry = Find(ref format, out hr);
            if (entry == null)
            {
                // Throws here, so a null entry never reaches the code below.
                Marshal.ThrowExceptionForHR(hr);
            }
            if (entry.GetStream != null)
            {
                IStream stream = entry.GetStream(format.lindex);
                medium.tymed = TYMED.TYMED_ISTREAM;
                // The target receives an IStream interface pointer that it releases when it is
                // done.
                medium.unionmember = Marshal.GetComInterfaceForObject(stream, typeof(IStream));
            }
            else
            {
                medium.tymed = TYMED.TYMED_HGLOBAL;
                medium.unionmember = entry.GetHGlobal(format.lindex);
            }
            // With no release object, the receiver frees the medium itself, which is why each
            // request gets fresh memory or a fresh stream.
            medium.pUnkForRelease = null;
        }

        void ComIDataObject.GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
        {
            Marshal.ThrowExceptionForHR(E_NOTIMPL);
        }

        int ComIDataObject.QueryGetData(ref FORMATETC format)
        {
            int hr;
            Find(ref format, out hr);
            return hr;
        }

        int ComIDataObject.GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut)
        {
            formatOut = formatIn;
            formatOut.ptd = IntPtr.Zero;
            // Reports that the canonical form is the request itself, with the device data cleared.
            return DATA_S_SAMEFORMATETC;
        }

        void ComIDataObject.SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release)
        {
            // The target's notes back to the source (performed effect...) are not needed.
            Marshal.ThrowExceptionForHR(E_NOTIMPL);
        }

        IEnumFORMATETC ComIDataObject.EnumFormatEtc(DATADIR direction)
        {
            if (direction != DATADIR.DATADIR_GET)
            {
                Marshal.ThrowExceptionForHR(E_NOTIMPL);
            }
            // A snapshot of the formats at the moment of the call, in the order they were
            // registered.
            FORMATETC[] formats = entries.ConvertAll(e => e.Format).ToArray();
            IEnumFORMATETC enumerator;
            Marshal.ThrowExceptionForHR(NativeMethods.SHCreateStdEnumFmtEtc((uint)formats.Length, formats, out enumerator));
            return enumerator;
        }

        int ComIDataObject.DAdvise(ref FORMATETC format, ADVF advf, IAdviseSink adviseSink, out int connection)
        {
            connection = 0;
            // No change notifications are offered; the data is produced only on request.
            return OLE_E_ADVISENOTSUPPORTED;
        }

        void ComIDataObject.DUnadvise(int connection)
        {
            Marshal.ThrowExceptionForHR(OLE_E_ADVISENOTSUPPORTED);
        }

        int ComIDataObject.EnumDAdvise(out IEnumSTATDATA enumAdvise)
        {
            enumAdvise = null;
            return OLE_E_ADVISENOTSUPPORTED;
        }

        #endregion

        #region IAsyncOperation

        /// <summary>
        /// IDataObjectAsyncCapability: lets the drop target read the files on its own thread.
        /// </summary>
        [ComImport]
        [Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAsyncOperation
        {
            void SetAsyncMode([In] int fDoOpAsync);
            void GetAsyncMode([Out] out int pfIsOpAsync);
            void StartOperation([In] IBindCtx pbcReserved);
            void InOperation([Out] out int pfInAsyncOp);
            void EndOperation([In] int hResult, [In] IBindCtx pbcReserved, [In] uint dwEffects);
        }

        void IAsyncOperation.SetAsyncMode(int fDoOpAsync)
        {
            // asyncMode starts true, so GetAsyncMode invites the target to transfer on its own
            // thread until it sets the mode otherwise.
            asyncMode = fDoOpAsync != 0;
        }

        void IAsyncOperation.GetAsyncMode(out int pfIsOpAsync)
        {
            pfIsOpAsync = asyncMode ? 1 : 0;
        }

        void IAsyncOperation.StartOperation(IBindCtx pbcReserved)
        {
            // Setting started here keeps a later FileContents request from running startAction
            // again.
            inOperation = true;
            started = true;
            startAction?.Invoke(this);
        }

        void IAsyncOperation.InOperation(out int pfInAsyncOp)
        {
            pfInAsyncOp = inOperation ? 1 : 0;
        }

        void IAsyncOperation.EndOperation(int hResult, IBindCtx pbcReserved, uint dwEffects)
        {
            inOperation = false;
            started = false;
            // Disposing the streams deletes their temporary files before endAction runs.
            CloseStreams();
            endAction?.Invoke(this);
        }

        #endregion

        /// <summary>
        /// The drag source of DoDragDrop: drops when the left button is let go, cancels on Esc.
        /// </summary>
        private class DropSource : NativeMethods.IDropSource
        {
            private const int DRAGDROP_S_DROP = 0x00040100;
            private const int DRAGDROP_S_CANCEL = 0x00040101;
            private const int DRAGDROP_S_USEDEFAULTCURSORS = 0x00040102;
            private const int MK_LBUTTON = 0x0001;

            public int QueryContinueDrag(int fEscapePressed, int grfKeyState)
            {
                // Esc is checked first, so pressing it cancels even while the button is still
                // held.
                if (fEscapePressed != 0)
                {
                    return DRAGDROP_S_CANCEL;
                }
                // For example, grfKeyState 0 means the left button has been released, so the data
                // is dropped at the cursor.
                if ((grfKeyState & MK_LBUTTON) == 0)
                {
                    return DRAGDROP_S_DROP;
                }
                return S_OK;
            }

            public int GiveFeedback(int dwEffect)
            {
                // Lets OLE show its standard cursor for each effect.
                return DRAGDROP_S_USEDEFAULTCURSORS;
            }
        }

        /// <summary>
        /// A stream handed to the drop target (IStream over a .NET stream).
        /// </summary>
        private class ComStream : IStream
        {
            private readonly Stream stream;

            public ComStream(Stream stream)
            {
                this.stream = stream;
            }

            public void Read(byte[] pv, int cb, IntPtr pcbRead)
            {
                // Reads at most cb bytes into the start of pv and reports how many actually
                // arrived, which is 0 at the end.
                int read = stream.Read(pv, 0, cb);
                if (pcbRead != IntPtr.Zero)
                {
                    Marshal.WriteInt32(pcbRead, read);
                }
            }

            public void Write(byte[] pv, int cb, IntPtr pcbWritten)
            {
                stream.Write(pv, 0, cb);
                if (pcbWritten != IntPtr.Zero)
                {
                    // Reports the whole cb as written, because Stream.Write either writes all of
                    // it or throws.
                    Marshal.WriteInt32(pcbWritten, cb);
                }
            }

            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
            {
                // STREAM_SEEK_SET, CUR and END (0, 1, 2) have the same values as SeekOrigin.Begin,
                // Current and End, so the cast maps them directly.
                long position = stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
                if (plibNewPosition != IntPtr.Zero)
                {
                    Marshal.WriteInt64(plibNewPosition, position);
                }
            }

            public void SetSize(long libNewSize)
            {
                stream.SetLength(libNewSize);
            }

            public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
            {
                byte[] buffer = new byte[81920];
                long total = 0;
                // Copies in 80 KB chunks until cb bytes have been copied or the source runs out,
                // so the reported count can be smaller than cb.
                while (total < cb)
                {
                    int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, cb - total));
                    if (read <= 0)
                    {
                        break;
                    }
                    pstm.Write(buffer, read, IntPtr.Zero);
                    total += read;
                }
                if (pcbRead != IntPtr.Zero)
                {
                    Marshal.WriteInt64(pcbRead, total);
                }
                if (pcbWritten != IntPtr.Zero)
                {
                    Marshal.WriteInt64(pcbWritten, total);
                }
            }

            public void Commit(int grfCommitFlags)
            {
                stream.Flush();
            }

            public void Revert()
            {
                Marshal.ThrowExceptionForHR(E_NOTIMPL);
            }

            public void LockRegion(long libOffset, long cb, int dwLockType)
            {
                Marshal.ThrowExceptionForHR(E_NOTIMPL);
            }

            public void UnlockRegion(long libOffset, long cb, int dwLockType)
            {
                Marshal.ThrowExceptionForHR(E_NOTIMPL);
            }

            public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
            {
                // Type 2 is STGTY_STREAM. Only the size is filled, which lets the target learn the
                // length of the content.
                pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG
                {
                    type = 2,
                    cbSize = stream.Length
                };
            }

            public void Clone(out IStream ppstm)
            {
                ppstm = null;
                Marshal.ThrowExceptionForHR(E_NOTIMPL);
            }
        }

        private static class NativeMethods
        {
            /// <summary>
            /// GMEM_MOVEABLE (0x2) combined with GMEM_ZEROINIT (0x40).
            /// </summary>
            public const uint GHND = 0x0042;

            [ComImport]
            [Guid("00000121-0000-0000-C000-000000000046")]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            public interface IDropSource
            {
                /// <summary>
                /// PreserveSig keeps success codes such as DRAGDROP_S_DROP as return values for OLE
                /// instead of having them treated as errors.
                /// </summary>
                [PreserveSig]
                int QueryContinueDrag(int fEscapePressed, int grfKeyState);

                [PreserveSig]
                int GiveFeedback(int dwEffect);
            }

            [DllImport("ole32.dll")]
            public static extern int OleInitialize(IntPtr pvReserved);

            [DllImport("ole32.dll")]
            public static extern void OleUninitialize();

            [DllImport("ole32.dll")]
            public static extern int DoDragDrop(ComIDataObject pDataObj, IDropSource pDropSource, int dwOKEffects, out int pdwEffect);

            /// <summary>
            /// Builds a standard enumerator over a copy of the given formats; EnumFormatEtc throws
            /// on a failing result.
            /// </summary>
            [DllImport("shell32.dll")]
            public static extern int SHCreateStdEnumFmtEtc(uint cfmt, [MarshalAs(UnmanagedType.LPArray)] FORMATETC[] afmt, out IEnumFORMATETC ppenumFormatEtc);

            [DllImport("kernel32.dll")]
            public static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

            [DllImport("kernel32.dll")]
            public static extern IntPtr GlobalLock(IntPtr hMem);

            [DllImport("kernel32.dll")]
            public static extern bool GlobalUnlock(IntPtr hMem);
        }
    }
}
