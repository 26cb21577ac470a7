// Stand-in for LottieSharp's WPF animation view (not served; an animation renderer is not rebuilt): a plain control that lets the welcome pages load.
using System.Windows.Controls;

namespace LottieSharp.WPF
{
    public class LottieAnimationView : Control
    {
    }
}
