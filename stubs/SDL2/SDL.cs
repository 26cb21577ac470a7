// Stand-in for the SDL2-CS binding (not served): the two SDL2 calls and the init flags that 002's camera host uses, bound to the native SDL2 library.
using System;
using System.Runtime.InteropServices;

namespace SDL2
{
    public static class SDL
    {
        private const string nativeLibName = "SDL2";

        public const uint SDL_INIT_TIMER = 0x00000001;
        public const uint SDL_INIT_AUDIO = 0x00000010;
        public const uint SDL_INIT_VIDEO = 0x00000020;
        // Timer, audio, video, joystick, haptic, game controller, events and sensor.
        public const uint SDL_INIT_EVERYTHING = 0x0000F231;

        /// <summary>
        /// Starts the subsystems in flags; 0 on success, a negative error code otherwise.
        /// </summary>
        [DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SDL_Init(uint flags);

        /// <summary>
        /// Wraps an existing native window (on Windows an HWND) as an SDL window; IntPtr.Zero on
        /// failure.
        /// </summary>
        [DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SDL_CreateWindowFrom(IntPtr data);
    }
}
