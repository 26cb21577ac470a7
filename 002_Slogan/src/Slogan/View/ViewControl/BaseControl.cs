/*
 * Base class for the connection-screen user controls. It raises PropertyChanged for their bindable
 * properties, applies the "LTHJ" font resource when constructed, and calls the abstract InitView
 * once the control is loaded. It also lets keyboard focus and mouse hover stand in for each other.
 * ActionEvent raises a synthetic mouse-up on DefaultButtonEle, and the down-tag helpers keep a
 * pressed flag on a FrameworkElement through an attached property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Slogan.View.ViewControl
{
    /// <summary>
    /// 基础用户控件
    /// 实现INotifyPropertyChanged接口，包含帮助方法，使表现层MVVM更容易。
    /// </summary>
    public abstract class BaseControl : UserControl, INotifyPropertyChanged
    {
        public abstract void InitView();
        public BaseControl()
        {
            // This handler is registered in the base constructor, so it runs before any Loaded
            // handler a subclass adds. A subclass handler that also calls InitView makes it run
            // twice per load, so InitView must tolerate repeated calls.
            this.Loaded += new RoutedEventHandler(BaseControl_Loaded);

            try
            {
                // TryFindResource gives null when no "LTHJ" resource is in scope, and the as cast
                // gives null when the resource is not a FontFamily. Any exception is swallowed so
                // that construction never fails over the font.
                this.FontFamily = this.TryFindResource("LTHJ") as FontFamily;
            }
            catch
            {
            }
        }

        void BaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitView();
        }
       
       public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        //默认点击元素
        public UIElement DefaultButtonEle { get; set; }

        //默认获得焦点元素
        public UIElement DefaultFocusEle { get; set; }

        //消息框执行默认的事件
        public void ActionEvent()
        {
            if (DefaultButtonEle != null)
            {
                try
                {
                    // Builds a left-button mouse-up from the primary mouse with timestamp 0 and
                    // raises it as MouseUp directly on the element. MouseUp handlers there run
                    // without a real click.
                    MouseButtonEventArgs e2 = new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0, System.Windows.Input.MouseButton.Left);
                    e2.RoutedEvent = System.Windows.Controls.Button.MouseUpEvent;

                    DefaultButtonEle.RaiseEvent(e2);
                }
                catch
                {
                }
            }
        }

        //设置鼠标进入事件
        public void UE_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                UIElement element = sender as UIElement;
                if (element != null)
                {
                    // Hovering moves keyboard focus to the element. If UE_GotKeyboardFocus is also
                    // wired to the element, that focus raises a synthetic MouseEnter back on it.
                    element.Focus();
                }
            }
            catch
            {
            }
        }


        //设置键盘获取的焦点
        public void UE_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                UIElement element = sender as UIElement;
                if (element != null)
                {
                    // Turns focus gained by keyboard into a MouseEnter on the same element, so
                    // hover-driven handlers react to focus as well. UE_LostKeyboardFocus mirrors
                    // this with MouseLeave.
                    MouseEventArgs e2 = new System.Windows.Input.MouseEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0);
                    e2.RoutedEvent = System.Windows.Controls.Button.MouseEnterEvent;

                    element.RaiseEvent(e2);
                }
            }
            catch
            {
            }
        }

        //键盘焦点丢失的方法
        public void UE_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                UIElement element = sender as UIElement;
                if (element != null)
                {
                    MouseEventArgs e2 = new System.Windows.Input.MouseEventArgs(System.Windows.Input.Mouse.PrimaryDevice, 0);
                    e2.RoutedEvent = System.Windows.Controls.Button.MouseLeaveEvent;
                    element.RaiseEvent(e2);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// 设置uic鼠标按下的标记
        /// </summary>
        /// <param name="uic"></param>
        /// <param name="isDown"></param>
        protected void SetDownEventTag(object uic, bool isDown)
        {
            if (uic is FrameworkElement)
            {
                // Only a FrameworkElement carries the flag. Any other object is ignored here and
                // reads as false in IsDownKey.
                AttachedMouseDownEvent4Element.SetIsMouseDown(uic as FrameworkElement, isDown);
            }
        }

        /// <summary>
        /// 获取uic元素的鼠标按下的标记
        /// </summary>
        /// <param name="uic"></param>
        protected bool IsDownKey(object uic)
        {
            if (uic is FrameworkElement)
            {
                return AttachedMouseDownEvent4Element.GetIsMouseDown(uic as FrameworkElement);
            }
            return false;
        }
    }
}
