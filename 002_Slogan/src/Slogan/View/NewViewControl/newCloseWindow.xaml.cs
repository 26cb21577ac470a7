/*
 * Close-confirmation dialog that asks whether closing should minimize the app to its icon or exit
 * it, with a checkbox to remember the choice. Three int fields hold the state of the two mutually
 * exclusive options and the checkbox, and each click handler swaps the matching image to show that
 * state; the minimize option starts selected. The confirm button stores the checkbox state and,
 * when the stored flag is set, the chosen default. It then sends the messages that minimize or
 * exit, and closes with DialogResult true. ConstDefine.ModeDialog is true while the window is
 * loaded.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Slogan.Entity.Message;
using Slogan.Entity.newUIMessage;
using Slogan.View;
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// newCloseWindow.xaml 的交互逻辑
    /// </summary>
    [SetCornerForWindow("bdRoot", "8", IsEnabledCorner = false)]
    public partial class NewCloseWindow : BaseWindow
    {
        protected ILog log = LogManager.GetLogger(typeof(NewCloseWindow));
        /// <summary>
        /// 1 when the minimize option is selected; set to 1 in the constructor.
        /// </summary>
        int radio01 = 0;
        /// <summary>
        /// 1 when the exit option is selected.
        /// </summary>
        int radio02 = 0;
        /// <summary>
        /// Checkbox state, 1 when checked. It is stored as text through UpdateNoTip.
        /// </summary>
        int radio03 = 0;
        #region 初始化
        public NewCloseWindow()
        {
            InitializeComponent();
            CloseText01.Text = LANBETECMethod.GetLanguageText("NewCloseWindow_01");
            Title = LANBETECMethod.GetLanguageText("NewCloseWindow_01");
            CloseText02.Text = LANBETECMethod.GetLanguageText("NewCloseWindow_02");
            CloseText03.Text = LANBETECMethod.GetLanguageText("NewCloseWindow_03");
            CloseText04.Text = LANBETECMethod.GetLanguageText("NewCloseWindow_04");
            CloseText05.Text = LANBETECMethod.GetLanguageText("NewCloseWindow_05");
            // The initial images match the initial fields: CloseImage02 shows the selected radio
            // image for minimize, and CloseImage03 shows the unselected one for exit.
            CloseImage01.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewClose.png"));
            CloseImage02.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio.png"));
            CloseImage03.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio01.png"));
            CloseImage04.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseCheckNon.png"));
            radio01 = 1;
            this.Loaded += new RoutedEventHandler(NewCloseWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(NewCloseWindow_Unloaded);
        }

        private void NewCloseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            ConstDefine.ModeDialog = false;
        }

        private void NewCloseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ModeDialog is true from Loaded until Unloaded resets it.
            ConstDefine.ModeDialog = true;
        }


        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging only starts inside the top 40 pixels of the window.
            int InCaptionHeight = 40;
            if (e.GetPosition(this).Y > InCaptionHeight) return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        #endregion

        //关闭
        #region
        private void CloseImageMouseMove(object sender, MouseEventArgs e){
             CloseImage01.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewClose01.png"));
        }
        /// <summary>
        /// Selects the minimize option. If it was unselected, both radio images are swapped and
        /// radio02 is cleared, keeping the two options exclusive. Clicking it when it is already
        /// selected does nothing.
        /// </summary>
        private void MouseLeftButtonUpRadio(object sender, MouseButtonEventArgs e){
            if(radio01==1){}
            else if (radio01 == 0){
                CloseImage02.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio.png"));
                CloseImage03.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio01.png"));
                radio01 = 1;
                radio02 = 0; 
            }
            else{
                CloseImage02.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio01.png"));
                radio01 = 0; 
            }
        }
        /// <summary>
        /// Mirror of MouseLeftButtonUpRadio for the exit option: selecting it swaps both images and
        /// clears radio01.
        /// </summary>
        private void MouseLeftButtonUpRadio02(object sender, MouseButtonEventArgs e){
            if (radio02 == 1){}
            else if (radio02 == 0){
                CloseImage02.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio01.png"));
                CloseImage03.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio.png"));
                radio02 = 1;
                radio01 = 0;
            }
            else{
                CloseImage03.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseRadio01.png"));
                radio02 = 0; 
            }
        }
        /// <summary>
        /// Toggles the checkbox between 0 and 1 and shows the matching on or off image.
        /// </summary>
        private void MouseLeftButtonUpRadio03(object sender, MouseButtonEventArgs e){
            if (radio03 == 0){
                CloseImage04.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseCheckOn.png"));
                radio03 = 1;
            }
            else{
                CloseImage04.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewCloseCheckNon.png"));
                radio03 = 0;
            }
        }
        /// <summary>
        /// Restores the normal close image and clears the press tag that CloseDowm checks.
        /// </summary>
        private void CloseImageMouseLevae(object sender, MouseEventArgs e)
        {
            this.SetDownEventTag(sender, false);
            CloseImage01.Source = new BitmapImage(new Uri("pack://application:,,,/Static/res/" + AppConfigDefined.ThemeName + "images/newUI/NewCloseWindow/NewClose.png"));
        }

        /// <summary>
        /// Closes as cancelled (DialogResult false) only when IsDownKey confirms a press recorded
        /// on this sender.
        /// </summary>
        private void CloseDowm(object sender, MouseButtonEventArgs e)
        {
            if (this.IsDownKey(sender))
            {
                DialogResult = false;
            }
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Marking MouseMove handled stops it from bubbling further up to Window_MouseMove.
            e.Handled = true;
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SetDownEventTag(sender, true);
        }
        #endregion
        #region
        /// <summary>
        /// The checkbox state is stored before the getNoTip checks below. Example: with the box
        /// checked and minimize chosen, NoTip is stored as "1" and default close as "0"; choosing
        /// exit stores "1" instead.
        /// </summary>
        private void CloseText05_Click(object sender, RoutedEventArgs e)
        {
            ConfigDataInfoHelper.UpdateNoTip(radio03.ToString());
            if (radio01 == 1)
            {
                if (ConfigDataInfoHelper.getNoTip())
                {
                    ConfigDataInfoHelper.UpdateDefaultClose("0");
                }
                // While auto-reconnecting, only a HideCastMessage is sent. Otherwise the main
                // window is minimized and removed from the taskbar before MinCloseSubWindow is
                // sent.
                if (ConstDefine.AutoReconnecting)
                {
                    Messenger.Default.Send(new HideCastMessage());
                }
                else
                {
                    if (ConstDefine.CaseWindow != null)
                    {
                        ConstDefine.CaseWindow.WindowState = WindowState.Minimized;
                        ConstDefine.CaseWindow.ShowInTaskbar = false;
                    }
                    Messenger.Default.Send(new MinCloseSubWindow());
                    log.Debug("close caset to icon!");
                }
            }
            else if (radio02 == 1) 
            {
                if (ConfigDataInfoHelper.getNoTip())
                {
                    ConfigDataInfoHelper.UpdateDefaultClose("1");
                }
                log.Debug("close ");
                // Exit sends MinCloseSubWindow before ExitAppMessage.
                Messenger.Default.Send(new MinCloseSubWindow());
                Messenger.Default.Send(new ExitAppMessage());
            }
            // Closes the dialog as confirmed whichever branch ran.
            DialogResult = true;
        }
        #endregion
    }
}
