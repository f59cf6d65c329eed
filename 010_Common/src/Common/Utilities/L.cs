namespace Common.Utilities
{
    /// <summary>
    /// Short hand for the texts: <c>L.T("Cancel")</c>, <c>T("Cancel")</c> (with <c>using static</c>) or
    /// <c>"Cancel".T()</c> (<see cref="StringExtensions.T"/>) gives the text in the current language
    /// (see <see cref="Language"/>).
    /// </summary>
    public static class L
    {
        /// <summary>
        /// Texts used for the same action in many places.
        /// </summary>
        public enum Action
        {
            OK,
            Cancel,
            Delete,
            DeleteDraft,
            DeletingDraft,
        }

        public static string T(string text)
        {
            return Language.Translate(text);
        }

        /// <summary>
        /// The text of <paramref name="key"/> in the current language, or
        /// <paramref name="defaultText"/> when the language has none (keys such as "dateformat"
        /// that aren't English texts themselves); without a default, as <see cref="T(string)"/>.
        /// </summary>
        public static string T(string key, string defaultText)
        {
            return Language.Translate(key, defaultText ?? key);
        }

        public static string T(Action action)
        {
            return Language.Translate(GetText(action));
        }

        public static string T(ETranslationTag tag)
        {
            return Language.Translate(tag.ToString().Replace('_', ' '));
        }

        private static string GetText(Action action)
        {
            switch (action)
            {
                case Action.OK:
                    return "OK";
                case Action.Cancel:
                    return "Cancel";
                case Action.Delete:
                    return "Delete";
                case Action.DeleteDraft:
                    return "Delete draft";
                case Action.DeletingDraft:
                    return "Deleting draft";
                default:
                    return action.ToString();
            }
        }
    }
}
