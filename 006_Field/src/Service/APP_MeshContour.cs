/*
 * Holds one mesh contour as a list of integer indices, kept in list order.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Mesh contour.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_MeshContour
	{
		#region Fields
		public List<int> ContourIndices { get; set; }
		#endregion
	}
}
