using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
	/// <summary>
	/// Defines types of sorting asceding, descending or none.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum SortTypeEnum
	{
		/// <summary>
		/// None is 0, so unsorted is the default.
		/// </summary>
		None = 0,
		Ascending = 1,
		Descending = 2
	}
}
