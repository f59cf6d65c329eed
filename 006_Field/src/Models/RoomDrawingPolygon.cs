/*
 * Draws a room from the search index as a translucent polygon overlay on a drawing. The
 * constructor builds the overlay once from the room's stored triangle geometry, mapping each point
 * from room coordinates through site 3D space into drawing coordinates. UpdateColors sets
 * visibility and fill from the inherited Visible, Selected and SelectedInFilter state. It keeps
 * the RGB of Color and chooses only the alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BimServer.Shared.Lucene.Model;
using Common;
using Common.Models;
using Common.Overlay;
using Common.Utilities;
using TileEngine.TileProvider;

namespace Field.Models
{
    public class RoomDrawingPolygon : DrawingPolygon
    {
        public LuceneRoom LuceneRoom { get; set; }

        public string ExternalID => LuceneRoom.UniqueID;

        public RoomDrawingPolygon(LuceneRoom room, TileProviderBase provider,
            Mapping2D3D drawing2Site, Mapping2D3D room2Site)
        {
            LuceneRoom = room;
            Polygon = GetPolygon(room, provider, drawing2Site, room2Site);
        }

        protected override void UpdateColors()
        {
            switch (Visible)
            {
                case Visibility.VisibleWhenSelected:
                    // Alpha is ORed onto Color, so Color should hold only RGB: a selected room
                    // coloured 0x00FF8800 becomes 0x55FF8800, and 0x33FF8800 when unselected.
                    var colorTransparent = (uint)(Selected ? 0x55000000 : 0x33000000);
                    Polygon.Visible = Selected || SelectedInFilter;
                    Polygon.Color = colorTransparent | Color;
                    break;
                case Visibility.AlwaysVisible:
                    var colorOpaque = (uint)(Selected ? 0x77000000 : 0x44000000);
                    Polygon.Visible = true;
                    Polygon.Color = colorOpaque | Color;
                    break;
                case Visibility.Hidden:
                    // Hidden only hides the polygon and leaves its last colour in place.
                    Polygon.Visible = false;
                    break;
            }
        }

        private PolygonOverlayElement GetPolygon(LuceneRoom room, TileProviderBase provider,
            Mapping2D3D drawing2Site, Mapping2D3D room2Site)
        {
            var geom = XElement.Parse(room.Triangles);
            // Invariant culture means "1.5" parses the same whatever the device's decimal
            // separator.
            var coords = geom.Attribute("coords").Value.Split(' ').Select(f => double.Parse(f, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            var indices = geom.Attribute("indices").Value.Split(' ').Select(int.Parse).ToList();
            var vertices = new List<RalsaRo.Geometry2D.Double2>();
            // Coords are flat x,y pairs, so an odd count fails on coords[i + 1]. Each pair goes
            // from room 2D to site 3D to drawing 2D.
            for (var i = 0; i < coords.Count; i += 2)
            {
                var vertex = new RalsaRo.Geometry2D.Double2(coords[i], coords[i + 1]);
                var global = room2Site.To3D(vertex);
                var browser = drawing2Site.To2D(global);
                vertices.Add(browser);
            }
            var leftOverXYZ = new List<RalsaRo.Geometry2D.Double2>();
            // Each index yields one vertex, so shared corners repeat: coords "0 0 1 0 1 1 0 1"
            // with indices "0 1 2 0 2 3" give six points, two triangles.
            for (var i = 0; i < indices.Count; i++)
            {
                var vertex = vertices[indices[i]];
                leftOverXYZ.Add(vertex);
            }
            var poly = new PolygonOverlayElement(provider, leftOverXYZ, false, 0,
                smoothingLevel: MeshUtilities.LineSmoothingLevel.Medium)
            { ScaleWithZoom = true };
            poly.OverlayElementType = OverlayElementType.Room;
            return poly;
        }
    }
}
