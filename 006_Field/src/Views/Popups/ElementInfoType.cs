namespace Field.Views.Popups
{
    /// <summary>
    /// Defines the kind of objects this popup is representing
    /// </summary>
    public enum ElementInfoType
    {
        /// <summary>
        /// A room
        /// </summary>
        Room,

        /// <summary>
        /// A 3D element
        /// </summary>
        Element3D
    }
}
