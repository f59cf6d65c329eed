/*
 * Provides helpers for BIM views: flattening an element's properties into key/value pairs, judging
 * whether the project may contain buildings, choosing a display name and color, measuring the
 * distance between two drawing points, and picking the room under a map position.
 * ProjectPotentiallyContainsBuildings reads the shared ProjectCache singleton, and every caller
 * shares the one static ElementFilterManager instance.
 */
using System.Linq;
using System.Collections.Generic;
using BimServer.Shared.Lucene;
using Common.DependencyServices;
using Common.Models;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Common.Utilities;
using Field.Models;
using Field.Caching;
using Xamarin.Forms;

namespace Field.Utilities
{
    /// <summary>
    /// BIM utilities
    /// </summary>
    public static class BimUtilities
    {
        /// <summary>
        /// Converts a ViewElementUI to BimElementProperites.
        /// </summary>
        public static List<BimServer.Shared.Lucene.ViewElementUI.KeyValue> GetBimElementPropertiesFromViewElementUI(ViewElementUI viewElement)
        {
            // A null viewElement makes properties null, so the ?. calls below are skipped and null
            // is returned. Otherwise the list holds Properties, then NativesProperties, then a
            // "Name" entry last, and duplicate keys are kept.
            List<BimServer.Shared.Lucene.ViewElementUI.KeyValue> properties =
                viewElement?.Properties.Select(p => new BimServer.Shared.Lucene.ViewElementUI.KeyValue() { Key = p.Key, Value = p.Value })
                .ToList();

            properties?.AddRange(viewElement.NativesProperties.Select(p => new BimServer.Shared.Lucene.ViewElementUI.KeyValue() { Key = p.Key, Value = p.Value }));

            properties?.Add(new BimServer.Shared.Lucene.ViewElementUI.KeyValue() { Key = "Name", Value = viewElement.Name });

            return properties;
        }

        public static bool ProjectPotentiallyContainsBuildings()
        {
            // The cached building list is consulted only when BIM data is loaded, not updating,
            // and the internet is available. In any other state the answer is true, so callers
            // treat an unknown state as possibly containing buildings.
            return ProjectCache.Instance.Bim.DataLoaded && !ProjectCache.Instance.Bim.Updating &&
                   DependencyServiceFactory.AppUtils.IsInternetAvailable()
                ? ProjectCache.Instance.Bim.Buildings?.Any() == true
                : true;
        }

        public static readonly ElementFilterManager ElementFilterManager = new ElementFilterManager();

        /// <summary>
        /// Gets the display name of an element
        /// </summary>
        public static (string DisplayName, Color DisplayColor) GetElementDisplayNameAndColor(string name, string category)
        {
            // The name wins over the category; whitespace-only values count as missing, and only
            // the translated "Unnamed" fallback is gray.
            if (!string.IsNullOrWhiteSpace(name))
            {
                return (name, CalbedexColors.Black);
            }
            if (!string.IsNullOrWhiteSpace(category))
            {
                return (category, CalbedexColors.Black);
            }

            return (L.T("Unnamed"), CalbedexColors.Gray);
        }

        /// <summary>
        /// The distance between the two points given the current BimSelection's scale and mapping.
        /// </summary>
        public static double GetDistance(BimSelection selection, Double2 point1, Double2 point2)
        {
            // Three cases are tried in order: a drawing scale multiplies the raw 2D length, for
            // example (0,0) to (3,4) with scale 0.5 gives 5 × 0.5 = 2.5. Drawing geometry or a
            // placed level measures in 3D through the mapping. Anything else returns the plain 2D
            // length.
            if (selection?.BimDrawing?.Scale.HasValue == true)
            {
                double diff = (point2 - point1).Length();
                double scale = selection.BimDrawing.Scale.Value;
                return diff * scale;
            }

            if (selection?.BimDrawing?.Geometry != null
                || selection?.Level?.IsPlaced() == true)
            {
                // The selection is non-null here, because one of the conditions above was true.
                Mapping2D3D mapping = selection.Mapping;
                Double3 p1 = mapping.To3D(point1);
                Double3 p2 = mapping.To3D(point2);
                return (p1 - p2).Length();
            }

            return (point2 - point1).Length();
        }

        /// <summary>
        /// Among the rooms whose polygon contains the point, the one with the smallest bounding-box
        /// area wins; for example, boxes of 10×10 and 4×5 both containing it give the 4×5 room
        /// (area 20). Null is returned when rooms is null or none contains the point.
        /// </summary>
        public static RoomDrawingPolygon GetRoom(this Double2 mapPosition, List<RoomDrawingPolygon> rooms, double pixelScale)
        {
            if (rooms == null)
            {
                return null;
            }

            return
                //Order by area of bounding box
                rooms?.Where(room => room.Polygon.ContainsPoint(mapPosition, pixelScale))
                    ?.OrderBy(r => r.Polygon.MapSpaceBoundingBox.Size.X * r.Polygon.MapSpaceBoundingBox.Size.Y)
                    ?.FirstOrDefault();
        }
    }
}
