// Part of the Xamarin.Forms.Platform.Android stand-in: Device.PlatformServices on this machine. Main-thread work and
// timers run on the main looper's thread (Android.OS.Looper.MainLooper); there are no native views to measure.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	internal sealed class AndroidPlatformServices : IPlatformServices
	{
		static readonly HttpClient s_http = new HttpClient ();

		readonly Context context;
		readonly Handler handler = new Handler (Looper.MainLooper);

		public AndroidPlatformServices (Context context)
		{
			this.context = context;
		}

		public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public string RuntimePlatform => Device.Android;

		public void BeginInvokeOnMainThread (Action action) => handler.Post (action);

		public Ticker CreateTicker () => new AndroidTicker ();

		public Assembly [] GetAssemblies () => AppDomain.CurrentDomain.GetAssemblies ();

		public string GetHash (string input) => GetMD5Hash (input);

		public string GetMD5Hash (string input)
		{
			using (var md5 = MD5.Create ()) {
				var hash = md5.ComputeHash (Encoding.UTF8.GetBytes (input));
				var text = new StringBuilder (hash.Length * 2);
				foreach (var b in hash)
					text.Append (b.ToString ("x2"));
				return text.ToString ();
			}
		}

		public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size) {
			case NamedSize.Micro: return 10;
			case NamedSize.Small: return 14;
			case NamedSize.Medium: return useOldSizes ? 17 : 18;
			case NamedSize.Large: return 22;
			case NamedSize.Body: return 16;
			case NamedSize.Caption: return 12;
			case NamedSize.Header: return 96;
			case NamedSize.Subtitle: return 16;
			case NamedSize.Title: return 24;
			default: return 14;
			}
		}

		public Color GetNamedColor (string name) => Color.Default;

		public async Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
		{
			var response = await s_http.GetAsync (uri, cancellationToken).ConfigureAwait (false);
			if (!response.IsSuccessStatusCode)
				return null;
			return await response.Content.ReadAsStreamAsync ().ConfigureAwait (false);
		}

		public IIsolatedStorageFile GetUserStoreForApplication () => new AndroidIsolatedStorageFile (ContextWrapper.DataDir);

		/// <summary>No browser or other app to hand the uri to on this machine: it is written to the output.</summary>
		public void OpenUriAction (Uri uri) => Console.WriteLine ("Open uri: " + uri);

		/// <summary>Runs the callback on the main thread after each interval, for as long as it returns true.</summary>
		public void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			var delay = (long) interval.TotalMilliseconds;
			Action tick = null;
			tick = () => {
				if (callback ())
					handler.PostDelayed (tick, delay);
			};
			handler.PostDelayed (tick, delay);
		}

		public void QuitApplication () => (context as global::Android.App.Activity)?.Finish ();

		/// <summary>No native view stands behind an element here, so it asks for no room of its own.</summary>
		public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest (Size.Zero);
	}
}
