using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using System;
using System.Windows;
using Forms = System.Windows.Forms;

namespace Slogan.View
{
    /// <summary>
    /// The home window's tray icon and the end of the program. The window only hides when it is
    /// closed; the icon brings it back, and its Exit runs the same exit as the close dialog's
    /// "quit": ExitAppMessage (ExitAppAct) -> CloseDialogMessage -> CloseDialogAct, which ends
    /// the program.
    /// </summary>
    public partial class NewHomeWindow
    {
        /// <summary>
        /// Null before InitTray and after the program has begun to end; an exit that skips
        /// CloseDialogAct has to dispose it, or it lingers in the tray.
        /// </summary>
        public static Forms.NotifyIcon notifyIcon;

        private Forms.ToolStripMenuItem trayExitItem;

        /// <summary>
        /// Whether the phone is connected, as the last IconChangeMessage said.
        /// </summary>
        private bool trayConnected;

        /// <summary>
        /// Shows the tray icon, its tip following IconChangeMessage, and takes CloseDialogMessage,
        /// the request to end the program.
        /// </summary>
        private void InitTray()
        {
            trayExitItem = new Forms.ToolStripMenuItem();
            trayExitItem.Click += (s, e) =>
            {
                // As the close dialog's "quit": sub windows first, then the exit.
                Messenger.Default.Send(new MinCloseSubWindow());
                Messenger.Default.Send(new ExitAppMessage());
            };
            Forms.ContextMenuStrip menu = new Forms.ContextMenuStrip();
            menu.Items.Add(trayExitItem);

            notifyIcon = new Forms.NotifyIcon();
            notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            notifyIcon.ContextMenuStrip = menu;
            notifyIcon.MouseClick += (s, e) =>
            {
                if (e.Button == Forms.MouseButtons.Left)
                {
                    OpenWindow();
                }
            };
            SetTrayText();
            notifyIcon.Visible = true;

            Messenger.Default.Register<CloseDialogMessage>(this, CloseDialogAct);
            Messenger.Default.Register<NotifyLanguageChangedMessage>(this, msg => Dispatcher.Invoke(new Action(SetTrayText)));
            Messenger.Default.Register<IconChangeMessage>(this, msg =>
            {
                trayConnected = msg.IsConnect;
                Dispatcher.BeginInvoke(new Action(SetTrayText));
            });
        }

        private void SetTrayText()
        {
            if (notifyIcon == null)
            {
                return;
            }
            string title = LANBETECMethod.GetLanguageText("HOME_TOOLTIP_TITILT") + " - "
                + LANBETECMethod.GetLanguageText(trayConnected ? "CONNOK_USER_CENT" : "CBUC_BREAK_INFO");
            // On .NET Framework the tray tip takes at most 63 characters (a longer one throws).
            notifyIcon.Text = title.Length > 63 ? title.Substring(0, 63) : title;
            trayExitItem.Text = LANBETECMethod.GetLanguageText("HOME_MENU_EIXT");
        }

        /// <summary>
        /// Ends the program: the home window lets go of its messages (ExitAppFromIcon), the tray
        /// icon goes, the session's use is reported, and the application shuts down; App_Exit then
        /// stops the bridge and the services and ends the process.
        /// </summary>
        private void CloseDialogAct(CloseDialogMessage msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                log.Info("CloseDialogAct: the program ends");
                Messenger.Default.Send(new ExitAppFromIcon());
                if (notifyIcon != null)
                {
                    notifyIcon.Visible = false;
                    notifyIcon.Dispose();
                    notifyIcon = null;
                }
                (Application.Current as App).ReportEnd();
                Application.Current.Shutdown();
            }));
        }
    }
}
