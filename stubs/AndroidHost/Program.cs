// Stands in for the Android host: it does what Android does when the app is launched and no more. As Android reads
// the launcher activity from the app's manifest ([Activity (MainLauncher = true)] of FieldApp.Droid), it finds that
// activity, creates it and has the system's Instrumentation run OnCreate(new Bundle ()) and OnResume () on the main
// thread; then it prints the page that Application.Current.MainPage shows. Before that it points the app's fixed
// service addresses, the server addresses its files are fetched from and the 360° camera's address where the app's
// settings on this machine say.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;

namespace AndroidHost
{
	public static class Program
	{
		const string AddressSettingPrefix = "BaseClient.AddressSettings:";
		const string CacheAddressSettingPrefix = "DataCache.AddressSettings:";
		const string CameraAddressSetting = "SharedOscClient.CameraAddress";

		public static int Main(string[] args)
		{
			var launcher = Assembly.Load("FieldApp.Droid").GetTypes()
				.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			if (launcher == null)
			{
				// MainActivity comes into the build once 006 and 007 (its base, FieldMainActivity) compile.
				Console.WriteLine("The Android head has no launcher activity in the build yet.");
				return 1;
			}

			// As on Android, the app's Personal folder is its files folder.
			System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Application.Context.FilesDir.AbsolutePath);

			// The addresses the app fixes (the user service, the binary store) are served where the app's settings on this
			// machine say: each string "BaseClient.AddressSettings:<address>" of its UserSettings preferences; the files
			// it fetches from a server address (over https) where each "DataCache.AddressSettings:<address>" says; the
			// 360° camera where "SharedOscClient.CameraAddress" says.
			foreach (var setting in Application.Context.GetSharedPreferences("UserSettings", Android.Content.FileCreationMode.Private).All)
				if (setting.Value is string address)
				{
					if (setting.Key.StartsWith(AddressSettingPrefix, StringComparison.Ordinal))
						RalsaRo.RPC.BaseClient.AddressSettings[setting.Key.Substring(AddressSettingPrefix.Length)] = address;
					else if (setting.Key.StartsWith(CacheAddressSettingPrefix, StringComparison.Ordinal))
						Common.Caching.DataCache.AddressSettings[setting.Key.Substring(CacheAddressSettingPrefix.Length)] = address;
					else if (setting.Key == CameraAddressSetting)
						Common.Models.SharedOscClient.CameraAddress = address;
				}

			var instrumentation = new Instrumentation();
			instrumentation.RunOnMainSync(() =>
			{
				var activity = (Activity)Activator.CreateInstance(launcher);
				instrumentation.CallActivityOnCreate(activity, new Bundle());
				instrumentation.CallActivityOnResume(activity);
			});
			// Lets the main thread run what the start posted to it before the page is read.
			instrumentation.RunOnMainSync(() => { });

			var page = Xamarin.Forms.Application.Current?.MainPage;
			// A navigation page shows the page on top of its stack.
			var shown = (page as Xamarin.Forms.NavigationPage)?.CurrentPage ?? page;
			Console.WriteLine(page == null ? "No page is shown." : $"{page.GetType().FullName} shows {shown.GetType().FullName}: {shown.Title}");
			return page == null ? 1 : 0;
		}
	}
}
