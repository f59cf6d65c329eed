namespace BIMProxy
{
    /// <summary>
    /// How a building is constructed. The numeric value is used to order buildings.
    /// </summary>
    public enum BuildingConstructionTypeEnum
    {
        Building = 0,
        Infrastructure = 1,
        Roads = 2,
        Stacking = 3,
        StructureLevels = 4,
        Districts = 5,
        Volumes = 6,
        Complex = 7
    }
}
