// Stands in for Android.Content.ISharedPreferences of Mono.Android.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
	/// <summary>
	/// Has no GetStringSet or change-listener members, unlike Mono.Android's interface.
	/// </summary>
	[Register ("android/content/SharedPreferences", "", "Android.Content.ISharedPreferencesInvoker")]
	public interface ISharedPreferences : IJavaObject
	{
		IDictionary<string, object> All { get; }
		bool Contains (string key);
		string GetString (string key, string defValue);
		int GetInt (string key, int defValue);
		long GetLong (string key, long defValue);
		bool GetBoolean (string key, bool defValue);
		float GetFloat (string key, float defValue);
		ISharedPreferencesEditor Edit ();
	}
}
