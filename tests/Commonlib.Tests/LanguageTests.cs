/*
 * Checks the text lookup against the language tables through static state: TextIn sets the
 * language name, reloads the table and looks a key up. Every test changes the same statics, so
 * they rely on xUnit running the tests of one class one at a time.
 */
using Xunit;

namespace Commonlib.Tests
{
    /// <summary>
    /// The texts: the table of the current language, English where a language or a key has none.
    /// </summary>
    public class LanguageTests
    {
        private static string TextIn(string language, string key)
        {
            SystemInfoes.CurrentLanguageName = language;
            LanguageMethod.InitLanguageFile();
            return LANBETECMethod.GetLanguageText(key);
        }

        [Fact]
        public void TextComesFromTheTableOfTheCurrentLanguage()
        {
            Assert.Equal("立即安装", TextIn("SimplifiedChinese", "Button_SetUp"));
            Assert.Equal("Install now", TextIn("English", "Button_SetUp"));
        }

        [Fact]
        public void LanguageWithoutTableFallsBackToEnglish()
        {
            Assert.Equal("Install now", TextIn("zh-TW", "Button_SetUp"));
            // CurrentLanPath names the embedded table that was actually loaded.
            Assert.Equal("Commonlib.Language.English.txt", LanguageMethod.CurrentLanPath);
        }

        [Fact]
        public void KeyMissingFromTheCurrentTableComesFromEnglish()
        {
            Assert.Equal("Scan to connect", TextIn("SimplifiedChinese", "QR_CONNECT_TITLE"));
            // The Chinese table stays loaded; only the missing key is taken from English.
            Assert.Equal("Commonlib.Language.SimplifiedChinese.txt", LanguageMethod.CurrentLanPath);
        }

        [Fact]
        public void LanguageSetAfterTheTableWasLoadedTakesEffect()
        {
            // The installer loads the table at start, then /lan sets the language.
            TextIn("SimplifiedChinese", "Button_SetUp");
            // There is no InitLanguageFile call here, so the lookup itself must notice the changed
            // language.
            SystemInfoes.CurrentLanguageName = "English";
            Assert.Equal("Install now", LANBETECMethod.GetLanguageText("Button_SetUp"));
        }

        [Fact]
        public void MissingKeyGivesEmptyText()
        {
            // A key found in no table gives an empty string, neither null nor the key itself.
            Assert.Equal("", TextIn("English", "NO_SUCH_KEY"));
        }
    }
}
