// Stands in for Java.Interop.ExportAttribute (Mono.Android.Export): names a method that Java code calls.
using System;

namespace Java.Interop
{
	[AttributeUsage (AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute ()
		{
		}

		public ExportAttribute (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
