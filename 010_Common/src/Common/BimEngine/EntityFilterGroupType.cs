namespace Common.BimEngine
{
    /// <summary>
    /// Kinds of filter groups (ElementFilterGroup.Type, ElementFilter3D.Type) the 3D filter page
    /// treats apart. The numbers follow the app's filter types (0 property, 1 personal, 2 shared,
    /// 3 group, 4 work package, 5 activity), published files come after them.
    /// </summary>
    public static class EntityFilterGroupType
    {
        public const int WorkPackage = 4;
        public const int PublishedFiles = 6;
    }
}
