namespace Field.Utilities
{
    /// <summary>
    /// Describes what kind of filters this is. There is three alternatives:
    /// - ShowAll: which is default,
    /// - ShowAllWithout: showing all except the ones in the list,
    /// - ShowSelectedItems: only shows items which are in the list.
    /// </summary>
    public enum FilterSelectionType
    {
        // Shows all, filters are not applied.
        ShowAll,

        // Shows all without listed items.
        ShowAllWithout,

        // Shows only listed items.
        ShowSelectedItems
    }
}
