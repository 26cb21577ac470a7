/*
 * Test window that hooks a clipboard-update notifier and, on a button click, shows a
 * PopPhoneMessageBox built with a null argument and placed at the height GetTopFrom returns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Commonlib;
using Slogan.CommManager;
using Slogan.View.PopWindows;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Message = System.Windows.Forms.Message;
using ComboBox = System.Windows.Controls.ComboBox;
using MenuItem = System.Windows.Controls.MenuItem;
using TabControl = System.Windows.Controls.TabControl;
using TreeView = System.Windows.Controls.TreeView;

namespace Slogan.View
{
    /// <summary>
    /// TestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TestWindow : BaseWindow
    {
        /// <summary>
        /// Static, so one list is shared by every TestWindow.
        /// </summary>
        public static List<PopPhoneMessageBox> _dialogs = new List<PopPhoneMessageBox>();
        public TestWindow()
        {
            InitializeComponent();
            ClipboardNotification clipboardNotification = new ClipboardNotification();
            clipboardNotification.ClipboardUpdate += cn_ClipboardUpdate;

            returnKey();
        }

        private void cn_ClipboardUpdate()
        {
            
        }

        public string returnKey()
        {
            return "";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PopPhoneMessageBox popPhoneMessageBox = new PopPhoneMessageBox(null);
            popPhoneMessageBox.TopForm = GetTopFrom();
            popPhoneMessageBox.Show();
        }

        private double GetTopFrom()
        {
            // Places the box 100 units above the bottom of the work area, e.g. a work area 1040
            // high gives 940.
            double TopFrom = SystemParameters.WorkArea.Height-100;
            return TopFrom;
        }
    }
}
