using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Slogan.View
{
    /// <summary>
    /// Raises ClipboardUpdate each time the content of the Windows clipboard changes. A hidden
    /// message-only window is registered as clipboard format listener, so the instance must be
    /// created on a thread that pumps messages (the UI thread).
    /// </summary>
    public class ClipboardNotification
    {
        public event MethodInvoker ClipboardUpdate;

        private readonly NotificationWindow window;

        public ClipboardNotification()
        {
            window = new NotificationWindow(this);
        }

        private void OnClipboardUpdate()
        {
            ClipboardUpdate?.Invoke();
        }

        private sealed class NotificationWindow : NativeWindow
        {
            private const int WM_CLIPBOARDUPDATE = 0x031D;
            private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

            private readonly ClipboardNotification owner;

            [DllImport("user32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool AddClipboardFormatListener(IntPtr hwnd);

            public NotificationWindow(ClipboardNotification owner)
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
