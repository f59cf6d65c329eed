// Stands in for Android.App.ActivityManager of Mono.Android: the memory of this machine as Android reports it.
using System;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/ActivityManager", DoNotGenerateAcw = true)]
	public class ActivityManager : Java.Lang.Object
	{
		internal ActivityManager ()
		{
		}

		/// <summary>Total and available memory from the runtime's view of this machine; low below a tenth of the total.</summary>
		public void GetMemoryInfo (MemoryInfo outInfo)
		{
			var info = GC.GetGCMemoryInfo ();
			outInfo.TotalMem = info.TotalAvailableMemoryBytes;
			outInfo.AvailMem = Math.Max (0, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
			outInfo.Threshold = outInfo.TotalMem / 10;
			outInfo.LowMemory = outInfo.AvailMem < outInfo.Threshold;
		}

		public int MemoryClass => 256;

		public int LargeMemoryClass => 512;

		public bool IsLowRamDevice => false;

		[Register ("android/app/ActivityManager$MemoryInfo", DoNotGenerateAcw = true)]
		public class MemoryInfo : Java.Lang.Object
		{
			public long AvailMem { get; set; }
			public long TotalMem { get; set; }
			public long Threshold { get; set; }
			public bool LowMemory { get; set; }
		}
	}
}
