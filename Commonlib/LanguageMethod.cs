using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Commonlib
{
    /// <summary>
    /// Loads the language table of SystemInfoes.CurrentLanguageName. The tables ship inside this
    /// assembly (Language/*.txt); a language without a table falls back to English, and so does
    /// a key that the language's table lacks.
    /// </summary>
    public static class LanguageMethod
    {
        private const string DefaultLanguage = "English";

        /// <summary>
        /// The table in use; empty until a table is loaded, so that the next lookup loads one.
        /// </summary>
        public static string CurrentLanPath = "";

        internal static Dictionary<string, string> Texts = new Dictionary<string, string>();

        /// <summary>
        /// The English table, for the keys that the current table lacks.
        /// </summary>
        internal static Dictionary<string, string> DefaultTexts = new Dictionary<string, string>();

        public static void InitLanguageFile()
        {
            string defaultPath = "Commonlib.Language." + DefaultLanguage + ".txt";
            string path = "Commonlib.Language." + SystemInfoes.CurrentLanguageName + ".txt";
            Stream stream = typeof(LanguageMethod).Assembly.GetManifestResourceStream(path);
            if (stream == null)
            {
                path = defaultPath;
                stream = typeof(LanguageMethod).Assembly.GetManifestResourceStream(path);
            }
            Dictionary<string, string> texts = ReadTable(stream);
            DefaultTexts = path == defaultPath ? texts : ReadTable(typeof(LanguageMethod).Assembly.GetManifestResourceStream(defaultPath));
            Texts = texts;
            CurrentLanPath = path;
        }

        private static Dictionary<string, string> ReadTable(Stream stream)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // KEY=text; the text may itself hold '='. Lines starting with '#' are comments.
                    int split = line.IndexOf('=');
                    if (split > 0 && !line.StartsWith("#", StringComparison.Ordinal))
                    {
                        texts[line.Substring(0, split).Trim()] = line.Substring(split + 1);
                    }
                }
            }
            return texts;
        }
    }
}
