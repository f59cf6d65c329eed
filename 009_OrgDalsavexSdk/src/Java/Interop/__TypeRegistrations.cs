/*
 * Lets the type manager resolve Java class names in the extra package to managed types, and builds
 * the name table only on the first lookup.
 */
using System;

namespace Java.Interop {

	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
					new string[]{
						"org/dalsavex/sdk/extra",
					},
					new Converter<string, Type>[]{
						lookup_org_dalsavex_sdk_extra_package,
					});
		}

		/// <summary>
		/// Returns null when the Java name has no entry; otherwise it loads the managed type by its
		/// name.
		/// </summary>
		static Type Lookup (string[] mappings, string javaType)
		{
			var managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (managedType == null)
				return null;
			return Type.GetType (managedType);
		}

		static string[] package_org_dalsavex_sdk_extra_mappings;
		static Type lookup_org_dalsavex_sdk_extra_package (string klass)
		{
			// The table is filled lazily, so packages that are never looked up cost nothing.
			if (package_org_dalsavex_sdk_extra_mappings == null) {
				// Each entry is a Java class name and a managed type name separated by a colon;
				// Java nested classes use $.
				package_org_dalsavex_sdk_extra_mappings = new string[]{
					"org/dalsavex/sdk/extra/DownloadTracker$Extra$ApkChecksum:Org.Dalsavex.Sdk.Extra.DownloadTracker/ExtraApkChecksum",
					"org/dalsavex/sdk/extra/DownloadTracker$Extra$Custom:Org.Dalsavex.Sdk.Extra.DownloadTracker/ExtraCustom",
					"org/dalsavex/sdk/extra/DownloadTracker$Extra$None:Org.Dalsavex.Sdk.Extra.DownloadTracker/ExtraNone",
				};
			}

			return Lookup (package_org_dalsavex_sdk_extra_mappings, klass);
		}
	}
}
