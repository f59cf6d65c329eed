// Stands in for Java.Interop.TypeManager of Mono.Android: the map from Java class names to managed types.
using System;
using System.Collections.Generic;

namespace Java.Interop
{
	public static class TypeManager
	{
		static readonly List<KeyValuePair<string, Converter<string, Type>>> s_packages = new List<KeyValuePair<string, Converter<string, Type>>> ();

		public static void RegisterPackages (string [] packages, Converter<string, Type> [] lookups)
		{
			lock (s_packages)
				for (int i = 0; i < packages.Length; i++)
					s_packages.Add (new KeyValuePair<string, Converter<string, Type>> (packages [i], lookups [i]));
		}

		/// <summary>The managed type registered for a Java class name ("pkg/Name"), or null.</summary>
		public static Type GetJavaToManagedType (string javaType)
		{
			var slash = javaType.LastIndexOf ('/');
			var package = slash < 0 ? "" : javaType.Substring (0, slash);
			lock (s_packages)
				foreach (var p in s_packages)
					if (p.Key == package) {
						var type = p.Value (javaType);
						if (type != null)
							return type;
					}
			return null;
		}

		/// <summary>
		/// Finds "javaType:managedType" in the mappings (sorted by Java name) and gives the managed name, with '/'
		/// of nested managed types turned into '+'.
		/// </summary>
		public static string LookupTypeMapping (string [] mappings, string javaType)
		{
			int lo = 0, hi = mappings.Length - 1;
			while (lo <= hi) {
				int mid = lo + (hi - lo) / 2;
				var entry = mappings [mid];
				var colon = entry.IndexOf (':');
				var cmp = string.CompareOrdinal (entry.Substring (0, colon), javaType);
				if (cmp == 0)
					return entry.Substring (colon + 1).Replace ('/', '+');
				if (cmp < 0)
					lo = mid + 1;
				else
					hi = mid - 1;
			}
			return null;
		}
	}
}
