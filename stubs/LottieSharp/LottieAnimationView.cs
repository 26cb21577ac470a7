// Stand-in for LottieSharp's WPF animation view (not served; an animation renderer is not rebuilt): a plain control that keeps the animation file it is given and whether it plays; nothing is drawn.
using System.Windows.Controls;

namespace LottieSharp.WPF
{
    public class LottieAnimationView : Control
    {
        /// <summary>
        /// The path of the animation's JSON file.
        /// </summary>
        public string FileName { get; set; }

        public bool IsPlaying { get; private set; }

        public void PlayAnimation()
        {
            IsPlaying = true;
        }

        public void StopAnimation()
        {
            IsPlaying = false;
        }
    }
}
