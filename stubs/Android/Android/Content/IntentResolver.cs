// Part of the Android stand-in (no such type in Mono.Android): what Android's package manager does to an implicit
// intent that the app starts, from the app's manifest entries ([Activity] and [IntentFilter] on its activities).
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
	static class IntentResolver
	{
		/// <summary>
		/// The app's activity with an intent filter that takes the intent: its action, the data's scheme, host and
		/// path (when the filter names them) and its MIME type; null when no activity takes it.
		/// </summary>
		internal static Type FindActivity (Intent intent)
		{
			var android = typeof (Activity).Assembly.GetName ().Name;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				if (assembly.IsDynamic || !assembly.GetReferencedAssemblies ().Any (a => a.Name == android))
					continue;
				Type [] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where (t => t != null).ToArray ();
				}
				var found = types.FirstOrDefault (t => typeof (Activity).IsAssignableFrom (t)
					&& t.GetCustomAttributes<IntentFilterAttribute> (false).Any (f => Takes (f, intent)));
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Whether a running activity of this type gets a new intent instead of a new instance.</summary>
		internal static bool IsSingleTask (Type type)
		{
			var mode = type.GetCustomAttribute<ActivityAttribute> (false)?.LaunchMode ?? LaunchMode.Multiple;
			return mode != LaunchMode.Multiple;
		}

		static bool Takes (IntentFilterAttribute filter, Intent intent)
		{
			if (filter.Actions == null || !filter.Actions.Contains (intent.Action))
				return false;
			var schemes = Join (filter.DataScheme, filter.DataSchemes);
			var data = intent.Data;
			if (data == null ? schemes.Length > 0 : !schemes.Contains (data.Scheme))
				return false;
			if (data != null) {
				var hosts = Join (filter.DataHost, filter.DataHosts);
				if (hosts.Length > 0 && !hosts.Contains (data.Host))
					return false;
				var prefixes = Join (filter.DataPathPrefix, filter.DataPathPrefixes);
				if (prefixes.Length > 0 && !prefixes.Any (p => (data.Path ?? "").StartsWith (p, StringComparison.Ordinal)))
					return false;
			}
			var types = Join (filter.DataMimeType, filter.DataMimeTypes);
			if (intent.Type == null)
				return types.Length == 0;
			return types.Any (t => t == intent.Type || t.EndsWith ("/*", StringComparison.Ordinal) && intent.Type.StartsWith (t.Substring (0, t.Length - 1), StringComparison.Ordinal));
		}

		static string [] Join (string one, string [] many) => (many ?? Array.Empty<string> ()).Concat (one == null ? Array.Empty<string> () : new [] { one }).ToArray ();
	}
}
