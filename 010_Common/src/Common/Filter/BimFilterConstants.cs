namespace Common.Filter
{
    /// <summary>
    /// Property keys the BIM filters and element callouts look elements up by.
    /// </summary>
    public static class BimFilterConstants
    {
        /// <summary>
        /// The key of the element's IFC Name attribute among its properties (the entry the app
        /// adds after the parameters and built-in values).
        /// </summary>
        public const string IfcNameAttributeStr = "Name";
    }
}
