using System;
using System.Windows;

namespace Slogan.View
{
    /// <summary>
    /// The cast window's entry in the taskbar: a window with no area of its own, titled and
    /// iconed as the cast window it stands for, that closes with it. Clicking the entry activates
    /// it, and the cast window takes that activation over (and stays edge-hidden).
    /// </summary>
    public class CastOwnerWindow : Window
    {
        private readonly Window castWindow;

        public CastOwnerWindow(Window castWindow)
        {
            this.castWindow = castWindow;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = true;
            ShowActivated = false;
            Width = 0;
            Height = 0;
            Left = -10000;
            Top = -10000;
            Title = castWindow.Title;
            Icon = castWindow.Icon;
            castWindow.Closed += CastWindow_Closed;
        }

        private void CastWindow_Closed(object sender, EventArgs e)
        {
            castWindow.Closed -= CastWindow_Closed;
            Close();
        }
    }
}
