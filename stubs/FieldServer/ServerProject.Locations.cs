// Stands in for the app's servers: a project's locations: the buildings of its BIM site, its zone layers, custom map
// types and GIS layers; whether it shows the map and offers AR (HasTango).
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace FieldServer
{
	public partial class ServerProject
	{
		public List<ServerBuilding> Buildings = new List<ServerBuilding>();
		public List<APP_ZoneLayer> ZoneLayers = new List<APP_ZoneLayer>();
		public List<APP_CustomMapType> CustomMapTypes = new List<APP_CustomMapType>();
		public List<APP_GisCompactItem> GisItems = new List<APP_GisCompactItem>();
		public bool MapEnabled;
		public bool HasTango;

		public ServerBuilding Building(int buildingBaseID) => Buildings.FirstOrDefault(b => b.Building.BaseID == buildingBaseID);

		public ServerBuilding BuildingRevision(int buildingID) => Buildings.FirstOrDefault(b => b.Building.ID == buildingID);

		public IEnumerable<ServerDrawing> Drawings => Buildings.SelectMany(b => b.Drawings);

		public ServerDrawing Drawing(int drawingID) => Drawings.FirstOrDefault(d => d.Drawing.ID == drawingID);

		public IEnumerable<APP_Zone> Zones => ZoneLayers.SelectMany(l => l.Zones);
	}
}
