// Stands in for Android.App.ServiceAttribute of Mono.Android (the manifest entry of a service).
using System;

namespace Android.App
{
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Name { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Exported { get; set; }
	}
}
