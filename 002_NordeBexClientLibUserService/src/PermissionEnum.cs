/*
 * Names two admin permissions, read and write, numbered one and two.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum PermissionEnum
	{
		AdminRead = 1,
		AdminWrite = 2,
	}
}
