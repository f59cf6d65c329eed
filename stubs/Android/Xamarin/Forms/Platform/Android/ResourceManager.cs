// Stands in for Xamarin.Forms.Platform.Android.ResourceManager: drawable ids by image file name, from the app's
// Resource.Drawable class ("Add.png" -> Resource.Drawable.Add); 0 when there is none.
using System;
using System.IO;
using Android.Content;
using Android.Graphics.Drawables;

namespace Xamarin.Forms.Platform.Android
{
	public static class ResourceManager
	{
		public static int GetDrawableByName (this string name)
		{
			if (string.IsNullOrEmpty (name))
				return 0;
			return global::Android.Content.Res.ResourceLookup.GetId (Path.GetFileNameWithoutExtension (name).Replace ('-', '_'), "drawable");
		}

		public static Drawable GetDrawable (this Context context, string name)
		{
			var id = GetDrawableByName (name);
			return id == 0 ? null : context.Resources.GetDrawable (id, context.Theme);
		}

		[Obsolete ("GetDrawable(this Resources, string) is obsolete as of version 2.5. Please use GetDrawable(this Context, string) instead.")]
		public static Drawable GetDrawable (this global::Android.Content.Res.Resources resource, string name)
		{
			var id = GetDrawableByName (name);
			return id == 0 ? null : resource.GetDrawable (id, null);
		}

		public static int GetResourceByName (string name) => global::Android.Content.Res.ResourceLookup.GetId (name, "drawable");
	}
}
