// Stands in for DotSpatial.Projections' KnownCoordinateSystems: the WGS 1984 geographic system.
namespace DotSpatial.Projections
{
    public static class KnownCoordinateSystems
    {
        public static readonly GeographicSystems Geographic = new GeographicSystems();

        public class GeographicSystems
        {
            public readonly WorldSystems World = new WorldSystems();
        }

        public class WorldSystems
        {
            /// <summary>
            /// Only WGS1984 here; DotSpatial's World lists many more systems.
            /// </summary>
            public readonly ProjectionInfo WGS1984 = ProjectionInfo.FromProj4String("+proj=longlat +datum=WGS84 +no_defs");
        }
    }
}
