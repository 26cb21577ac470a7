using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.Entity.OS13Message;
using Slogan.Model;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Slogan.View
{
    /// <summary>
    /// The settings page of the home window (its Setting tab): mirroring quality, do-not-disturb,
    /// clipboard sharing, the UI language, About, and leaving the program. Each change is saved
    /// or handed to the home window by message, as the cast window's menu does.
    /// </summary>
    public partial class SettingWindow : UserControl
    {
        private readonly ILog log = LogManager.GetLogger(typeof(SettingWindow));

        /// <summary>
        /// The languages the program ships texts and skins for.
        /// </summary>
        private static readonly List<LanugageC> Languages = new List<LanugageC>
        {
            new LanugageC { LText = "简体中文", LValue = "SimplifiedChinese" },
            new LanugageC { LText = "English", LValue = "English" }
        };

        /// <summary>
        /// Set while the controls are filled from the stored settings, so filling them sends
        /// nothing.
        /// </summary>
        private bool isLoadingValues;

        public SettingWindow()
        {
            InitializeComponent();
            cmbLanguage.ItemsSource = Languages;
            LoadText();
            LoadValues();
            Loaded += SettingWindow_Loaded;
            Unloaded += SettingWindow_Unloaded;
        }

        private void SettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<NotifyLanguageChangedMessage>(this, LanguageChange);
        }

        private void SettingWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void LanguageChange(NotifyLanguageChangedMessage msg)
        {
            Dispatcher.Invoke(() =>
            {
                LoadText();
                LoadValues();
            });
        }

        private void LoadText()
        {
            txtTitle.Text = LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0081");
            txtQuality.Text = LANBETECMethod.GetLanguageText("POWI_MENU_ONE");
            chkNonDisturb.Content = LANBETECMethod.GetLanguageText("POWI_MENU_THREE");
            chkClipboard.Content = LANBETECMethod.GetLanguageText("POWI_MENU_FOUR");
            btnAbout.Content = LANBETECMethod.GetLanguageText("HOME_MENU_ABOUT");
            btnExit.Content = LANBETECMethod.GetLanguageText("HOME_MENU_EIXT");
        }

        private void LoadValues()
        {
            isLoadingValues = true;
            try
            {
                // The quality index is the stored quality: 0 auto, 1 fluent, 2 high definition, 3 HQ.
                ChangeCombox_ZL.ItemsSource = new List<string>
                {
                    LANBETECMethod.GetLanguageText("POWI_MENU_ONE_O"),
                    LANBETECMethod.GetLanguageText("POWI_MENU_ONE_T"),
                    LANBETECMethod.GetLanguageText("POWI_MENU_ONE_TH"),
                    LANBETECMethod.GetLanguageText("POWI_MENU_ONE_HQ")
                };
                int quality = ConfigDataInfoHelper.getQuality();
                ChangeCombox_ZL.SelectedIndex = quality >= 0 && quality < ChangeCombox_ZL.Items.Count ? quality : 0;
                chkNonDisturb.IsChecked = DataContainer.IsNonDisturb;
                chkClipboard.IsChecked = Global.CutBoardState;
                cmbLanguage.SelectedValue = SystemInfoes.CurrentLanguageName;
            }
            finally
            {
                isLoadingValues = false;
            }
        }

        private void ChangeCombox_ZL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the page on screen sends: other views make a SettingWindow just to set the
            // box, and save the quality themselves.
            if (isLoadingValues || !IsLoaded || ChangeCombox_ZL.SelectedIndex < 0)
            {
                return;
            }
            int quality = ChangeCombox_ZL.SelectedIndex;
            ConfigDataInfoHelper.UpdateQuality(quality);
            // A running cast switches to the new quality at once (PortraitWindow.UpdateSettingAct).
            Messenger.Default.Send(new UpdateSettingMessage()
            {
                ChangeType = 2,
                ChangeIntValue = quality,
                IsNeedShowNewTips = true
            });
        }

        private void ChkNonDisturb_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new NotifySettingMessage() { EnableNotify = chkNonDisturb.IsChecked != true });
        }

        private void ChkClipboard_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ClipbordSettingMessage() { EnabledClipbord = chkClipboard.IsChecked == true });
        }

        /// <summary>
        /// Switches the UI language as the start of the program sets it: the text table, the
        /// pictures' language, the font and skin dictionaries; then every open view re-reads its
        /// texts on NotifyLanguageChangedMessage.
        /// </summary>
        private void CmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string language = cmbLanguage.SelectedValue as string;
            if (isLoadingValues || string.IsNullOrEmpty(language) || language == SystemInfoes.CurrentLanguageName)
            {
                return;
            }
            log.Info("change language to " + language);
            SystemInfoes.CurrentLanguageName = language;
            SystemInfoes.CurrentLanguageNameForPic = language == "SimplifiedChinese" ? language : "English";
            LanguageMethod.CurrentLanPath = "";

            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/" + assemblyName + ";component/Static/Skins/FontDefine/" + SystemInfoes.GetCurrentLanguageForPic() + ".xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/" + assemblyName + ";component/Static/Skins/MainSkin.xaml", UriKind.Relative)) as ResourceDictionary);

            Messenger.Default.Send(new NotifyLanguageChangedMessage());
        }

        private void BtnAbout_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new ShowAboutMessage());
        }

        /// <summary>
        /// Leaves the program as the close dialog's "quit" does. An earlier exit that was begun
        /// and not finished would make the home window ignore this one, so it is cancelled first.
        /// </summary>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new CancelExitAppMessage());
            Messenger.Default.Send(new MinCloseSubWindow());
            Messenger.Default.Send(new ExitAppMessage());
        }
    }
}
