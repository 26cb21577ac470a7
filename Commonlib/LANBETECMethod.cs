namespace Commonlib
{
    public static class LANBETECMethod
    {
        /// <summary>
        /// The text of key in the current language, or "" when the table has no such key.
        /// </summary>
        public static string GetLanguageText(string key)
        {
            if (string.IsNullOrEmpty(LanguageMethod.CurrentLanPath))
            {
                LanguageMethod.InitLanguageFile();
            }
            string text;
            return LanguageMethod.Texts.TryGetValue(key, out text) ? text : "";
        }
    }
}
