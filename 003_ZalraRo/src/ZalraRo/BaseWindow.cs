using System;
using System.ComponentModel;
using System.Windows;

namespace ZalraRo
{
    /// <summary>
    /// The base of the installer's windows: change notification for their bindings, and the
    /// SetCornerForWindow attributes of the concrete window applied once it is loaded.
    /// </summary>
    public class BaseWindow : Window, INotifyPropertyChanged
    {
        public BaseWindow()
        {
            this.Loaded += BaseWindow_Loaded;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A window without the named border keeps the corners its XAML gives it.
            try
            {
                foreach (Slogan.View.SetCornerForWindowAttribute item in GetType().GetCustomAttributes(typeof(Slogan.View.SetCornerForWindowAttribute), true))
                {
                    item.SetCorner(this);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}

namespace Slogan.View
{
    /// <summary>
    /// The base that the popup linked in from 002 (SetUp.Windows.PopUpWindowWithURL) names; in the
    /// installer it is the installer's own BaseWindow.
    /// </summary>
    public class BaseWindow : ZalraRo.BaseWindow
    {
    }
}
