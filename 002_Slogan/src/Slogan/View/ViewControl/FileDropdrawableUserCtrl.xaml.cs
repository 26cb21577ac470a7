/*
 * Provides a drag-and-drop hint panel whose icon and instruction text depend on the application
 * currently active. ResetUI switches on ConstDefine.CurrentAppActivity to choose a theme image and
 * a language text. FDDUC_TIP_FOR_DO and FDDUC_TIP_FOR_ADD are bindable strings that raise change
 * notifications. InitView has no body, so the content shown depends on ResetUI being called.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Commonlib;
using GalaSoft.MvvmLight.Messaging;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// FileDropdrawableUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class FileDropdrawableUserCtrl : BaseControl
    {
        public FileDropdrawableUserCtrl()
        {
            InitializeComponent();
            InitView();
        }

        private void FileDropdrawableUserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();
        }

        /// <summary>
        /// Backing fields for the two bindable tip texts. Only the DO text is assigned in this
        /// class, by ResetUI.
        /// </summary>
        private string fDDUC_TIP_FOR_DO;
        private string fDDUC_TIP_FOR_ADD;

        public string FDDUC_TIP_FOR_DO
        {
            get { return fDDUC_TIP_FOR_DO; }
            set { fDDUC_TIP_FOR_DO = value; NotifyPropertyChanged("FDDUC_TIP_FOR_DO"); }
        }

        public string FDDUC_TIP_FOR_ADD
        {
            get { return fDDUC_TIP_FOR_ADD; }
            set { fDDUC_TIP_FOR_ADD = value; NotifyPropertyChanged("FDDUC_TIP_FOR_ADD"); }
        }


        #region 接口实现 

        public override void InitView()
        {
        }

        #endregion

        /// <summary>
        /// 处理截图上面文件拖入的文本
        /// </summary>
        public void ResetUI()
        {

            // QQ and WECHAT each get their own image and text key. DEFAULT, and any other
            // AppActivity value, falls through to DropFile.png with DefaultFileDropdraw.
            switch (ConstDefine.CurrentAppActivity)
            {
                case AppActivity.QQ:
                    this.IconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Drag/DropQQ.png"));
                    this.FDDUC_TIP_FOR_DO = LANBETECMethod.GetLanguageText("QQFileDropdraw");
                    break;
                case AppActivity.WECHAT:
                    this.IconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Drag/DropWEIXIN.png"));
                    this.FDDUC_TIP_FOR_DO = LANBETECMethod.GetLanguageText("WEICHATFileDropdraw");
                    break;
                case AppActivity.DEFAULT:
                default:
                    this.IconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/Drag/DropFile.png"));
                    this.FDDUC_TIP_FOR_DO = LANBETECMethod.GetLanguageText("DefaultFileDropdraw");
                    break;
            }
        }
    }
}
