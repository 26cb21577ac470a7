using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Slogan
{
    /// <summary>
    /// Raises ClipboardUpdate on the creating (UI) thread each time the clipboard's content
    /// changes, through a hidden message-only window registered as a clipboard format listener.
    /// </summary>
    public class ClipboardNotification
    {
        public event MethodInvoker ClipboardUpdate;

        private readonly ListenerWindow window;

        public ClipboardNotification()
        {
            window = new ListenerWindow(this);
        }

        private void OnClipboardUpdate()
        {
            ClipboardUpdate?.Invoke();
        }

        private class ListenerWindow : NativeWindow
        {
            private const int WM_CLIPBOARDUPDATE = 0x031D;
            private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern bool AddClipboardFormatListener(IntPtr hwnd);

            private readonly ClipboardNotification owner;

            public ListenerWindow(ClipboardNotification owner)
            {
                this.owner = owner;
                CreateHandle(new CreateParams { Parent = HWND_MESSAGE });
                AddClipboardFormatListener(Handle);
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_CLIPBOARDUPDATE)
                {
                    owner.OnClipboardUpdate();
                }
                base.WndProc(ref m);
            }
        }
    }
}
