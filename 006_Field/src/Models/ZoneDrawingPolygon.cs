/*
 * Shows a zone as a polygon overlay whose fill and outline follow the zone's colour and selection
 * state. GetPolygon builds the overlay from the mesh that suits the selection's location type. The
 * constructor takes that prebuilt polygon and copies the zone's colour. UpdateColors switches
 * between outline-only and filled styles from the inherited visibility and selection flags.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Overlay;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Service;
using TileEngine.TileProvider;

namespace Field.Models
{
    public class ZoneDrawingPolygon : DrawingPolygon
    {
        public APP_Zone Zone { get; set; }

        public string ZoneName => Zone?.Name;
        public int LayerID => Zone?.LayerID ?? 0;

        public ZoneDrawingPolygon(APP_Zone zone, PolygonOverlayElement polygon)
        {
            Polygon = polygon;
            Zone = zone;
            Color = zone.Color;
        }

        protected override void UpdateColors()
        {
            switch (Visible)
            {
                case Visibility.VisibleWhenSelected:
                    Polygon.Visible = Selected || SelectedInFilter;
                    // If the zone is only Selected, it gets an opaque outline and no fill. If it
                    // is SelectedInFilter, it gets a 0x44-alpha fill and no outline, e.g. Color
                    // 0x0000FF00 fills as 0x4400FF00.
                    Polygon.Color = SelectedInFilter ? 0x44000000 | Color : (uint?)null;
                    Polygon.StrokeColor = SelectedInFilter ? (uint?)null : 0xff000000 | Color;
                    break;
                case Visibility.AlwaysVisible:
                    var colorOpaque = (uint)(Selected ? 0x77000000 : 0x44000000);
                    Polygon.Visible = true;
                    Polygon.Color = colorOpaque | Color;
                    // Clearing the stroke removes any outline left by the VisibleWhenSelected
                    // case.
                    Polygon.StrokeColor = null;
                    break;
                case Visibility.Hidden:
                    Polygon.Visible = false;
                    break;
            }
        }

        public static PolygonOverlayElement GetPolygon(APP_Zone zone, TileProviderBase provider, BimSelection selection)
        {
            var standard = selection.LocationType != LocationType.LatLon;
            // Non-LatLon selections prefer the world mesh and fall back to the map mesh; LatLon
            // uses its own mesh.
            var mesh = standard ? zone.WorldZoneMesh ?? zone.MapZoneMesh : zone.LatLonZoneMesh;
            // A missing mesh, or one without indices or positions, yields no overlay.
            if (mesh is null || !mesh.Indices.Any() || !mesh.Positions.Any()) return null;

            var vertices = new List<Double2>(mesh.Positions.Count);
            for (var i = 0; i < mesh.Positions.Count; i += 2)
            {
                Double2 pos2d;
                // True exactly when the world mesh was chosen: its pairs are x and z on the ground
                // plane and are projected through the selection's mapping. Map and LatLon pairs
                // are used as given.
                if (standard && !(zone.WorldZoneMesh is null))
                {
                    var pos = new Double3(mesh.Positions[i], 0, mesh.Positions[i + 1]);
                    pos2d = selection.Mapping.To2D(pos);
                }
                else
                {
                    pos2d = new Double2(mesh.Positions[i], mesh.Positions[i + 1]);
                }
                vertices.Add(pos2d);
            }

            try
            {
                // Contours without indices are dropped before the outline is built.
                var contourIndices = mesh.MeshContours.Where(obj => obj.ContourIndices.Count > 0).Select(obj => obj.ContourIndices)
                    .ToList();

                var poly = new PolygonOverlayElement(provider, vertices, mesh.Indices, contourIndices,
                    fillColor: null, zone.Color | 0xff000000) { ScaleWithZoom = true, StrokeWidth = 2 };

                return poly;
            }
            catch (System.Exception ex)
            {
                // Construction errors are reported and become a null result, as an empty mesh
                // does.
                CrashReporting.ReportError(ex, "GetPolygon");
                return null;
            }
        }
    }
}
