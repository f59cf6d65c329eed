/*
 * Describes one selectable map type and is identified only by its match name, so instances built
 * separately still compare equal when they refer to the same map. The standard and satellite
 * entries use fixed match names, while custom entries built from stored map settings get a prefix
 * followed by their numeric id. The custom constructor also picks a provider-specific map type
 * object and records whether the entry is the default map.
 */
using System;
using Common.Models;
using Common.Utilities;
using Field.Models;
using Field.Service;

namespace Field.Controls
{
    public class MapTypeItem
    {
        public const string STANDARD_MAP_MATCH_NAME = "Standard_Map_Match_Name";
        public const string SATELLITE_MAP_MATCH_NAME = "Satellite_Map_Match_Name";
        
        private const string MATCH_NAME_PREFIX = "CustomMapID_";

        public readonly string MatchName;
        public readonly string Name;
        public readonly MapTypeBase MapTypeInfo;
        public readonly string ThumbnailURL;
        public readonly bool IsDefaultMap;
        
        /// <summary>
        /// Shared by every entry kind; IsDefaultMap is left false unless the public constructor
        /// sets it.
        /// </summary>
        private MapTypeItem(string name, string matchName, string thumbnailUrl, MapTypeBase mapTypeInfo)
        {
            Name = name;
            MatchName = matchName;
            ThumbnailURL = thumbnailUrl;
            MapTypeInfo = mapTypeInfo;
        }

        public MapTypeItem(APP_CustomMapType customMapType):
            this(customMapType.Name, CreateMatchName(customMapType.ID), customMapType.ThumbnailURL, GetCustomMapType(customMapType))
        {
            IsDefaultMap = customMapType.IsDefaultMap;
        }

        /// <summary>
        /// An id of 7 gives "CustomMapID_7", which keeps custom names apart from the two fixed
        /// ones.
        /// </summary>
        public static string CreateMatchName(int id)
        {
            return MATCH_NAME_PREFIX + id;
        }
        
        /// <summary>
        /// Each access creates a new instance, but Equals compares MatchName, so all of these
        /// instances are equal to one another.
        /// </summary>
        public static MapTypeItem StandardMap => new MapTypeItem(L.T("Standard"), STANDARD_MAP_MATCH_NAME, "StandardMap.png", new StandardMapType());
        
        public static MapTypeItem SatelliteMap => new MapTypeItem(L.T("Satellite"), SATELLITE_MAP_MATCH_NAME, "SatelliteMap.png", new SatelliteMapType());
        
        private static MapTypeBase GetCustomMapType(APP_CustomMapType customMapType)
        {
            // Any provider value other than the two handled below throws, so the public
            // constructor fails for such settings.
            CustomMapProviderTypeEnum providerType = (CustomMapProviderTypeEnum) customMapType.ProviderType;
            switch (providerType)
            {
                case CustomMapProviderTypeEnum.Mapbox:
                    return new CustomMapType(customMapType);
                case CustomMapProviderTypeEnum.WMTS:
                    return new WmtsMapType(customMapType);
                default:
                    throw new ArgumentOutOfRangeException(nameof(providerType), providerType, null);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is MapTypeItem item && MatchName == item.MatchName;
        }

        public override int GetHashCode()
        {
            return MatchName.GetHashCode();
        }

        /// <summary>
        /// Treats every match name other than the two fixed ones as custom.
        /// </summary>
        public static bool IsCustomMapType(MapTypeItem item)
        {
            return item.MatchName != SATELLITE_MAP_MATCH_NAME && item.MatchName != STANDARD_MAP_MATCH_NAME;
        }
    }
}
