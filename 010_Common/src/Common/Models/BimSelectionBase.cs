using System.Collections.Generic;
using System.Linq;
using BIMProxy;
using BimServer.Shared.Lucene.Model;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// A place picked in the app: a drawing or level of a building, a position on it (MapPosition,
    /// in drawing coordinates) or in the model (WorldPosition/TargetPosition, site coordinates), a
    /// room, zones or a model element, with the view it was picked in and optional screenshots.
    /// The app's subclass resolves the building data and the drawing-to-site Mapping.
    /// </summary>
    public abstract class BimSelectionBase
    {
        public LocationType LocationType { get; set; }

        public ViewDrawing Drawing { get; set; }
        public ViewLevel Level { get; set; }

        /// <summary>
        /// The building of the selected drawing; the app's subclass supplies it.
        /// </summary>
        public virtual ViewBuilding Building => null;

        /// <summary>
        /// Drawing-to-site mapping of the selected drawing; null when it has none.
        /// </summary>
        public virtual Mapping2D3D Mapping => null;

        public int BuildingBaseID => Building?.BaseID ?? 0;
        public string DrawingExternalID => Drawing?.ExternalID;
        public string LevelExternalID => Level?.ExternalID;

        /// <summary>
        /// The level picked by height in the 3D view.
        /// </summary>
        public ViewLevel Elevation { get; set; }

        public Double2? Center { get; set; }
        public double? ZoomLevel { get; set; }
        public Double2? MapPosition { get; set; }
        public Double3? WorldPosition { get; set; }
        public Double3? TargetPosition { get; set; }
        public Double3? ClickDirection { get; set; }
        public Double3? CameraDirection { get; set; }
        public double? FieldOfViewY { get; set; }

        public Double2? ZoomBoundingBoxMin { get; set; }
        public Double2? ZoomBoundingBoxMax { get; set; }
        public Double2? ViewportMin { get; set; }
        public Double2? ViewportMax { get; set; }

        /// <summary>
        /// The area to zoom to; null unless both corners are set.
        /// </summary>
        public AABS ZoomBoundingBox => ZoomBoundingBoxMin.HasValue && ZoomBoundingBoxMax.HasValue ? new AABS(ZoomBoundingBoxMin.Value, ZoomBoundingBoxMax.Value) : null;

        public LuceneRoom Room { get; set; }
        public List<string> Zones { get; set; }

        public int ElementID { get; set; }
        public string ElementUniqueID { get; set; }
        public string ElementName { get; set; }
        public List<BimServer.Shared.Lucene.ViewElementUI.KeyValue> ElementProperties { get; set; }

        /// <summary>
        /// Elements hidden ("peeled") in the 3D view to see behind them, and their colours.
        /// </summary>
        public List<string> PeeledUniqueIDs { get; set; }
        public List<int> PeeledColors { get; set; }

        /// <summary>
        /// True when the selection shows the drawing and the model side by side.
        /// </summary>
        public bool TwinBIM { get; set; }

        public List<DrawingHierarchyItem> DrawingHierarchyPath { get; set; }

        public byte[] TileViewScreenshotBytes { get; set; }
        public byte[] CubeViewScreenshotBytes { get; set; }
        public bool DrawingViewIsHorizontalLayout { get; set; }

        public bool HasDrawingPhoto => TileViewScreenshotBytes != null || CubeViewScreenshotBytes != null;

        /// <summary>
        /// The drawing (and 3D) screenshots joined into one photo.
        /// </summary>
        public DocumentFile GetDrawingPhoto()
        {
            if (!HasDrawingPhoto)
                return null;
            return DependencyServiceFactory.PhotoUtil.Create2D3DDrawingPhotoFile(TileViewScreenshotBytes, CubeViewScreenshotBytes, DrawingViewIsHorizontalLayout);
        }

        /// <summary>
        /// Resolves building, drawing and level from their IDs; done by the app's subclass.
        /// </summary>
        protected virtual void Update(int? buildingBaseID, string drawingExternalID, string levelExternalID)
        {
        }

        public bool IsSameElevation(ViewLevel elevation)
        {
            return Elevation?.ID == elevation?.ID;
        }

        /// <summary>
        /// Hides the selected element in the 3D view.
        /// </summary>
        public void AddElementToPeeling()
        {
            if (string.IsNullOrEmpty(ElementUniqueID))
                return;
            PeeledUniqueIDs = PeeledUniqueIDs ?? new List<string>();
            if (!PeeledUniqueIDs.Contains(ElementUniqueID))
                PeeledUniqueIDs.Add(ElementUniqueID);
        }

        /// <summary>
        /// The distance between two drawing points, in site units when the drawing is mapped.
        /// </summary>
        public double GetDistance(Double2 a, Double2 b)
        {
            var mapping = Mapping;
            if (mapping != null)
                return (mapping.To3D(a) - mapping.To3D(b)).Length();
            return (a - b).Length();
        }

        /// <summary>
        /// Building, drawing, room and element names, each after separator.
        /// </summary>
        public virtual FormattedString ToLocationTextFormatted(string separator = "\n")
        {
            var result = new FormattedString();
            foreach (var part in LocationParts())
                result.Spans.Add(new Span { Text = (result.Spans.Count > 0 ? separator : "") + part });
            return result;
        }

        public string ToLocationText(string separator = "\n")
        {
            return string.Concat(ToLocationTextFormatted(separator).Spans.Select(x => x.Text));
        }

        /// <summary>
        /// The location as one line, for a task's placement field.
        /// </summary>
        public string PlacementText => ToLocationText(", ");

        IEnumerable<string> LocationParts()
        {
            return new[] { Building?.Name, Drawing?.Name ?? Level?.Name, Room?.Name, ElementName }.Where(x => !string.IsNullOrWhiteSpace(x));
        }
    }
}
