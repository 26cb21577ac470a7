/*
 * Keeps the language-text keys of the OS 13 pages as constants whose values equal their names.
 * Each key is then written once, and a misspelt constant fails to compile.
 */
namespace Slogan.Utils
{
    /// <summary>
    /// The language keys of the OS 13 pages, named as the keys themselves: pass one to
    /// LANBETECMethod.GetLanguageText.
    /// </summary>
    public static class OS13OSHARESTRING
    {
        /// <summary>
        /// Unlike the others, NEWSTRING_0111 has no OS130 prefix. Its value is still passed on as
        /// the key itself.
        /// </summary>
        public const string NEWSTRING_0111 = "NEWSTRING_0111";
        public const string OS130OSHARESTRING_0135 = "OS130OSHARESTRING_0135";
        public const string OS130OSHARESTRING_0137 = "OS130OSHARESTRING_0137";
        public const string OS130OSHARESTRING_0142 = "OS130OSHARESTRING_0142";
        public const string OS130OSHARESTRING_0143 = "OS130OSHARESTRING_0143";
        public const string OS130OSHARESTRING_0146 = "OS130OSHARESTRING_0146";
        public const string OS130OSHARESTRING_0180 = "OS130OSHARESTRING_0180";
        public const string OS130OSHARESTRING_0181 = "OS130OSHARESTRING_0181";
        public const string OS130OSHARESTRING_0182 = "OS130OSHARESTRING_0182";
        public const string OS130OSHARESTRING_0218 = "OS130OSHARESTRING_0218";
    }
}
