/*
 * Shows a topmost dialog whose text box is filled once, in the constructor, from Software.txt in
 * the Static\res\Txt folder beside the executable. The window can be dragged by its top 50 pixels,
 * and two images minimize or close it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Slogan.View
{
    /// <summary>
    /// SoftwareAllow.xaml 的交互逻辑
    /// </summary>
    public partial class SoftwareAllow : BaseWindow
    {
        public SoftwareAllow()
        {
            InitializeComponent();
            this.Loaded += SoftwareAllow_Loaded;
            this.txtSoftware.Text = ReadText();
            this.Topmost = true;



        }
        public string ReadText()
        {
            string str = "";
            try
            {
                // The path is built from the application base directory, so the file must ship in
                // that folder beside the executable.
                string path = System.AppDomain.CurrentDomain.BaseDirectory + "Static\\res\\Txt\\Software.txt";
                System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
                string line;
                // Each line is re-joined with CRLF, so the result ends with a trailing CRLF. If
                // opening or reading fails, the exception is swallowed and whatever was read so
                // far, possibly nothing, is returned.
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
            // Only a left-button drag that starts within 50 pixels of the window's top moves it.
            // Lower points are left to the content.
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

    }
}
