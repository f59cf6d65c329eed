// Stands in for Android.Content.Res.Resources of Mono.Android: the app's resources on this machine. Ids are those of
// the app's Resource classes; the values they name (drawables, strings, dimensions) are not packaged here, so what
// is read is the value a missing resource has: an empty drawable, the id's name, zero size.
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	[Register ("android/content/res/Resources", DoNotGenerateAcw = true)]
	public partial class Resources : Java.Lang.Object
	{
		static Resources s_system;

		readonly DisplayMetrics displayMetrics = new DisplayMetrics ();

		internal Resources ()
		{
			Configuration = new Configuration ();
		}

		public static Resources System => s_system ?? (s_system = new Resources ());

		public DisplayMetrics DisplayMetrics => displayMetrics;

		public Configuration Configuration { get; }

		public virtual Drawable GetDrawable (int id) => GetDrawable (id, null);

		public virtual Drawable GetDrawable (int id, Theme theme) => new ColorDrawable (Color.Transparent);

		public virtual Color GetColor (int id) => GetColor (id, null);

		public virtual Color GetColor (int id, Theme theme) => Color.Transparent;

		public virtual float GetDimension (int id) => 0;

		public virtual int GetDimensionPixelSize (int id) => (int) GetDimension (id);

		public virtual int GetDimensionPixelOffset (int id) => (int) GetDimension (id);

		public virtual string GetString (int id) => GetResourceEntryName (id);

		public virtual int GetInteger (int id) => 0;

		public virtual bool GetBoolean (int id) => false;

		/// <summary>The id of a resource by name and type ("drawable", "id", ...) in the app's Resource classes; 0 when there is none.</summary>
		public virtual int GetIdentifier (string name, string defType, string defPackage) => ResourceLookup.GetId (name, defType);

		public virtual string GetResourceEntryName (int resid) => ResourceLookup.GetName (resid) ?? throw new NotFoundException ("Unable to find resource ID #0x" + resid.ToString ("x"));

		public Theme NewTheme () => new Theme (this);

		[Register ("android/content/res/Resources$Theme", DoNotGenerateAcw = true)]
		public sealed class Theme : Java.Lang.Object
		{
			readonly Resources resources;

			internal Theme (Resources resources)
			{
				this.resources = resources;
			}

			public Resources Resources => resources;

			/// <summary>The values of the attributes in this theme: none is packaged here, so each reads its default.</summary>
			public TypedArray ObtainStyledAttributes (int [] attrs) => new TypedArray (attrs.Length);

			/// <summary>No theme is packaged here: an attribute resolves to nothing.</summary>
			public bool ResolveAttribute (int resid, TypedValue outValue, bool resolveRefs) => false;
		}

		[Register ("android/content/res/Resources$NotFoundException", DoNotGenerateAcw = true)]
		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException (string message)
				: base (message)
			{
			}
		}
	}
}
