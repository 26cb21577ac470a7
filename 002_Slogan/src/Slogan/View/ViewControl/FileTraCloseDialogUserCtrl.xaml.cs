/*
 * User control that opens the FileTraCloseWindow confirmation dialog when InitView is called; its
 * Loaded, Unloaded and button handlers do nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.Message;
using Commonlib;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// FileTraCloseDialogUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class FileTraCloseDialogUserCtrl : BaseControl
    {
        private FileTraCloseWindow dd;
        public FileTraCloseDialogUserCtrl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(FileTraCloseDialogUserCtrl_Loaded);
            this.Unloaded += FileTraCloseDialogUserCtrl_Unloaded;
        }

        private void FileTraCloseDialogUserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        private void FileTraCloseDialogUserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public override void InitView()
        {
            // Queued on the dispatcher so the caller returns before the modal dialog starts;
            // ShowDialog then blocks inside this callback until the dialog closes. Because dd is
            // never reset, later InitView calls do not open a second dialog.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (dd == null)
                {
                    dd = new FileTraCloseWindow();
                    dd.ShowDialog();
                }
            }));
        }
        private void Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
        }
    }
}
