// Stands in for Android.App.IntentFilterAttribute of Mono.Android (an intent filter of the manifest).
using System;

namespace Android.App
{
	/// <summary>
	/// Has fewer settings than Mono.Android's attribute, which also has port and path-pattern data.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute (string [] actions)
		{
			Actions = actions;
		}

		public string [] Actions { get; }
		public string [] Categories { get; set; }
		public string DataScheme { get; set; }
		public string [] DataSchemes { get; set; }
		public string DataHost { get; set; }
		public string [] DataHosts { get; set; }
		public string DataPath { get; set; }
		public string DataPathPrefix { get; set; }
		public string [] DataPathPrefixes { get; set; }
		public string DataMimeType { get; set; }
		public string [] DataMimeTypes { get; set; }
		public string Label { get; set; }
		public int Priority { get; set; }
		public bool AutoVerify { get; set; }
	}
}
