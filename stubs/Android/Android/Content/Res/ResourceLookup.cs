// Part of the Mono.Android stand-in: finds resource ids and names in the app's Resource classes (a nested class per
// type, "Resource+Drawable", "Resource+Id", ... of any loaded assembly), as aapt's tables would give them.
using System;
using System.Reflection;

namespace Android.Content.Res
{
	static class ResourceLookup
	{
		static readonly string [] s_types = { "Animation", "Animator", "Array", "Attribute", "Boolean", "Color", "Dimension", "Drawable", "Font", "Id", "Integer", "Layout", "Mipmap", "Raw", "String", "Style", "Xml" };

		static string TypeName (string defType)
		{
			switch (defType) {
			case "attr": return "Attribute";
			case "dimen": return "Dimension";
			case "bool": return "Boolean";
			case "anim": return "Animation";
			default: return defType.Length == 0 ? defType : char.ToUpperInvariant (defType [0]) + defType.Substring (1);
			}
		}

		static FieldInfo [] Fields (Assembly assembly, string typeName)
		{
			Type [] types;
			try {
				types = assembly.GetTypes ();
			} catch (ReflectionTypeLoadException e) {
				types = e.Types;
			}
			foreach (var type in types)
				if (type != null && type.Name == typeName && type.DeclaringType?.Name == "Resource" && type.DeclaringType.DeclaringType == null)
					return type.GetFields (BindingFlags.Public | BindingFlags.Static);
			return Array.Empty<FieldInfo> ();
		}

		/// <summary>
		/// A name in the full package:type/entry form with no defType finds nothing here and gives
		/// 0, where Android's Resources.getIdentifier parses that form.
		/// </summary>
		public static int GetId (string name, string defType)
		{
			var typeName = TypeName (defType ?? "");
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ())
				foreach (var field in Fields (assembly, typeName))
					if (field.Name == name && field.FieldType == typeof (int))
						return (int) field.GetValue (null);
			return 0;
		}

		public static string GetName (int id)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ())
				foreach (var typeName in s_types)
					foreach (var field in Fields (assembly, typeName))
						if (field.FieldType == typeof (int) && (int) field.GetValue (null) == id)
							return field.Name;
			return null;
		}
	}
}
