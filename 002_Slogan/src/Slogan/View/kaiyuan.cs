/*
 * Shows a topmost dialog with the open source statement read from OpenSourceStatement.txt beside
 * the executable, under a localized heading from key TextBlock_15. The window drags by its top 50
 * pixels, like the software dialog. A close area swaps its icon on hover, and it closes the window
 * on press, or on a release that follows a press inside it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Slogan.View
{
    /// <summary>
    /// kaiyuan.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class kaiyuan : BaseWindow
    {
        public kaiyuan()
        {
          
            InitializeComponent();
            this.Loaded += SoftwareAllow_Loaded;
            this.txtKaiyuan.Text = ReadText();
            this.Topmost = true;

            string a = Commonlib.LANBETECMethod.GetLanguageText("TextBlock_15");
            this.kaiyuanTxt.Text = a;

        }

     
        public string ReadText()
        {
            string str = "";
            try
            {
                string path = System.AppDomain.CurrentDomain.BaseDirectory + "Static\\res\\Txt\\OpenSourceStatement.txt";
                System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
                string line;
                // Lines are re-joined with CRLF, leaving a trailing CRLF. Any read error is
                // swallowed and the text gathered so far is returned.
                while ((line = sr.ReadLine()) != null)
                {
                    str = str + line.ToString() + "\r\n";
                }
            }
            catch (Exception e)
            {


            }
            return str;

        }
        void SoftwareAllow_Loaded(object sender, RoutedEventArgs e)
        {
           

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window window = System.Windows.Window.GetWindow(this);
            window.Close();
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            int MarginTop = 50;
            double Y = e.GetPosition(this).Y;
            if (Y > MarginTop)
                return;
            else
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;

        }

        private void Image_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The window closes as soon as the left button goes down. The down tag is still set on the
        /// element afterwards for the release handler.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            Close();
            SetDownEventTag(sender as FrameworkElement, true);
        }

        /// <summary>
        /// The window closes here only when IsDownKey reports the tag that the press handler set on
        /// this same element.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDownKey(sender as FrameworkElement))
            {
                Close();
            }
        }

        /// <summary>
        /// Marking the move as handled keeps it from bubbling, so the window's drag handler does
        /// not act while the pointer is over the close area. The icon switches to its hover image,
        /// with the path built from the current theme name.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            
            
            closeImg.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName + "images/newUI/close_on.png"));
            
        }

        /// <summary>
        /// Leaving clears the press tag, so pressing here and releasing outside does not close the
        /// window. It also restores the normal icon.
        /// </summary>
        private void Grid_MouseLeave_1(object sender, MouseEventArgs e)
        {
            SetDownEventTag(sender as FrameworkElement, false);
            
            closeImg.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + Commonlib.AppConfigDefined.ThemeName+"images/newUI/close.png"));
        }
    }
}
