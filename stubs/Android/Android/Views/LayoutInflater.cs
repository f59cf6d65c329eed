// Stands in for Android.Views.LayoutInflater of Mono.Android: makes the views of a layout. The layouts ship as XML
// under the app's Resources/layout folder (beside the program); each element names a view class (Android.Widget,
// Android.Views or a full class name, .NET or Java) and android:id="@+id/name" gives it the id of that name.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/LayoutInflater", DoNotGenerateAcw = true)]
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly XNamespace s_android = "http://schemas.android.com/apk/res/android";

		readonly Context context;

		LayoutInflater (Context context)
		{
			this.context = context;
		}

		public Context Context => context;

		public static LayoutInflater From (Context context) => new LayoutInflater (context);

		public View Inflate (int resource, ViewGroup root) => Inflate (resource, root, root != null);

		public View Inflate (int resource, ViewGroup root, bool attachToRoot)
		{
			var name = context.Resources.GetResourceEntryName (resource);
			var path = System.IO.Path.Combine (AppContext.BaseDirectory, "Resources", "layout", name + ".xml");
			if (!System.IO.File.Exists (path))
				throw new Resources.NotFoundException ($"Layout resource {name} (#0x{resource:x}) is not in {path}");
			var view = Create (XDocument.Load (path).Root);
			// When attachToRoot is false, root goes unused, while Android still builds the view's
			// layout params from it.
			if (root != null) {
				if (attachToRoot) {
					root.AddView (view);
					return root;
				}
			}
			return view;
		}

		View Create (XElement element)
		{
			var type = FindType (element.Name.LocalName);
			if (type == null)
				throw new InflateException ($"Error inflating class {element.Name.LocalName}");
			// Only a Context constructor is called, while Android calls the one taking a context
			// and an attribute set.
			var view = (View) Activator.CreateInstance (type, context);
			var id = (string) element.Attribute (s_android + "id");
			if (id != null) {
				var slash = id.IndexOf ('/');
				view.Id = ResourceLookup.GetId (id.Substring (slash + 1), "id");
			}
			var width = Dimension ((string) element.Attribute (s_android + "layout_width"));
			var height = Dimension ((string) element.Attribute (s_android + "layout_height"));
			// Only id, layout sizes, text and orientation are read from the element.
			view.LayoutParameters = new ViewGroup.MarginLayoutParams (width, height);
			if (view is Android.Widget.TextView text && element.Attribute (s_android + "text") is XAttribute t)
				text.Text = t.Value;
			if (view is Android.Widget.LinearLayout linear && (string) element.Attribute (s_android + "orientation") == "vertical")
				linear.Orientation = Android.Widget.Orientation.Vertical;
			if (view is ViewGroup group)
				foreach (var child in element.Elements ())
					group.AddView (Create (child));
			return view;
		}

		static int Dimension (string value)
		{
			switch (value) {
			case null:
			case "wrap_content":
				return ViewGroup.LayoutParams.WrapContent;
			case "match_parent":
			case "fill_parent":
				return ViewGroup.LayoutParams.MatchParent;
			}
			// dp, dip and sp all scale by a fixed 2.625, so "16sp" gives 42; a value that does not
			// parse gives wrap_content.
			var digits = value.TrimEnd ('d', 'p', 'i', 's', 'x');
			return float.TryParse (digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)
				? (int) Math.Round (value.EndsWith ("px") ? number : number * 2.625f)
				: ViewGroup.LayoutParams.WrapContent;
		}

		static Type FindType (string name)
		{
			var mine = typeof (View).Assembly;
			if (name.IndexOf ('.') < 0)
				return mine.GetType ("Android.Widget." + name) ?? mine.GetType ("Android.Views." + name);
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				var type = assembly.GetType (name, false, true);
				if (type != null)
					return type;
			}
			// A Java class name (com.google.android.material...) names the view registered under it.
			var java = name.Replace ('.', '/');
			foreach (var type in mine.GetTypes ())
				if (type.GetCustomAttribute<RegisterAttribute> (false)?.Name == java && typeof (View).IsAssignableFrom (type))
					return type;
			return null;
		}
	}
}
