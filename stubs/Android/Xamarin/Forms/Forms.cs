// Stands in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init wires Xamarin.Forms to this machine
// (platform services that run timers and main-thread work on the main looper, the system resources, the device).
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		static Context s_context;

		public static bool IsInitialized { get; private set; }

		[Obsolete ("Context is obsolete as of version 2.5. Please use a local context instead.")]
		public static Context Context => s_context;

		public static void Init (Context activity, Bundle bundle)
		{
			s_context = activity;
			// As Xamarin.Forms does on each Init, the platform services are those of the activity given.
			Device.PlatformServices = new AndroidPlatformServices (activity);
			Device.Info = new AndroidDeviceInfo ();
			if (IsInitialized)
				return;

			Device.SetIdiom (TargetIdiom.Phone);
			Device.SetFlowDirection (FlowDirection.LeftToRight);
			DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider> ();
			Ticker.SetDefault (new AndroidTicker ());
			Registrar.RegisterAll (new [] { typeof (ExportRendererAttribute), typeof (ExportCellAttribute), typeof (ExportImageSourceHandlerAttribute), typeof (ExportFontAttribute) });

			IsInitialized = true;
		}
	}
}
