using System.Runtime.CompilerServices;
using Xunit;

// The app keeps its user, settings and services in static state (UserData, DependencyService, caches),
// so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Field.Tests
{
	static class TestAssembly
	{
		/// <summary>
		/// As on a phone, Android is there before the app's first request: the Android stand-in loads first (its airplane
		/// mode reaches every request the process makes).
		/// </summary>
		[ModuleInitializer]
		internal static void LoadAndroid() => RuntimeHelpers.RunModuleConstructor(typeof(Android.App.Activity).Module.ModuleHandle);
	}
}
