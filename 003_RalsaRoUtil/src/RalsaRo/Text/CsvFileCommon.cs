namespace RalsaRo.Text
{
    public abstract class CsvFileCommon
    {
        /// <summary>
        /// Delimiter and Quote live in slots 0 and 1 of this per-instance array, so setting them
        /// changes which characters count as special.
        /// </summary>
        protected char[] SpecialChars = { ',', '"', '\r', '\n' }; // We add line break characters at the end as they also counts as special
        const int DelimiterIndex = 0;
        const int QuoteIndex = 1;
        public char Delimiter { get { return SpecialChars[DelimiterIndex]; } set { SpecialChars[DelimiterIndex] = value; } }
        public char Quote { get { return SpecialChars[QuoteIndex]; } set { SpecialChars[QuoteIndex] = value; } }
    }
}
