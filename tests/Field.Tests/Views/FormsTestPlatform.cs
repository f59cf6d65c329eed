using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Field.Tests.Views
{
	/// <summary>
	/// The least Xamarin.Forms needs to build pages in a test: main-thread work runs at once, no
	/// timers, no native sizes.
	/// </summary>
	static class FormsTestPlatform
	{
		static readonly object s_lock = new object();
		static bool s_initialized;

		/// <summary>
		/// Errors of async void work started from background threads.
		/// </summary>
		public static readonly System.Collections.Concurrent.ConcurrentQueue<Exception> BackgroundErrors = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
		static readonly SynchronizationContext s_background = new Files.BackgroundContext(BackgroundErrors);

		public static void Init()
		{
			lock (s_lock)
			{
				if (!s_initialized)
				{
					Device.PlatformServices = new PlatformServices();
					Device.Info = new TestDeviceInfo();
					s_initialized = true;
				}
			}
		}

		/// <summary>
		/// Depth-first search of a page's views for the first of a type.
		/// </summary>
		public static T Find<T>(Element root) where T : Element
		{
			if (root is T found)
			{
				return found;
			}
			IEnumerable<Element> children;
			switch (root)
			{
				case ContentPage page: children = new[] { page.Content }; break;
				case ContentView view: children = new[] { view.Content }; break;
				case ScrollView scroll: children = new[] { scroll.Content }; break;
				case Layout<View> layout: children = layout.Children; break;
				default: children = Array.Empty<Element>(); break;
			}
			foreach (var child in children)
			{
				if (child != null && Find<T>(child) is T result)
				{
					return result;
				}
			}
			return null;
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => false;
			public string RuntimePlatform => "Test";
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			// Background work (cache loads, sends) posts async lambdas here; run without a context,
			// one that throws after its test ended (its app state restored) would end the whole
			// test run, so they run in a context that writes such errors out instead.
			public void BeginInvokeOnMainThread(Action action)
			{
				if (SynchronizationContext.Current != null)
				{
					action();
					return;
				}
				SynchronizationContext.SetSynchronizationContext(s_background);
				try
				{
					action();
				}
				finally
				{
					SynchronizationContext.SetSynchronizationContext(null);
				}
			}
			public Ticker CreateTicker() => new NoTicker();
			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
			public string GetHash(string input) => input;
			public string GetMD5Hash(string input) => input;
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
			public Color GetNamedColor(string name) => Color.Default;
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			public void OpenUriAction(Uri uri) { }
			public void StartTimer(TimeSpan interval, Func<bool> callback) { }
			public void QuitApplication() { }
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
		}

		class NoTicker : Ticker
		{
			protected override void DisableTimer() { }
			protected override void EnableTimer() { }
		}

		class TestDeviceInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(1080, 1920);
			public override Size ScaledScreenSize => new Size(360, 640);
			public override double ScalingFactor => 3;
		}
	}
}
