using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using SDL2;

namespace CameraView
{
    /// <summary>
    /// Hosts an SDL video surface inside WPF by parenting a native child window to the WPF window.
    /// </summary>
    class NativeHost : HwndHost
    {
        private const int SS_CENTER = 0x00000001;

        public IntPtr handler;
        public IntPtr sdlhandler;
        Thread t;

        /// <summary>
        /// Creates the child window that hosts the SDL surface.
        /// </summary>
        /// <param name="hwndParent">The parent window handle.</param>
        /// <returns>The handle to the child window.</returns>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // A plain "static" control is enough as the surface, since SDL only needs an HWND to
            // draw into. Its size comes from the element's Width and Height when it is built.
            handler = Commonlib.NativeMethods.CreateWindowEx(
                0, "static", "",
                (int)(Win32ControlInWpfWindow.WindowStyles.WS_CHILD
                    | Win32ControlInWpfWindow.WindowStyles.WS_VISIBLE)
                    | SS_CENTER,
                0, 0,
                (int)Width, (int)Height,
                hwndParent.Handle,
                IntPtr.Zero,
                IntPtr.Zero,
                0);

            // SDL has to be initialised before SDL_CreateWindowFrom can wrap the existing HWND.
            SDL.SDL_Init(SDL.SDL_INIT_VIDEO | SDL.SDL_INIT_AUDIO | SDL.SDL_INIT_TIMER);
            sdlhandler = SDL.SDL_CreateWindowFrom(handler);

            // WPF parents and lays out whatever handle is returned here.
            return new HandleRef(this, handler);
        }

        /// <summary>
        /// Destroys the hosted child window.
        /// </summary>
        /// <param name="hwnd">The child window handle to destroy.</param>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            Commonlib.NativeMethods.DestroyWindow(hwnd.Handle);
        }

        /// <summary>
        /// Handles the Win32 window messages.
        /// </summary>
        /// <param name="hwnd">The child window handle.</param>
        /// <param name="message">Windows message.</param>
        /// <param name="wParam">Windows message parameter.</param>
        /// <param name="lParam">Windows message parameter.</param>
        /// <param name="handled">True to indicate that the message was handled.</param>
        /// <returns>
        /// The meaning and value of the return code depend on the message.
        /// </returns>
        protected override IntPtr WndProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            handled = false;

            // Leaving handled false sends every message on to default processing.
            return IntPtr.Zero;//equals to the original Win32 WndProc handling
        }
    }
}
