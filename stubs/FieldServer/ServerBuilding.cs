// Stands in for the app's servers: a building of a project's BIM site (BIM proxy): its latest revision, levels,
// drawings, rooms per level, the elements of its 3D model and its saved filters, and the model the 3D drawings were
// cut from.
using System.Collections.Generic;
using System.Linq;
using BIMProxy;

namespace FieldServer
{
	public class ServerBuilding
	{
		public ServerProject Project;
		/// <summary>The latest revision: ID is the revision's, BaseID the building's.</summary>
		public ViewBuilding Building;
		public List<ViewLevel> Levels = new List<ViewLevel>();
		public List<ServerDrawing> Drawings = new List<ServerDrawing>();
		/// <summary>Level ID → the rooms on that level.</summary>
		public Dictionary<int, List<ViewRoom>> Rooms = new Dictionary<int, List<ViewRoom>>();
		/// <summary>Room space → site (the same for every level: room coordinates are site metres).</summary>
		public ViewUVTransformation Room2Site;
		public List<ServerElement> Elements = new List<ServerElement>();
		/// <summary>The 3D viewer's saved filters over the elements (GetElementFilters).</summary>
		public List<ServerElementFilter> ElementFilters = new List<ServerElementFilter>();
		/// <summary>The model file the 3D drawings were made from; null for a building without 3D.</summary>
		public ViewBuildingModel Model;
		/// <summary>Counts every change to the building's BIM data (its cache tag) and to its rooms (its room tag).</summary>
		public int Changes;
		public int RoomChanges;

		public ViewLevel Level(int levelID) => Levels.FirstOrDefault(l => l.ID == levelID);

		public IEnumerable<ViewRoom> AllRooms => Rooms.Values.SelectMany(r => r);

		public ViewRoom Room(string uniqueID) => AllRooms.FirstOrDefault(r => r.UniqueID == uniqueID);

		public ServerElement Element(string uniqueID) => Elements.FirstOrDefault(e => e.UniqueID == uniqueID);
	}
}
