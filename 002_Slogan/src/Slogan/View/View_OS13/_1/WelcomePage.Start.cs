using System.Windows;

namespace Slogan.View.View_OS13._1
{
    public partial class WelcomePage
    {
        /// <summary>
        /// The first window of the program. On its first run (ConfigDataInfoHelper.IsFirst, which
        /// also marks the run) the welcome pages, the EU ones in the EU version, whose "start"
        /// opens the home window; on every later run the home window itself.
        /// </summary>
        public static Window CreateStartWindow()
        {
            if (!ConfigDataInfoHelper.IsFirst())
            {
                return new NewHomeWindow();
            }
            if (ConstDefine.VerArea == (int)ConstDefine.AREA_TYPE.EU)
            {
                return new WelcomePage_EU();
            }
            return new WelcomePage();
        }
    }
}
