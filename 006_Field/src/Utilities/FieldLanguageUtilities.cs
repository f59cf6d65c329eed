/*
 * Chooses and loads the app's UI language. A device or project language is mapped to a supported
 * language ID. User settings decide between the project language and the user's own. Downloaded
 * language files are saved and preferred on load; otherwise the embedded language file is combined
 * with entries from a tab-separated static table and loaded into Language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Service;

namespace Field.Utilities
{
    public class FieldLanguageUtilities
    {
        public const string DEFAULT_LANGUAGE = "en-us";

        /// <summary>
        /// Rebuilt and re-sorted by language name on every access, so each caller gets a fresh
        /// list.
        /// </summary>
        public static List<Translation> Translations => new List<Translation>()
        {
            new Translation {CountryKey = "DK", LanguageID = "da-dk", LanguageName = "Danish"},
            new Translation {CountryKey = "NL", LanguageID = "nl-nl", LanguageName = "Dutch"},
            new Translation {CountryKey = "US", LanguageID = DEFAULT_LANGUAGE, LanguageName = "English"},
            new Translation {CountryKey = "FI", LanguageID = "fi-fi", LanguageName = "Finnish"},
            new Translation {CountryKey = "FR", LanguageID = "fr-fr", LanguageName = "French"},
            new Translation {CountryKey = "DE", LanguageID = "de-de", LanguageName = "German"},
            new Translation {CountryKey = "LT", LanguageID = "lt-lt", LanguageName = "Lithuanian"},
            new Translation {CountryKey = "NO", LanguageID = "nb-no", LanguageName = "Norwegian"},
            new Translation {CountryKey = "BR", LanguageID = "pt-br", LanguageName = "Portuguese (Brazil)"},
            new Translation {CountryKey = "SE", LanguageID = "sv-se", LanguageName = "Swedish" },
            new Translation {CountryKey = "ES", LanguageID = "es-es", LanguageName = "Spanish" },
        }
       .OrderBy(x => x.LanguageName.Pad10())
       .ToList();

        public static void LoadLanguage(string languageID)
        {
            try
            {
                // The ID is lowercased, and a null or blank ID falls back to en-us before either
                // source is tried.
                languageID = languageID?.ToLower();
                languageID = languageID.IsNullOrWhiteSpace() ? DEFAULT_LANGUAGE : languageID;
                // If we find a downloaded file use this
                if (!Language.TryLoadFromSavedLanguageFile(languageID))
                {
                    // Otherwise load the embedded language file together with the static values
                    LoadLanguageFromEmbeddedFile(languageID);
                }
            }
            catch (Exception e)
            {
                // Any failure is reported and not rethrown, so callers go on without an exception.
                e.ReportError();
            }
        }

        public static void LoadLanguageForDevice()
        {
            LoadLanguage(GetLanguageID(DependencyServiceFactory.AppUtils.GetDeviceLanguage()));
        }

        public static string GetLanguageID(string lang)
        {
            if (lang.IsNullOrWhiteSpace()) return DEFAULT_LANGUAGE;

            string lowerLang = lang.ToLower();
            // Only the first two letters are matched against the supported IDs. For example,
            // "de-AT" becomes "de" and selects "de-de", while a prefix that matches no ID gives
            // en-us.
            if (lowerLang.Length >= 2) lowerLang = lowerLang.Substring(0, 2);

            return Translations.FirstOrDefault(x => x.LanguageID.StartsWith(lowerLang))?.LanguageID ?? DEFAULT_LANGUAGE;
        }

        public static string GetPreferredLanguage(string projectLanguage)
        {
            projectLanguage = projectLanguage.IsNullOrWhiteSpace() ? DEFAULT_LANGUAGE : projectLanguage;

            // When the user has opted out of the project language, their stored language ID is
            // returned as is, even if blank; otherwise a blank project language becomes en-us.
            if (!UserData.UseProjectLanguage) return UserData.UserLanguageID;

            return projectLanguage;
        }

        public static void UpdateUserLanguageData(ResponseProject2 r)
        {
            // Settings are saved first. The language file is then stored under the preferred ID,
            // but only when the project has a language set.
            UserData.UseProjectLanguage = r.UseProjectLanguage;
            UserData.UserLanguageID = r.UserLanguageID;
            UserData.SaveSettings();

            if (!r.Project.LanguageID.IsNullOrWhiteSpace())
                Language.SaveLanguageFile(GetPreferredLanguage(r.Project.LanguageID), r.LanguageFile);
        }

        public static void UpdateUserLanguageData(bool useProjectLanguage, string userLanguageID, string languageID, string languageFile)
        {
            UserData.UseProjectLanguage = useProjectLanguage;
            UserData.UserLanguageID = userLanguageID;
            UserData.SaveSettings();

            // Same steps as the overload above, with the values passed in directly.
            if (!languageID.IsNullOrWhiteSpace())
                Language.SaveLanguageFile(GetPreferredLanguage(languageID), languageFile);
        }

        private static void LoadLanguageFromEmbeddedFile(string languageID)
        {
            // Resource names take the form Field.Resources.LanguageFiles.<id>.txt.
            string fileName = GetFieldResourcePath(languageID + ".txt");
            string fileContent = Language.GetEmbeddedResourceContent(typeof(FieldLanguageUtilities), fileName);
            string lowerCaseValues = GetStaticValueForLanguage(languageID);

            // Trimming the file and adding a newline keeps the first static entry from joining the
            // embedded file's last line.
            string combinedContent = string.Concat(fileContent.TrimEnd(), "\n", lowerCaseValues);
            Language.LoadFromString(languageID, combinedContent);

        }

        private static string GetStaticValueForLanguage(string langID)
        {
            // Line endings are normalized so CRLF resources split into the same lines. The first
            // line is a tab-separated header whose column positions identify the languages.
            var allLines = Language.GetEmbeddedResourceContent(typeof(FieldLanguageUtilities), GetFieldResourcePath($"static.txt")).Replace("\r\n", "\n").Split('\n');
            string fileContent = string.Empty;
            // Lookup of languageID to column index
            List<string> finalLanguagePriorityList = [];
            for (int i = 0; i < allLines.Length; i++)
            {
                var line = allLines[i];
                if (i == 0)
                {
                    // Parse header
                    finalLanguagePriorityList = line.Split('\t').ToList();
                }
                else
                {
                    // Return translation for corresponding string
                    if (!line.IsNullOrWhiteSpace())
                    {
                        // Fetch the language prio
                        int langPrio = finalLanguagePriorityList.IndexOf(langID);
                        // Column 0 is the key and column 1 the fallback text. If the language is
                        // not in the header, IndexOf gives -1 and ElementAtOrDefault returns null,
                        // so the fallback is used. Example: with header column 2 named da-dk, the
                        // line "Save\tSave\tGem" yields "Save\tGem".
                        List<string> lineTokens = line.Split('\t').ToList();
                        string? possibleTranslation = lineTokens.ElementAtOrDefault(langPrio); // Auto null if out of range
                        string key = lineTokens[0];
                        string englishTranslation = lineTokens[1];
                        // Find the first avilbale tranlsation
                        string answer = string.IsNullOrWhiteSpace(possibleTranslation) ? englishTranslation : possibleTranslation!;
                        // Blank lines are skipped; every other line appends one key, tab, text
                        // entry.
                        fileContent += $"{key}\t{answer}\n";
                    }
                }
            }
            return fileContent;
        }

        private static string GetFieldResourcePath(string fileNameWithExtension)
        {
            return $"Field.Resources.LanguageFiles.{fileNameWithExtension}";
        }
    }

    /// <summary>
    /// One supported language, with its display name, its lowercase language ID and a two-letter
    /// country key.
    /// </summary>
    public class Translation
    {
        public string LanguageName { get; set; }
        public string LanguageID { get; set; }
        public string CountryKey { get; set; }
    }
}
