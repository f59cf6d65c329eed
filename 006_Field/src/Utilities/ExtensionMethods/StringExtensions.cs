namespace Field.Utilities.ExtensionMethods
{
    public static class StringExtensions
    {
        /// <summary>
        /// Defines what characters should be considered as quotes.
        /// </summary>
        private static readonly char[] QuotationCharacterArray = new char[]
        {
            '"', // U+0022 Quotation Mark
            '\'', // U+0027 Apostrophe Mark
            '«', // U+00ab Guillemet
            '»', // U+00bb Guillemet
            '‘', // U+2018 Left Single Quotation Mark
            '’', // U+2019 Right Single Quotation Mark
            '‚', // U+201a Single Low-9 Quotation Mark
            '‛', // U+201b Single High-Reversed-9 Quotation Mark
            '“', // U+201c Left Double Quotation Mark
            '”', // U+201d Right Double Quotation Mark
            '„', // U+201e Double Low-Reversed-9 Quotation Mark
            '‟', // U+201f Double High-Reversed-9 Quotation Mark
            '‹', // U+2039 Single Left-Pointing Angle Quotation
            '›', // U+203a Single Right-Pointing Angle Quotation
            '⹂', // U+2e42 Double Low-Reversed-9 Quotation Mark
        };

        /// <summary>
        /// Removes any quotation characters (both beginning and ending).
        /// </summary>
        public static string RemoveQuotations(this string originalString)
        {
            // The trim runs through runs of marks, not just one pair. For example, «"abc"» becomes
            // abc. Quote marks inside the string are left alone. A string made only of quote marks
            // becomes empty.
            return originalString
                .TrimEnd(QuotationCharacterArray)
                .TrimStart(QuotationCharacterArray);
        }
    }
}
