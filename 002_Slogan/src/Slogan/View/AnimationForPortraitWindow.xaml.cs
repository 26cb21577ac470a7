/*
 * Stands in for a portrait window during its open and close animations by drawing copies of its
 * content in a separate overlay window. The constructor lays this window over the portrait window,
 * paints its top band through a VisualBrush, puts a loading control below it and parks the
 * portrait window just left of the virtual screen. OpenWithAnimation must run first: it sets
 * Owner, animates in, then moves the portrait window back and hides this overlay off-screen
 * through a one-shot timer. CloseWithAnimation fills the canvas from a capture of the owner, shows
 * the overlay in its place, hides the owner and animates out before closing. PortraitWindow_Closed
 * records that the portrait window is gone, so the open completion no longer repositions it, and
 * drops the message and event subscriptions.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using Slogan.Dll;
using Slogan.View.ViewControl;
using log4net;
using System.Diagnostics;
using System.Windows.Threading;
using Slogan.Entity.Message;
using Slogan.Entity.INterface;
using GalaSoft.MvvmLight.Messaging;

namespace Slogan.View
{
    [SetCornerForWindow("bdTop", "8,8,0,0", IsEnabledCorner = false)]
    public partial class AnimationForPortraitWindow : GlobalBaseWindow
    {
        /// <summary>
        /// Written into every log line so entries from different overlay instances can be told
        /// apart.
        /// </summary>
        private readonly int _hashCode;
        private readonly Window _portraitWindow;
        private readonly FrameworkElement _topElement;
        private readonly FrameworkElement _bottomElement;
        private readonly double _topElementHeight;
        /// <summary>
        /// The portrait window's Left before the constructor parks it off-screen; restored when the
        /// open animation ends.
        /// </summary>
        private double _portraitWindowLeft;
        private static readonly ILog log = LogManager.GetLogger("AnimationForPortraitWindow");
        private readonly string _bizLogId = "Animation";
        /// <summary>
        /// Set only just before Close in the close animation's completion, so the closed handlers
        /// can log closes that happened any other way.
        /// </summary>
        private bool isManualClose = false;
        private bool isPortraitWindowClosed = false;
        /// <summary>
        /// Time of the last CloseCastDisMessages; used only in the log when the portrait window
        /// closes without a manual close.
        /// </summary>
        private DateTime? receiveCloseCastDisMessagesDateTime = null;
        /// <summary>
        /// One-shot: the tick handler stops it, so each Start hides the overlay once, 100 ms later.
        /// </summary>
        DispatcherTimer hideWindowTimer = new DispatcherTimer();
        /// <summary>
        /// 用于窗口大小调整
        /// </summary>
        private int _temp = 0;
        /// <summary>
        /// 主机和移动端窗口差距宽度
        /// </summary>
        private int TempW
        {
            // The getter sets Width to MaxWidth as a side effect, then stores the difference
            // between Width and MaxWidth as an integer, adding one when there is a fractional
            // part: Convert.ToInt32 rounds to nearest, so 3.4 gives 3 then 4. With no difference,
            // or if the assignment throws, the last stored _temp is kept; the result is that value
            // plus 2.
            get
            {
                try
                {
                    this.Width = MaxWidth;
                    if (Math.Abs(this.Width - MaxWidth) > 0)
                    {
                        _temp = Convert.ToInt32(Math.Abs(this.Width - MaxWidth));
                        if (Math.Abs(this.Width - MaxWidth) % 1 > 0)
                        {
                            _temp += 1;
                        }
                    }
                }
                catch
                {

                }
                return _temp + 2;
            }
        }
        /// <summary>
        /// Throws ArgumentNullException for a null window or element; topElementHeight sets both
        /// the height of the copied top band and where the loading control starts.
        /// </summary>
        public AnimationForPortraitWindow(
            Window portraitWindow, 
            FrameworkElement topElement, 
            FrameworkElement bottomElement, 
            double topElementHeight)
        {
            InitializeComponent();
            _hashCode = this.GetHashCode();
            _portraitWindow = portraitWindow ?? throw new ArgumentNullException(nameof(portraitWindow));
            _topElement = topElement ?? throw new ArgumentNullException(nameof(topElement));
            _bottomElement = bottomElement ?? throw new ArgumentNullException(nameof(bottomElement));
            _topElementHeight = topElementHeight;
            // Both subscriptions made here, to the portrait window's Closed and to
            // CloseCastDisMessages, are removed again in PortraitWindow_Closed.
            _portraitWindow.Closed += PortraitWindow_Closed;
            hideWindowTimer.Interval = TimeSpan.FromMilliseconds(100);
            hideWindowTimer.Tick += HideWindowTimer_Tick;
            Messenger.Default.Register<CloseCastDisMessages>(this, OnReceiveCloseCastDisMessages);

            // The VisualBrush renders the top element itself, so the overlay shows the same header
            // as the portrait window.
            VisualBrush visualBrushTop = new VisualBrush(_topElement);
            bdTop.Background = visualBrushTop;
            bdTop.Width = _portraitWindow.ActualWidth;
            bdTop.Height = _topElementHeight;
            
            // The original Left is saved before the portrait window is moved so that its whole
            // width sits left of the virtual screen's left edge; with VirtualScreenLeft 0 and
            // width 400 it goes to -400.
            _portraitWindowLeft = _portraitWindow.Left;
            this.Left = _portraitWindow.Left;
            this.Top = _portraitWindow.Top;
            this.Width = _portraitWindow.ActualWidth;
            this.Height = _portraitWindow.ActualHeight;
            _portraitWindow.Left = SystemParameters.VirtualScreenLeft - _portraitWindow.ActualWidth;

            // The loading control takes the size of the bottom element and starts directly under
            // the top band.
            gridLoading.Width = _bottomElement.ActualWidth;
            gridLoading.Height = _bottomElement.ActualHeight;
            gridLoading.Children.Add(new NewConnectionUserCtrl());
            Canvas.SetTop(gridLoading, _topElementHeight);
        }

        private void HideWindowTimer_Tick(object sender, EventArgs e)
        {
            // Moves the overlay off-screen the same way the portrait window was parked, then hides
            // it.
            hideWindowTimer.Stop();
            this.Left = SystemParameters.VirtualScreenLeft - ActualWidth;
            this.Visibility = Visibility.Hidden;
        }

        private void OnReceiveCloseCastDisMessages(CloseCastDisMessages msg)
        {
            this.receiveCloseCastDisMessagesDateTime = DateTime.Now;
        }

        private void PortraitWindow_Closed(object sender, EventArgs e)
        {
            // Set first so a pending open-animation completion sees it and leaves the closed
            // window's position alone.
            this.isPortraitWindowClosed = true;
            if (this.isManualClose == false)
            {
                log.Debug($"[{_bizLogId}][{_hashCode}], portraitWindow closed, not manual close");
                if (receiveCloseCastDisMessagesDateTime.HasValue)
                {
                    log.Debug($"[{_bizLogId}][{_hashCode}], received CloseCastDisMessages, last dateTime = {receiveCloseCastDisMessagesDateTime:yyyy-MM-dd HH:mm:ss:fff}");
                }
            }
            Messenger.Default.Unregister<CloseCastDisMessages>(this);
            _portraitWindow.Closed -= PortraitWindow_Closed;
        }

        public void OpenWithAnimation(Action animationCompleted = null)
        {
            // Grows from 0.85 to 1.0 scale and fades in over 400 ms around the window centre.
            var parameter = new AnimationWindowEx.OpenWindowAnimationParam
            {
                MinScale = 0.85,
                MaxScale = 1.0,
                MinOpacity = 0.0,
                MaxOpacity = 1.0,
                Duration = TimeSpan.FromMilliseconds(400),
                RenderTransformOrigin = new Point(0.5, 0.5),
                AnimationCompleted = () =>
                {
                    // If the portrait window closed during the animation, the completion does
                    // nothing, and animationCompleted is not called either.
                    if (this.isPortraitWindowClosed)
                    {
                        return;
                    }
                    _portraitWindow.Left = _portraitWindowLeft;
                    #region 当修改编码、投屏模式为硬解码时，当窗口Left赋值时原来图像还未完全被覆盖，导致设置myPhone界面和设备管理界面闪
                    // The 100 ms delay lets the restored portrait window draw before the copied
                    // content is cleared; the hide timer then adds another 100 ms before the
                    // overlay leaves.
                    Dispatcher.InvokeAsync(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        canvasRoot.Children.Clear();
                        canvasRoot.Background = null;
                        hideWindowTimer.Start();
                    });
                    #endregion
                    
                    log.Debug($"[{_bizLogId}][{_hashCode}], open animation end, raise completedCallback");
                    // The caller's callback runs right after that cleanup is queued, before its
                    // delay has passed.
                    animationCompleted?.Invoke();
                }
            };
            // Owner is assigned only here and CloseWithAnimation depends on it, so opening must
            // come before closing.
            Owner = _portraitWindow;
            AnimationWindowEx.OpenWindowAnimation(this, parameter);
            log.Debug($"[{_bizLogId}][{_hashCode}], open animation begin");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clips the window to a rounded region with corner value 8; the width is ActualWidth
            // divided by GetSystemDPI plus TempW, and the height is ActualHeight divided by the
            // same value.
            WindowUIHelper.SetFormRoundRectRgn(this, 8, Convert.ToInt32((this.ActualWidth / Commonlib.LANBETECMethod.GetSystemDPI())) + TempW, Convert.ToInt32((this.ActualHeight / Commonlib.LANBETECMethod.GetSystemDPI())));
        }

        /// <summary>
        /// 硬解编码方式下原动画关闭方式消除动画逻辑：
        /// 1. 默认关闭动画的bottomGrid和TopGrid可以正常显示，使用这两个元素生产image添加canvasRoot中并设置好画布的位置大小。
        /// 2. 获取PortraitWindow 预览图像，如果最大则适配一边，
        ///    将获取的预览图像生成image并添加中canvasRoot中。
        /// </summary>
        private void CloseWhenHardDecode()
        {
            // All three children start at size 0, so a hidden top or bottom grid adds nothing to
            // the frame height computed below; children added later draw over earlier ones, so the
            // bottom band sits above the captured frame.
            Border topBoder = new Border() { Width = 0, Height = 0 };
            Image logoImage = new Image() { Width = 0, Height = 0 };
            Border bottomBdoer = new Border() { Width = 0, Height = 0 };
            this.canvasRoot.Children.Add(topBoder);
            this.canvasRoot.Children.Add(logoImage);
            this.canvasRoot.Children.Add(bottomBdoer);

            BitmapSource intPtrImg = null;
            FrameworkElement topGridElemnet = null;
            FrameworkElement bottomGridElement = null;
            bool isPortraitMax = false;
            // Only PortraitWindow and SubPortraitWindow are handled; for any other window the
            // canvas gets just the three empty elements.
            if (this._portraitWindow is PortraitWindow portraitWindow)
            {
                topGridElemnet = portraitWindow.TopGrid.Visibility == Visibility.Visible ? portraitWindow.TopGrid : null;
                bottomGridElement = portraitWindow.BottomGrid.Visibility == Visibility.Visible ? portraitWindow.BottomGrid : null;
                // Landscape and maximized is the case that later switches the frame to Uniform
                // stretch.
                isPortraitMax = portraitWindow.IsPotrait == false && portraitWindow.IsMax == true;
                intPtrImg = portraitWindow.GetCap();
            }
            else if (this._portraitWindow is SubPortraitWindow subPortraitWindow)
            {
                topGridElemnet = subPortraitWindow.TopGrid.Visibility == Visibility.Visible ? subPortraitWindow.TopGrid : null;
                bottomGridElement = subPortraitWindow.BottomGrid.Visibility == Visibility.Visible ? subPortraitWindow.BottomGrid : null;
                isPortraitMax = subPortraitWindow.IsPotrait == false && subPortraitWindow.IsMax == true;
                intPtrImg = subPortraitWindow.GetCap();
            }

            if (topGridElemnet != null)
            {
                VisualBrush visualBrushTop = new VisualBrush(topGridElemnet);
                topBoder.Background = visualBrushTop;
                topBoder.Width = _portraitWindow.ActualWidth;
                topBoder.Height = topGridElemnet.ActualHeight;
                Canvas.SetTop(topBoder, 0);
            }

            if (bottomGridElement != null)
            {
                VisualBrush visualBrushTop = new VisualBrush(bottomGridElement);
                bottomBdoer.Background = visualBrushTop;
                bottomBdoer.Width = _portraitWindow.ActualWidth;
                bottomBdoer.Height = bottomGridElement.ActualHeight;
                Canvas.SetTop(bottomBdoer, _portraitWindow.ActualHeight - bottomGridElement.ActualHeight);
            }

            if (intPtrImg != null)
            {
                logoImage.Source = intPtrImg;
                logoImage.Stretch = Stretch.UniformToFill;
                logoImage.Width = _portraitWindow.ActualWidth;
                // Example: a window 800 high with a top grid 40 high and a bottom grid 60 high
                // gives a frame 700 high placed at Top 40.
                logoImage.Height = _portraitWindow.ActualHeight - topBoder.Height - bottomBdoer.Height;
                Canvas.SetTop(logoImage, topBoder.Height);
            }

            // Here the frame keeps its aspect ratio inside the same box and moves to Top 0, even
            // when a top band is shown.
            if (isPortraitMax)
            {
                logoImage.Stretch = Stretch.Uniform;
                Canvas.SetTop(logoImage, 0);
            }
        }

        public async void CloseWithAnimation(Action animationCompleted = null)
        {
            // Hard decoding builds the picture from separate parts; otherwise one screenshot of
            // the owner window is used.
            var isHardDecode = CommManager.CommSynergy.IsHardDecode();

            if (isHardDecode)
            {
                CloseWhenHardDecode();
            }
            else
            {
                // 截取全部画面
                try
                {
                    // 截取自己
                    var ownerWindow = Owner;
                    var wih = new WindowInteropHelper(ownerWindow);
                    var handle = wih.Handle;
                    // The capture becomes the canvas background and all children are removed, so
                    // only the screenshot shows; a failed capture is logged and the canvas keeps
                    // its current content.
                    var bitMapImage = GetWindowShotCut(handle);
                    canvasRoot.Background = new ImageBrush(bitMapImage) { Stretch = Stretch.Fill };
                    // 清除画布
                    canvasRoot.Children.Clear();
                }
                catch (Exception ex)
                {
                    log.Debug($"[{_bizLogId}][{_hashCode}], exception when get background", ex);
                }
            }

            // 设置动画窗口跟portraitWindow一样大小，然后瞬移回去
            this.Visibility = Visibility.Visible;
            // The window is placed off-screen at the portrait window's top, resized, then moved
            // onto the portrait window, so the resize happens outside the visible area.
            this.Top = _portraitWindow.Top;
            this.Left = SystemParameters.VirtualScreenLeft - _portraitWindow.ActualWidth;
            Width = _portraitWindow.ActualWidth;
            Height = _portraitWindow.ActualHeight;
            this.Left = _portraitWindow.Left;
            // The owner is hidden only after a 100 ms wait, so the overlay is already in place
            // when the owner disappears.
            await Task.Delay(100);
            Owner.Visibility = Visibility.Hidden;
            // The rounded region is recomputed for the new size in the same way as in
            // Window_Loaded.
            WindowUIHelper.SetFormRoundRectRgn(this, 8, Convert.ToInt32((ActualWidth / Commonlib.LANBETECMethod.GetSystemDPI())) + TempW, Convert.ToInt32((ActualHeight / Commonlib.LANBETECMethod.GetSystemDPI())));
            // Shrinks towards 0.85 scale and fades out over 400 ms.
            var closeWindowParam = new AnimationWindowEx.CloseWindowAnimationParam
            {
                MinScale = 0.85,
                MaxScale = 1.0,
                MinOpacity = 0.0,
                MaxOpacity = 1.0,
                Duration = TimeSpan.FromMilliseconds(400),
                RenderTransformOrigin = new Point(0.5, 0.5),
                AnimationCompleted = () =>
                {
                    // isManualClose is set before Close, so the closed handlers treat this as the
                    // expected close.
                    isManualClose = true;
                    Close();
                    log.Debug($"[{_bizLogId}][{_hashCode}], close animation end, raise completedCallback");
                    animationCompleted?.Invoke();
                }
            };
            AnimationWindowEx.CloseWindowAnimation(this, closeWindowParam);
            log.Debug($"[{_bizLogId}][{_hashCode}], close animation begin");
        }

        /// <summary>
        /// Captures the window by its handle and converts the result to a BitmapImage for the
        /// ImageBrush.
        /// </summary>
        private BitmapImage GetWindowShotCut(IntPtr intPtr)
        {
            var bitmap = WindowCaptureHelper.GetShotCutImage(intPtr);
            var bitMapImage = BitmapConveter.ConvertToBitmapImage(bitmap);
            return bitMapImage;
        }

        /// <summary>
        /// Logs when the overlay closed without going through the close animation's completion.
        /// </summary>
        private void WinAnimation_Closed(object sender, EventArgs e)
        {
            if (this.isManualClose == false)
            {
                log.Debug($"[{_bizLogId}][{_hashCode}], animationWindow closed, not manual close");
            }
        }
    }
}
