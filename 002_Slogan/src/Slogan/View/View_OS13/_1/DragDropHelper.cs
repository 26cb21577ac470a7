using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// A screen point as the shell's drag-image helper takes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// The shell's IDropTargetHelper: draws the drag image of the files dragged over a drop
    /// target. Every drag event of the target is passed on to it.
    /// </summary>
    [ComImport]
    [Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropTargetHelper
    {
        void DragEnter([In] IntPtr hwndTarget, [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        void DragLeave();

        void DragOver([In] ref Win32Point pt, [In] int effect);

        void Drop([In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        void Show([In] bool show);
    }

    /// <summary>
    /// The shell's drag-drop helper object (CLSID_DragDropHelper), which implements
    /// IDropTargetHelper.
    /// </summary>
    [ComImport]
    [Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
    public class DragDropHelper
    {
    }
}
