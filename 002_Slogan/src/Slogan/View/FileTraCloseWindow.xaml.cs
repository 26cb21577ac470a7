/*
 * Confirmation dialog shown before ending a session: Loaded fills its texts from the language
 * table and raises the global ModeDialog flag, which Unloaded lowers again. Cancel announces the
 * dialog's end and closes it. OK cancels file transfers on both the PC and phone sides, sends a
 * synergy_disconnect command over the WebSocket, asks for the cast display and peer connection to
 * close, and then shuts the application down from a background thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.CommManager;
using Slogan.CommManager.JsonMedol;
using Slogan.Entity.FileTranMessages;
using Slogan.Entity.Message;

namespace Slogan.View
{
    /// <summary>
    ///FileTraCloseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileTraCloseWindow : BaseWindow
    {
        public FileTraCloseWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(FileTraCloseWindow_Loaded);
            this.Unloaded += FileTraCloseWindow_Unloaded;
            this.Topmost = true;
        }

        private void FileTraCloseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
        }
        private void FileTraCloseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = true;
            this.ToolTip.Text = LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP");
            this.Title = LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_TOOLTIP");
            this.Content.Text = LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_CONTENT");
            Canal.Content = LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_CANAL");
            OK.Content = LANBETECMethod.GetLanguageText("FILE_TRANS_CLOSE_OK");
            // Registered with handledEventsToo set to true because a Button marks mouse presses
            // handled itself, so an ordinary MouseDown handler would not be reached on these
            // buttons.
            OK.AddHandler(Button.MouseDownEvent, new RoutedEventHandler(OK_MouseLeftButtonDown), true);
            Canal.AddHandler(Button.MouseDownEvent, new RoutedEventHandler(Canal_MouseLeftButtonDown), true);
        }
        private void Canal_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new EndingDialogShowMessage());
            Close();
        }
        private void OK_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // The same cancel message goes out under two tokens, so receivers registered for
            // either the PC or the Phone side each get one.
            Messenger.Default.Send(new FileCancleMessage(), "PC");

            Messenger.Default.Send(new FileCancleMessage(), "Phone");

            // The command travels in a JSON envelope with an empty body and is sent with the
            // string's character count as its length.
            CmdDevData data = new CmdDevData();
            CmdDataJson dataJson = new CmdDataJson();
            data.cmd_body = "";
            data.cmd_type = "synergy_disconnect";
            dataJson.msg_type = "cmd";
            dataJson.msg_body = data;
            dataJson.src_role = "pc";
            dataJson.category = "synergy";
            dataJson.timestamp = LANBETECMethod.GetTimeStamp();
            string dataStr = JsonHelper.SerializeObject(dataJson);
            LoadDll.GetInstance().WebSocketSendMessage(dataStr, dataStr.Length, 1);

            Messenger.Default.Send(new CloseCastDisMessages());
            Messenger.Default.Send(new DisconnectOAFPeerMessage() { HomeOafPeerInfo = ConstDefine.CurrentpDevice });

            // Shutdown runs off the UI thread so the dialog can close at once; ReportEnd runs
            // first, then after a 500 ms pause the UI thread disposes the tray icon, calls
            // KillAllProcess and exits with code 0.
            Thread t = new Thread(() =>
            {
                (System.Windows.Application.Current as App).ReportEnd();

                System.Threading.Thread.Sleep(500);

                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (NewHomeWindow.notifyIcon != null)
                    {
                        NewHomeWindow.notifyIcon.Dispose();
                        NewHomeWindow.notifyIcon = null;
                    }
                    (System.Windows.Application.Current as App).KillAllProcess();
                    System.Environment.Exit(0);
                }));

            });
            // As a background thread it does not keep the process alive on its own.
            t.IsBackground = true;
            t.Start();
            Close();
        }
        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send(new EndingDialogShowMessage());
            Close();
        }

        private void BaseWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging starts only within the top 36 units, e.g. a press at Y = 20 moves the
            // window while one at Y = 50 does nothing.
            int TITLE_MARGIN = 36;
            if (e.GetPosition(this).Y > TITLE_MARGIN) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }

        }
    }
}
