// Stands in for the app's servers: a drawing of a building level (BIM proxy): what the app is told about it, the
// size of its generated image (served as Zoomify tiles under its cache path) and the markups and links put on it.
using System.Collections.Generic;
using BIMProxy;
using Field.Service;

namespace FieldServer
{
	public class ServerDrawing
	{
		public ViewDrawing Drawing;
		public ServerBuilding Building;
		public ViewLevel Level;
		/// <summary>Cut from the building's 3D model (BuildingModelGetForDrawings).</summary>
		public bool FromModel;
		/// <summary>The drawing's image in pixels and the site metres it covers (drawing space starts at 0, 0).</summary>
		public int Width = 512;
		public int Height = 384;
		public double WidthMetres = 40;
		public double HeightMetres = 30;
		/// <summary>The file store file the drawing was uploaded as.</summary>
		public int AreaFileID;
		public int AreaFileRevisionID;
		public List<APP_DrawingMarkup> Markups = new List<APP_DrawingMarkup>();
		public List<APP_DrawingLink> Links = new List<APP_DrawingLink>();

		/// <summary>Where the drawing's tiles are, under the server's address: MapProperties.xml, ImageProperties.xml, TileGroup0/….</summary>
		public string Path => "bim/drawings/" + Drawing.ID;

		/// <summary>The drawing as the app gets it, its cache path on the server at baseUrl.</summary>
		public ViewDrawing View(string baseUrl)
		{
			return new ViewDrawing
			{
				ID = Drawing.ID,
				ExternalID = Drawing.ExternalID,
				Name = Drawing.Name,
				LevelExternalID = Drawing.LevelExternalID,
				Discipline = Drawing.Discipline,
				Scale = Drawing.Scale,
				Geometry = new ViewDrawingGeoInfo { CachePath = baseUrl + Path, Drawing2Site = Drawing.Geometry.Drawing2Site },
			};
		}
	}
}
