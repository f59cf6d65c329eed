// Stands in for the app's servers: a saved filter of a building's 3D model (the 3D viewer's filter page): whose it is
// (a user's own, a group's, a work package's, or shared with everyone on the project when it is none of these) and
// the elements it lets through, as its descriptor (ElementFilter's XML: Ids, Property, ...).
using System.Xml.Linq;
using Field.Service;

namespace FieldServer
{
	public class ServerElementFilter
	{
		public int ID;
		public int Revision = 1;
		public string Name;
		/// <summary>The user whose personal filter it is.</summary>
		public ServerUser Owner;
		/// <summary>The group whose members see it.</summary>
		public ServerGroup Group;
		/// <summary>The work package it is saved for.</summary>
		public APP_WorkPackage WorkPackage;
		public XElement Descriptor;

		public bool Shared => Owner == null && Group == null && WorkPackage == null;
	}
}
