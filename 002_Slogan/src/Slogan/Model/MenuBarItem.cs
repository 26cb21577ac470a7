/*
 * Bindable item for the sidebar menu that raises its own PropertyChanged instead of inheriting a
 * base model. Each property setter stores its value and raises the event with the property's name.
 * The only behaviour is the help command, which the constructor wires to a method that broadcasts
 * a dialog request over the MVVM Light messenger.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.Message;

namespace Slogan.Model
{
    //侧边栏菜单列表Item
    public class MenuBarItem : INotifyPropertyChanged
    {
        public MenuBarItem()
        {
            // Created once here; the setter is private, so the command instance never changes
            // after construction.
            this.OpenHelpCommand = new RelayCommand(OpenHelpWin);
        }
        #region 属性
        private Geometry icon;

        public Geometry Icon
        {
            get { return icon; }
            set { icon = value; RaisePropertyChanged("Icon"); }
        }

        private string title;

        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged("Title"); }
        }
        public string ToolTipText
        {
            get { return toolTipText; }
            set { toolTipText = value; RaisePropertyChanged("ToolTipText"); }
        }
        /// <summary>
        /// The backing store is a private auto-property that starts as an empty string, so
        /// ToolTipText is not null unless a caller assigns null.
        /// </summary>
        private string toolTipText { get; set; } = string.Empty;

        /// <summary>
        /// Starts collapsed, so the tooltip stays hidden until a caller sets ToolTipVisibility;
        /// Visibility below starts as Visible instead.
        /// </summary>
        private Visibility toolTipvisibility = Visibility.Collapsed;

        public Visibility ToolTipVisibility
        {
            get { return toolTipvisibility; }
            set
            {
                toolTipvisibility = value;
                RaisePropertyChanged("ToolTipVisibility");
            }
        }

        private string key;

        public string Key
        {
            get { return key; }
            set { key = value; RaisePropertyChanged("Key"); }
        }





        private Visibility _visibility=Visibility.Visible;

        public Visibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; RaisePropertyChanged("Visibility"); }
        }
        //是否显示分割线
        private bool isLineVisiable;

        public bool IsLineVisiable
        {
            get { return isLineVisiable; }
            set { isLineVisiable = value; RaisePropertyChanged("IsLineVisiable"); }
        }

        private BitmapImage helpIcon;

        public BitmapImage HelpIcon
        {
            get { return helpIcon; }
            set { helpIcon = value; RaisePropertyChanged("HelpIcon"); }
        }



        #endregion
        #region 方法
        private void OpenHelpWin()
        {
            // Sent with the token "ShowDialogMsg". Only recipients registered on the default
            // messenger for ShowDialogMsg with that same token receive it, and they get the "Help"
            // argument unchanged.
            Messenger.Default.Send(new ShowDialogMsg("Help"), "ShowDialogMsg");
        }
        #endregion


        public RelayCommand OpenHelpCommand { private set; get; }




        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
