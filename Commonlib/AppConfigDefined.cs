namespace Commonlib
{
    /// <summary>
    /// Application-wide settings that pick resource paths.
    /// </summary>
    public static class AppConfigDefined
    {
        /// <summary>
        /// Folder of the current theme under Static/res/, with its own trailing separator
        /// ("dark/" gives Static/res/dark/images/...). Empty is the default theme (Static/res/images/...).
        /// </summary>
        public static string ThemeName = "";
    }
}
