/*
 * User control showing the signed-in account: the account name, the display name, localized labels
 * and a head image. The constructor copies these from a CurrentUserInfo. It chooses the local head
 * file when that file exists and otherwise the avatar address, then loads the image through
 * UpdateHead. Properties raise PropertyChanged through Notify, which logs and swallows subscriber
 * errors. The logout button sends two MVVM Light messages: one to hide this panel, then one
 * requesting the logout dialog.
 */
using Commonlib;
using Slogan.Entity.Message;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Model;

namespace Slogan.View.View_OS13._1
{
    /// <summary>
    /// UserInfoCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoCtrl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// 登录的账号和密码
        /// </summary>
        private string _OS130OSHARESTRING_0130;
        /// <summary>
        /// 取消登录
        /// </summary>
        private string _OS130OSHARESTRING_0176;
        /// <summary>
        /// Backing fields for the bindable properties. Setters store the value and call Notify with
        /// the property's name.
        /// </summary>
        private string userAccount;
        private string userName;
        private BitmapImage userAvatar;
        private string headerImageUrl;

        /// <summary>
        /// 登录的账号和密码
        /// </summary>
        public string OS130OSHARESTRING_0130 { get => _OS130OSHARESTRING_0130; set { _OS130OSHARESTRING_0130 = value; Notify("OS130OSHARESTRING_0130"); } }
        /// <summary>
        /// 取消登录
        /// </summary>
        public string OS130OSHARESTRING_0176 { get => _OS130OSHARESTRING_0176; set { _OS130OSHARESTRING_0176 = value; Notify("OS130OSHARESTRING_0176"); } }
        public string UserAccount { get => userAccount; set { userAccount = value; Notify("UserAccount"); } }
        public string UserName { get => userName; set { userName = value; Notify("UserName"); } }
        public BitmapImage UserAvatar { get => userAvatar; set { userAvatar = value; Notify("UserAvatar"); } }
        public string HeaderImageUrl { get => headerImageUrl; set { headerImageUrl = value; Notify("HeaderImageUrl"); } }

        /// <summary>
        /// Logger used for Notify failures and for the logout event.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(UserInfoCtrl));
        public UserInfoCtrl(CurrentUserInfo userInfo)
        {
            InitializeComponent();
            // Labels are looked up by key only here, so they change only if a caller sets the
            // properties again.
            OS130OSHARESTRING_0130 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0130");
            OS130OSHARESTRING_0176 = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0176");
            UserAccount = userInfo.AccountName;
            UserName = userInfo.UserName;
            // A local path is used only when it is non-empty and the file is present. Anything
            // else falls back to Avatar, which is loaded as a URI.
            if (!string.IsNullOrEmpty(userInfo.HeadLocalPath) && File.Exists(userInfo.HeadLocalPath))
            {
                HeaderImageUrl = userInfo.HeadLocalPath;
                UpdateHead(0);
            }
            else
            {
                HeaderImageUrl = userInfo.Avatar;
                UpdateHead(1);
            }

        }

        /// <summary>
        /// 更新头像
        /// </summary>
        /// <param name="type"></param>
        public void UpdateHead(int type = 0, string headerImageUrl = "")
        {
            // An empty or omitted address keeps the current HeaderImageUrl, so UpdateHead(0) just
            // reloads the existing local file.
            if (!string.IsNullOrEmpty(headerImageUrl))
            {
                HeaderImageUrl = headerImageUrl;
            }
            BitmapImage imge = new BitmapImage();
            imge.BeginInit();
            //解决图片被占用问题
            imge.CacheOption = BitmapCacheOption.OnLoad;
            if (type.Equals(0))
            {
                // Type 0 reads the whole file into memory, so loading closes the file handle right
                // after reading. A missing file makes ReadAllBytes throw.
                imge.UriSource = null;
                imge.StreamSource = new MemoryStream(File.ReadAllBytes(HeaderImageUrl));
            }
            else
            {
                imge.StreamSource = null;
                // Any type other than 0 takes this branch. An empty or relative address makes the
                // Uri constructor throw.
                imge.UriSource = new Uri(HeaderImageUrl, UriKind.Absolute);
            }
            imge.EndInit();
            // Only images built from the in-memory copy are frozen.
            if (type.Equals(0)) imge.Freeze();
            imageHead.Source = imge;
        }

        #region 定义变更通知
        /// <summary>
        /// 定义变更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        ///  通知UI变更
        /// </summary>
        /// <param name="propName"></param>
        public void Notify([CallerMemberName] string propName = "")
        {
            try
            {
                // When there are no subscribers the notification is a no-op.
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from handlers are logged at Info level and swallowed, so the setter
                // that raised the notification still completes.
                log.Info("PropertyChangedNotify错误：" + ex.Message);
            }
        }
        #endregion

        private void Btn_Logout_Click(object sender, RoutedEventArgs e)
        {
            //关闭当前ui的显示
            Messenger.Default.Send<object>(new object(), "HideUserInfo");
            // The panel is hidden before the dialog is requested.
            log.Info("account Logout");


            // MVVM Light delivers a message only to recipients registered for the same message
            // type and token, so these token strings must match the receivers' registrations.
            Messenger.Default.Send<ShowDialogMsg>(new ShowDialogMsg("Logout"), "ShowDialogMsg");
        }
    }
}
