/*
 * Shows a connection-error screen whose texts all come from language keys, and whose button starts
 * an external program and closes the dialog. Each Loaded copies ConstDefine.ConningState into
 * Global.ConnedState, sets the state to Error_011, and then calls InitView. InitView reloads the
 * top text, the button text and the nine ConInfo texts. Clicking the operation text launches "PC
 * Connect.exe" from the application base directory and then sends CloseDialogMessage.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// ErrorConnectionUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorConnectionUserCtrl : BaseControl
    {
        #region 属性

        private string _TopConInfo;
        public string TopConInfo
        {
            get { return _TopConInfo; }
            set { _TopConInfo = value; NotifyPropertyChanged("TopConInfo"); }
        }

        private string _OperaConInfo;
        public string OperaConInfo
        {
            get { return _OperaConInfo; }
            set { _OperaConInfo = value; NotifyPropertyChanged("OperaConInfo"); }
        }

        #endregion

        #region 隔离开来的属性

        /// <summary>
        /// ConInfoA through ConInfoI are filled in InitView, each from the language key that has
        /// the same name as the property.
        /// </summary>
        private string _ConInfoA;
        public string ConInfoA
        {
            get { return _ConInfoA; }
            set { _ConInfoA = value; NotifyPropertyChanged("ConInfoA"); }
        }

        private string _ConInfoB;
        public string ConInfoB
        {
            get { return _ConInfoB; }
            set { _ConInfoB = value; NotifyPropertyChanged("ConInfoB"); }
        }
        private string _ConInfoC;
        public string ConInfoC
        {
            get { return _ConInfoC; }
            set { _ConInfoC = value; NotifyPropertyChanged("ConInfoC"); }
        }
        private string _ConInfoD;
        public string ConInfoD
        {
            get { return _ConInfoD; }
            set { _ConInfoD = value; NotifyPropertyChanged("ConInfoD"); }
        }
        private string _ConInfoE;
        public string ConInfoE
        {
            get { return _ConInfoE; }
            set { _ConInfoE = value; NotifyPropertyChanged("ConInfoE"); }
        }
        private string _ConInfoF;
        public string ConInfoF
        {
            get { return _ConInfoF; }
            set { _ConInfoF = value; NotifyPropertyChanged("ConInfoF"); }
        }
        private string _ConInfoG;
        public string ConInfoG
        {
            get { return _ConInfoG; }
            set { _ConInfoG = value; NotifyPropertyChanged("ConInfoG"); }
        }
        private string _ConInfoH;
        public string ConInfoH
        {
            get { return _ConInfoH; }
            set { _ConInfoH = value; NotifyPropertyChanged("ConInfoH"); }
        }
        private string _ConInfoI;
        public string ConInfoI
        {
            get { return _ConInfoI; }
            set { _ConInfoI = value; NotifyPropertyChanged("ConInfoI"); }
        }

        #endregion



        /// <summary>
        /// 构造器
        /// </summary>
        public ErrorConnectionUserCtrl()
        {
            InitializeComponent();

            Loaded += UserCtrl_Loaded;
            Unloaded += UserCtrl_Unloaded;

            // Registered with handledEventsToo set to true, so the click is handled even if an
            // inner element has already marked the event handled.
            TxtOperaConInfo.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Button_MouseLeftButtonUp), true);
        }

        private void UserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // The state that was current is kept in Global.ConnedState before it is replaced with
            // Error_011.
            Global.ConnedState = ConstDefine.ConningState;
            ConstDefine.ConningState = ConnState.Error_011;
            // InitView runs on every load, not in the constructor, so the texts are read again
            // each time the control is shown.
            InitView();
        }


        #region 接口实现 

        public override void InitView()
        {
            TopConInfo = LANBETECMethod.GetLanguageText("ERROR_CON_TOP");
            OperaConInfo = LANBETECMethod.GetLanguageText("ERROR_CON_BTN");

            this.ConInfoA = LANBETECMethod.GetLanguageText("ConInfoA");
            this.ConInfoB = LANBETECMethod.GetLanguageText("ConInfoB");
            this.ConInfoC = LANBETECMethod.GetLanguageText("ConInfoC");
            this.ConInfoD = LANBETECMethod.GetLanguageText("ConInfoD");
            this.ConInfoE = LANBETECMethod.GetLanguageText("ConInfoE");
            this.ConInfoF = LANBETECMethod.GetLanguageText("ConInfoF");
            this.ConInfoG = LANBETECMethod.GetLanguageText("ConInfoG");
            this.ConInfoH = LANBETECMethod.GetLanguageText("ConInfoH");
            this.ConInfoI = LANBETECMethod.GetLanguageText("ConInfoI");
        }

        #endregion

        /// <summary>
        /// Appends a trailing backslash when the base directory lacks one. For example, C:\App
        /// becomes C:\App\PC Connect.exe, while C:\App\ stays as it is. The program is started with
        /// the argument "delay" and that directory as its working folder. CloseDialogMessage is
        /// sent once RunTargetAppDebug returns.
        /// </summary>
        private void Button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string path = Thread.GetDomain().BaseDirectory;
            if (!path.EndsWith(@"\"))
            {
                path = path + @"\";
            }

            string exePath = path + "PC Connect.exe";
            Process process = ExecCommand.RunTargetAppDebug(exePath, "delay", path, false);
            Messenger.Default.Send<CloseDialogMessage>(new CloseDialogMessage());
        }
    }
}
