/*
 * Stores and reads string, boolean and integer user settings in one private Android
 * SharedPreferences file named "UserSettings", and is registered as the IAppSettings dependency
 * service. Every getter and setter opens that file afresh through Forms.Context, so a value
 * written by a setter is read back by the matching getter under the same key.
 */
using Android.Content;
using Common.DependencyServices;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.AppSettings_Android))]
namespace Common.Droid.DependencyServices
{
	public class AppSettings_Android : IAppSettings
	{
		/// <summary>
		/// Returns defaultValue when the key has never been written; an empty string is the default
		/// when none is passed.
		/// </summary>
		public string GetString(string key, string defaultValue = "")
		{
			var prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
			var value = prefs.GetString(key, defaultValue);
			return value;
		}

		public void SetString(string key, string value)
		{
			var prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
			var prefEditor = prefs.Edit();
			prefEditor.PutString(key, value);
			// Commit writes to storage synchronously before it returns, so a Get call made right
			// afterwards sees the new value.
			prefEditor.Commit();
		}

		public bool GetBool(string key, bool defaultValue = false)
		{
			var prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
			// A key stored as another type, such as a string read here, makes Android throw
			// instead of returning the default.
			return prefs.GetBoolean(key, defaultValue);
		}

		public void SetBool(string key, bool value)
		{
			var prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
			var prefEditor = prefs.Edit();
			prefEditor.PutBoolean(key, value);
			prefEditor.Commit();
		}

		public int GetInteger(string key, int defaultValue = 0)
		{
			var prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
			return prefs.GetInt(key, defaultValue);
		}

		public void SetInteger(string key, int value)
		{
			var prefs = Forms.Context.GetSharedPreferences("UserSettings", FileCreationMode.Private);
			var prefEditor = prefs.Edit();
			prefEditor.PutInt(key, value);
			prefEditor.Commit();
		}
	}
}
