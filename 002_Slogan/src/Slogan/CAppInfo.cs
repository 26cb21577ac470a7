/*
 * Plain data holder with four settable properties, packagename, app_name, iconpath and displayid,
 * and no behavior.
 */
using static System.Net.Mime.MediaTypeNames;

namespace Slogan
{
    public class CAppInfo
    {
        public string packagename { get; set; }
        public string app_name { get; set; }
        public string iconpath { get; set; }
        public int displayid { get; set; }
    }
}
