/*
 * Shows the localized "no notifications" message through the bound NoMessage property. InitView
 * runs inside the constructor, so the text is set before the control is first shown.
 */
using Commonlib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 描述：无通知消息用户控件
    /// </summary>
    public partial class NoNotifyMessage:BaseControl
    {
        private string _noNotifyMesage;
        
        public NoNotifyMessage()
        {
            InitializeComponent();
            InitView();
        }

        public string NoMessage
        {
            set
            {
                _noNotifyMesage = value;
                this.NotifyPropertyChanged("NoMessage");
            }
            get
            {
                return _noNotifyMesage;
            }
        }

        #region 初始化界面
        /// <summary>
        /// 初始化界面
        /// </summary>
        public override void InitView()
        {
            PhoneMessage01 phoneMessag = new PhoneMessage01();
            // The setter's change notification updates the binding.
            NoMessage = LANBETECMethod.GetLanguageText("PHONE_SURE_USER_NoNotifyMessage");
        }
        #endregion
    }
}
