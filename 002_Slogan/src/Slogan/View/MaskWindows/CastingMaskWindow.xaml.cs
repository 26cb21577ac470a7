/*
 * Keeps an overlay window laid over one element of another window and makes it follow that window
 * as it moves or the element resizes. The second constructor stores the element that gives width
 * and left edge and the element that gives height and top edge. It then subscribes to the parent
 * window's LocationChanged and the element's SizeChanged, and shows itself at once if the parent
 * is visible or waits for the parent's IsVisibleChanged otherwise. Every trigger ends in
 * OnSizeLocationChanged, including a ResetSubSizeMessage from the MVVM Light messenger. A
 * CloseCastingMaskMessage closes the window through the dispatcher, and Closing detaches the
 * handlers and clears Owner.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using Slogan.Entity.Message;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Slogan.View.MaskWindows
{
    /// <summary>
    /// CastingMaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CastingMaskWindow : GlobalBaseWindow
    {
        /// <summary>
        /// Element whose left edge and ActualWidth set the mask's horizontal position and width.
        /// </summary>
        private FrameworkElement _placementTarget;
        /// <summary>
        /// Element whose top edge and ActualHeight set the mask's vertical position and height.
        /// </summary>
        private FrameworkElement _heightTarget;

        /// <summary>
        /// Factor multiplied into the screen coordinates before they are assigned to Left and Top;
        /// it is read once per instance, when the instance is created.
        /// </summary>
        public double dpi = LANBETECMethod.GetSystemDPI();

        /// <summary>
        /// Only loads the XAML; no tracking handlers are attached, so a mask built this way does
        /// not follow any element.
        /// </summary>
        public CastingMaskWindow()
        {
            InitializeComponent();
        }


        public CastingMaskWindow(FrameworkElement placementTarget, FrameworkElement heightTarget)
        {
            InitializeComponent();
            this.Loaded += CastingMaskWindow_Loaded;
            this.Unloaded += CastingMaskWindow_Unloaded;
            this.Closing += CastingMaskWindow_Closing;
            _placementTarget = placementTarget;
            this._heightTarget = heightTarget;
            // The subscriptions below are made on the window hosting placementTarget, so
            // placementTarget must already be inside a window's visual tree.
            var parent = Window.GetWindow(placementTarget);
            parent.LocationChanged += Owner_LocationChanged;
            // SizeChanged shares the LocationChanged handler because both only need the bounds
            // recalculated.
            this._placementTarget.SizeChanged += Owner_LocationChanged;
            // OnSizeLocationChanged reads Owner's presentation source, so setting Owner,
            // positioning and showing are all deferred until the parent is visible.
            if (parent.IsVisible)
            {
                this.Owner = parent;
                this.OnSizeLocationChanged();
                this.Show();
            }
            else
            {
                parent.IsVisibleChanged += Owner_IsVisibleChanged;
            }

        }

        /// <summary>
        /// Deferred path of the constructor: it acts only when the parent becomes visible, and it
        /// stays subscribed until Closing removes it.
        /// </summary>
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var parent = (sender as Window);
                if ((sender as Window).IsVisible)
                {
                    this.Owner = parent;
                    this.OnSizeLocationChanged();
                    this.Show();


                }
            }
            catch { }
        }

        /// <summary>
        /// Detaches all three handlers so the parent and target stop calling into this window; any
        /// exception while detaching is swallowed.
        /// </summary>
        private void CastingMaskWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Owner.IsVisibleChanged -= Owner_IsVisibleChanged;
                Owner.LocationChanged -= Owner_LocationChanged;
                this._placementTarget.SizeChanged -= Owner_LocationChanged;
                Owner = null;
            }
            catch { }
        }

        /// <summary>
        /// Maps both elements' origins into Owner coordinates, converts them to device pixels with
        /// the owner's TransformToDevice, then to screen pixels with ClientToScreen. For example,
        /// at a device scale of 1.5 a target at (100,40) becomes (150,60) before ClientToScreen
        /// adds the client area's screen offset.
        /// </summary>
        private void OnSizeLocationChanged()
        {
            try
            {
                Point pPlace = this._placementTarget.TranslatePoint(new Point(), Owner);
                Point pHeight = this._heightTarget.TranslatePoint(new Point(), Owner);
                var oSize = new Point(this._placementTarget.ActualWidth, this._heightTarget.ActualHeight);


                // Width and Height are in device-independent units; MoveWindow below resizes the
                // native window in pixels.
                this.Width = this._placementTarget.ActualWidth;
                this.Height = this._heightTarget.ActualHeight;
                System.Windows.Interop.HwndSource source = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(Owner);
                System.Windows.Media.CompositionTarget ct = source.CompositionTarget;
                pPlace = ct.TransformToDevice.Transform(pPlace);
                pHeight = ct.TransformToDevice.Transform(pHeight);
                oSize = ct.TransformToDevice.Transform(oSize);
                Win32.POINT ptOrg = new Win32.POINT(pPlace);
                Win32.ClientToScreen(source.Handle, ref ptOrg);
                Win32.POINT ptOrgH = new Win32.POINT(pHeight);
                Win32.ClientToScreen(source.Handle, ref ptOrgH);
                this.Left = ptOrg.X * dpi;
                this.Top = ptOrgH.Y * dpi;
                Win32.POINT oPtSize = new Win32.POINT(oSize);
                // The native handle exists only once the window has an HWND source; before that,
                // only the WPF Left, Top, Width and Height are set.
                if (PresentationSource.FromVisual(this) != null)
                    Win32.MoveWindow(((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).Handle, Convert.ToInt32(ptOrg.X), Convert.ToInt32(ptOrgH.Y), oPtSize.X, oPtSize.Y, true);



            }
            catch { }
        }
        /// <summary>
        /// Unregister removes both messenger registrations made in Loaded.
        /// </summary>
        private void CastingMaskWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void CastingMaskWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<CloseCastingMaskMessage>(this, ClosCastMaskAct);
            Messenger.Default.Register<ResetSubSizeMessage>(this, ResetSubSizeMessageAct);

        }

        private void ResetSubSizeMessageAct(ResetSubSizeMessage obj)
        {
            try
            {
                this.OnSizeLocationChanged();
            }
            catch { }
        }

        /// <summary>
        /// BeginInvoke queues Close on the window's dispatcher, whichever thread sent the message.
        /// </summary>
        private void ClosCastMaskAct(CloseCastingMaskMessage obj)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Close();
            }));

        }

        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            OnSizeLocationChanged();
        }

    }
    /// <summary>
    /// Carries no data; the message type alone makes each registered mask window close.
    /// </summary>
    public class CloseCastingMaskMessage
    {
        public CloseCastingMaskMessage()
        {
        }
    }
    public class ShowCastingMaskMessage
    {
        public ShowCastingMaskMessage()
        {

        }
    }
}
