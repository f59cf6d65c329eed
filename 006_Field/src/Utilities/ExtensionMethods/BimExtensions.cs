/*
 * Maps a building's construction type to an icon file name and a tint colour, using parallel
 * switches. Types other than Building and Roads get a null icon and Color.Default, so callers must
 * handle a missing icon.
 */
using Common.Utilities;
using Xamarin.Forms;

namespace Field.Utilities.ExtensionMethods
{
    public static class BimExtensions
    {
        public static string GetIcon(this BIMProxy.ViewBuilding building)
        {
            switch (building.ConstructionType)
            {
                case BIMProxy.BuildingConstructionTypeEnum.Building:
                    // Both platform arguments name the same file for buildings, while roads use a
                    // different file for each of the two arguments.
                    return CalbedexUtil.OnPlatform("BuildingSelected.png", "BuildingSelected.png");
                case BIMProxy.BuildingConstructionTypeEnum.Roads:
                    return CalbedexUtil.OnPlatform("RoadsSelected.png", "Roads.png");
                default:
                    return null;
            }
        }

        public static Color GetIconTint(this BIMProxy.ViewBuilding building)
        {
            switch (building.ConstructionType)
            {
                case BIMProxy.BuildingConstructionTypeEnum.Building:
                    return CalbedexColors.GrayDim;
                case BIMProxy.BuildingConstructionTypeEnum.Roads:
                    return CalbedexColors.Gray;
                default:
                    return Color.Default;
            }
        }
    }
}
