/*
 * Names the regions, with Unknown at zero as the default value.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum RegionEnum
	{
		Unknown = 0,
		EU = 1,
		US = 2,
	}
}
