using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Common.Utilities
{
    /// <summary>
    /// The texts of the current language. A language file is plain text, one text a line:
    /// the English text (the key), a tab, and the translation. A key with no translation, or a
    /// blank one, shows as the English text itself. "\n" in a file stands for a line break.
    /// </summary>
    public static class Language
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, string> s_texts = new Dictionary<string, string>();
        private static readonly HashSet<string> s_untranslatedKeys = new HashSet<string>();

        /// <summary>
        /// The folder downloaded language files are kept in; the app's own data folder by default.
        /// </summary>
        public static string LanguageFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LanguageFiles");

        /// <summary>
        /// The ID (e.g. "da-dk") of the loaded language; null before any is loaded.
        /// </summary>
        public static string LanguageID { get; private set; }

        /// <summary>
        /// The culture of the loaded language (dates, numbers); the device's when none is loaded
        /// or the ID names no culture.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                var id = LanguageID;
                if (string.IsNullOrWhiteSpace(id))
                    return CultureInfo.CurrentCulture;
                try
                {
                    return CultureInfo.GetCultureInfo(id);
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.CurrentCulture;
                }
            }
        }

        /// <summary>
        /// Shows the keys instead of the translations (for checking which text is which).
        /// </summary>
        public static bool ShowTranslationKeys { get; set; }

        /// <summary>
        /// Shows the translation followed by its English key.
        /// </summary>
        public static bool ShowDoubleText { get; set; }

        public static string Translate(string key)
        {
            return Translate(key, key);
        }

        /// <summary>
        /// The translation of <paramref name="key"/>, or <paramref name="fallback"/> when the
        /// language has none.
        /// </summary>
        public static string Translate(string key, string fallback)
        {
            if (key == null)
                return fallback;
            if (ShowTranslationKeys)
                return key;

            string text;
            lock (s_lock)
            {
                if (!s_texts.TryGetValue(key, out text) || string.IsNullOrWhiteSpace(text))
                {
                    if (key.Length > 0)
                        s_untranslatedKeys.Add(key);
                    return fallback;
                }
            }

            return ShowDoubleText && text != key ? text + " (" + key + ")" : text;
        }

        /// <summary>
        /// The singular text for 1, else the plural one with the number put in for {0}.
        /// </summary>
        public static string TranslateNumber(this int number, string singular, string plural)
        {
            return number == 1 ? Translate(singular) : string.Format(Translate(plural), number);
        }

        /// <summary>
        /// As <see cref="TranslateNumber(int, string, string)"/>, with a text of its own for 0.
        /// </summary>
        public static string TranslateNumber(this int number, string zero, string singular, string plural)
        {
            return number == 0 ? string.Format(Translate(zero), number) : TranslateNumber(number, singular, plural);
        }

        /// <summary>
        /// Turns the escaped line breaks ("\n" written as two characters) of a server or file text
        /// into real ones.
        /// </summary>
        public static string FixNewLines(string text)
        {
            return text?.Replace("\\r\\n", "\n").Replace("\\n", "\n");
        }

        /// <summary>
        /// Parses a language file and makes it the current language.
        /// </summary>
        public static void LoadFromString(string languageID, string content)
        {
            var texts = new Dictionary<string, string>();
            foreach (var rawLine in (content ?? "").Replace("\r\n", "\n").Split('\n'))
            {
                int tab = rawLine.IndexOf('\t');
                if (tab <= 0)
                    continue;
                string key = FixNewLines(rawLine.Substring(0, tab));
                string value = FixNewLines(rawLine.Substring(tab + 1).TrimEnd('\r'));
                // The first line of a key wins, like a header above its repeats.
                if (!texts.ContainsKey(key))
                    texts[key] = value;
            }

            lock (s_lock)
            {
                s_texts = texts;
                s_untranslatedKeys.Clear();
                LanguageID = languageID;
            }
        }

        private static string GetLanguageFilePath(string languageID)
        {
            return Path.Combine(LanguageFolder, languageID.ToLowerInvariant() + ".txt");
        }

        /// <summary>
        /// Keeps a downloaded language file for later starts. Nothing is stored for a blank file.
        /// </summary>
        public static void SaveLanguageFile(string languageID, string content)
        {
            if (string.IsNullOrWhiteSpace(languageID) || string.IsNullOrWhiteSpace(content))
                return;
            Directory.CreateDirectory(LanguageFolder);
            File.WriteAllText(GetLanguageFilePath(languageID), content, Encoding.UTF8);
        }

        /// <summary>
        /// Loads the stored file of the language; false when none is stored.
        /// </summary>
        public static bool TryLoadFromSavedLanguageFile(string languageID)
        {
            if (string.IsNullOrWhiteSpace(languageID))
                return false;
            var path = GetLanguageFilePath(languageID);
            if (!File.Exists(path))
                return false;
            LoadFromString(languageID.ToLowerInvariant(), File.ReadAllText(path, Encoding.UTF8));
            return true;
        }

        public static void ClearCachedLanguageFiles()
        {
            if (Directory.Exists(LanguageFolder))
                Directory.Delete(LanguageFolder, true);
        }

        /// <summary>
        /// The text of a resource embedded in the assembly of <paramref name="type"/>; empty when
        /// there is no such resource.
        /// </summary>
        public static string GetEmbeddedResourceContent(Type type, string resourceName)
        {
            Assembly assembly = type.GetTypeInfo().Assembly;
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return string.Empty;
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The keys asked for since the language was loaded that it has no translation of, a key a line.
        /// </summary>
        public static string GetUnstranslatedKeysString()
        {
            lock (s_lock)
                return string.Join("\n", s_untranslatedKeys.OrderBy(k => k, StringComparer.Ordinal));
        }
    }
}
