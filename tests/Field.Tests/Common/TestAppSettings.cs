using System.Collections.Generic;
using Common.DependencyServices;
using Field.Tests.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	/// <summary>
	/// The app settings store of a test: values kept in memory, as the platform keeps them in its
	/// preferences file.
	/// </summary>
	public class TestAppSettings : IAppSettings
	{
		static readonly object s_lock = new object();

		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		/// <summary>
		/// The store DependencyServiceFactory.AppSettings hands out, registered once.
		/// </summary>
		public static TestAppSettings Install()
		{
			lock (s_lock)
			{
				FormsTestPlatform.Init();
				if (!(DependencyService.Get<IAppSettings>() is TestAppSettings))
					DependencyService.Register<IAppSettings, TestAppSettings>();
				return (TestAppSettings)DependencyServiceFactory.AppSettings;
			}
		}

		T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var value) ? (T)value : defaultValue;

		public string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public void SetString(string key, string value) => Values[key] = value;
		public bool GetBool(string key, bool defaultValue = false) => Get(key, defaultValue);
		public void SetBool(string key, bool value) => Values[key] = value;
		public int GetInteger(string key, int defaultValue = 0) => Get(key, defaultValue);
		public void SetInteger(string key, int value) => Values[key] = value;
	}

	/// <summary>
	/// Tests of the shared statics (settings store, current language) run one at a time.
	/// </summary>
	[CollectionDefinition(Name)]
	public class CommonStaticsCollection
	{
		public const string Name = "Common statics";
	}
}
