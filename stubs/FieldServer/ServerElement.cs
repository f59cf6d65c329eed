// Stands in for the app's servers: an element of a building's 3D model: what the element index (elements.xml) and
// the element's landing page tell about it.
using System.Collections.Generic;

namespace FieldServer
{
	public class ServerElement
	{
		public int ID;
		public string UniqueID;
		public string Name;
		public string Category;
		public double CenterX, CenterY, CenterZ;
		public double SizeX, SizeY, SizeZ;
		public Dictionary<string, string> Properties = new Dictionary<string, string>();
	}
}
