/*
 * Test window that, once loaded, starts every SDL subsystem and wraps its own HWND as an SDL
 * window. It then calls play, which logs after 5000 ms and calls itself again, at most five times,
 * while i is negative.
 */
using Slogan;
using Slogan.Dll;
using Slogan.Util;
using SDL2;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using log4net;

namespace DragTest
{
    public partial class SDL2Windows : GlobalBaseWindow
    {
        int i = 0;

        public int count = 0;
        public SDL2Windows()
        {
            InitializeComponent();
            Loaded += SDL2Windows_Loaded;
        }

        void OnSourceInitialized(object sender, System.EventArgs args)
        {
        }

        private void SDL2Windows_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires after the HWND has been created, so the HwndSource here already has a
            // handle.
            IntPtr windowHandle = (PresentationSource.FromVisual(this) as HwndSource).Handle;
            SDL.SDL_Init(SDL.SDL_INIT_EVERYTHING);
            var sdl2WinHandle = SDL.SDL_CreateWindowFrom(windowHandle);
            this.play(sdl2WinHandle);
        }
        protected static ILog log = LogManager.GetLogger(typeof(SDL2Windows));
        public int play(IntPtr sdlhandle)
        {
            
            // play returns i at once and the delayed callback runs later; while i stays 0 the
            // condition is false, so the callback only logs.
            DelayWorker.DelayInvoke(5000, new Action(()=> {
                log.Info("ffpeg");
                if (i<0&&count<5)
                {
                    count++;
                    this.play(sdlhandle);
                }
            }));
            return i;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            Console.WriteLine("Window_MouseMove");
        }

        private void Window_MouseMove_1(object sender, MouseEventArgs e)
        {
            Console.WriteLine("Window_MouseMove_1");
        }
    }
}
