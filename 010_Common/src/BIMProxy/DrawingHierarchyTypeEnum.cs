namespace BIMProxy
{
    /// <summary>
    /// The kind of a node in a site's drawing hierarchy, as the BIM proxy reports it.
    /// </summary>
    public enum DrawingHierarchyTypeEnum
    {
        Sites,
        Site,
        Buildings,
        Building,
        Level,
        Folder,
        Drawing,
        Map,
        DesignObject
    }
}
