// Stands in for the app's servers: marks a field-service command that does not act on the client's project (the
// caller's session is still checked).
using System;

namespace FieldServer
{
	[AttributeUsage(AttributeTargets.Method)]
	public class AnyProjectAttribute : Attribute
	{
	}
}
