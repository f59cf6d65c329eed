// Stands in for Android.App.BroadcastReceiverAttribute of Mono.Android (the manifest entry of a receiver).
using System;

namespace Android.App
{
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public string Name { get; set; }
		public string Label { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Exported { get; set; }
	}
}
