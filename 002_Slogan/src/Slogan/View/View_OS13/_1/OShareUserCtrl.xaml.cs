/*
 * Hosts the OShare page: a content control created once and shown through ContentCtrl, a display
 * name for this PC, localized label texts, and a button that opens the local OShare folder.
 * InitView fills these bindings. Each time the control becomes visible it refreshes the name and
 * reads the local and remote device ids from LoadDll. It formats the ids as hex strings and passes
 * them to OShareServerManager.setDeviceId.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using Slogan.View.ViewControl;
using Slogan.CommManager;
using Slogan.Model.JsonMedol;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// OShareUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class OShareUserCtrl:BaseControl
    {
        #region 属性变量
        /// <summary>
        /// Backing fields for the bound properties below; each setter stores the value and then
        /// calls NotifyPropertyChanged with the property's name.
        /// </summary>
        private System.Windows.FrameworkElement _contentCtrl;
        private string _oShareName;
        private string _txtName;
        private string _txtOpenRecentFile;

        public FrameworkElement ContentCtrl
        {
            get
            {
                return this._contentCtrl;
            }
            set
            {
                this._contentCtrl = value;
                this.NotifyPropertyChanged("ContentCtrl");
            }
        }

        public string OShareName
        {
            get
            {
                return this._oShareName;
            }
            set
            {
                this._oShareName = value;
                this.NotifyPropertyChanged("OShareName");
            }
        }

        public string TxtName
        {
            get
            {
                return this._txtName;
            }
            set
            {
                this._txtName = value;
                this.NotifyPropertyChanged("TxtName");
            }
        }

        public string TxtOpenRecentFile
        {
            get
            {
                return this._txtOpenRecentFile;
            }
            set
            {
                this._txtOpenRecentFile = value;
                this.NotifyPropertyChanged("TxtOpenRecentFile");
            }
        }
        #endregion

        /// <summary>
        /// log 对象
        /// </summary>
        protected ILog log = LogManager.GetLogger(typeof(OShareUserCtrl));
        /// <summary>
        /// Created on the first InitView call and reused after that, so repeated InitView calls
        /// keep the same content control instance.
        /// </summary>
        private OShareContentUserCtrl oShare = null;
        public OShareUserCtrl()
        {
            InitializeComponent();
            this.IsVisibleChanged += OShareUserCtrl_IsVisibleChanged;
        }

        private void OShareUserCtrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue arrives boxed, and the pattern match goes on only when it is a bool. Only
            // the change to visible does any work, so hiding the control leaves the name and
            // device ids as they were.
            if (e.NewValue is Boolean beVisible)
            {
                if (beVisible)
                {
                    var name = ConfigDataInfoHelper.GetOsharePCName();
                    // A configured name that is null, empty or only whitespace falls back to the
                    // machine name; for example "   " gives Environment.MachineName.
                    OShareName = string.IsNullOrWhiteSpace(name) ? System.Environment.MachineName : name;
                    SetDeviceId();
                }
            }
        }

        public override void InitView()
        {
            if (oShare == null)
            { oShare = new OShareContentUserCtrl(); }

            ContentCtrl = oShare;
            var name = ConfigDataInfoHelper.GetOsharePCName();
            OShareName = string.IsNullOrWhiteSpace(name) ? System.Environment.MachineName : name;
            // Texts are looked up by language key, so the labels follow whatever language is
            // current when InitView runs.
            TxtName = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0044");
            TxtOpenRecentFile = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0041");
        }

        private void OpenButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string filepath = ConstDefine.GetOSharePath();
            // The folder, with any missing parent folders, is created first so the process start
            // below has a real path to open; an existing folder is left as it is.
            if (!System.IO.Directory.Exists(filepath))
            {
                System.IO.Directory.CreateDirectory(filepath);
            }

            // Starting a process with a directory path lets the shell open that folder, normally
            // in a file explorer window.
            System.Diagnostics.Process.Start(filepath);
        }

        private void SetDeviceId()
        {
            //设置device id
            var deviceInfo = new oafDeviceIdInfo_t(true);
            // The struct is filled in place through ref, after its constructor has been called
            // with true.
            LoadDll.GetInstance().GetDeviceId(ref deviceInfo);
            // BitConverter gives upper-case hex pairs joined by dashes, and lowering the case and
            // removing the dashes gives compact hex: bytes 0x1A,0x2B become "1A-2B", then "1a-2b",
            // then "1a2b".
            string localid = BitConverter.ToString(deviceInfo.localDeviceId).ToLower().Replace("-", "");
            string remoteid = BitConverter.ToString(deviceInfo.remoteDeviceId).ToLower().Replace("-", "");
            this.log.InfoFormat("localdeviceid:{0},remotedeviceid:{1}", localid, remoteid);
            OShare_WPF.OShareServerManager.setDeviceId(localid, remoteid);
        }

        private void TextBlock_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void TextBlock_PreviewMouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
