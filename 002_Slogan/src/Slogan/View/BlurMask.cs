using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Slogan.View.NewViewControl
{
    /// <summary>
    /// The Gaussian-blurred layer of EffectOwnerWindow over the phone's wallpaper.
    /// </summary>
    public class BlurMask : Border
    {
        public BlurMask()
        {
            Effect = new BlurEffect { KernelType = KernelType.Gaussian };
        }
    }
}
