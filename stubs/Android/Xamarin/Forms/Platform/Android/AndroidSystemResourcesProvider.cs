// Part of the Xamarin.Forms.Platform.Android stand-in: the system resources Application reads, the Device.Styles text
// styles with Android's sizes.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources ()
		{
			var resources = new ResourceDictionary ();
			resources [Device.Styles.TitleStyleKey] = TextStyle (NamedSize.Large);
			resources [Device.Styles.SubtitleStyleKey] = TextStyle (NamedSize.Medium);
			resources [Device.Styles.BodyStyleKey] = TextStyle (NamedSize.Default);
			resources [Device.Styles.CaptionStyleKey] = TextStyle (NamedSize.Small);
			resources [Device.Styles.ListItemTextStyleKey] = TextStyle (NamedSize.Medium);
			resources [Device.Styles.ListItemDetailTextStyleKey] = TextStyle (NamedSize.Small);
			return resources;
		}

		/// <summary>
		/// Only font size here; the real provider reads size, family and colour from theme text
		/// appearances.
		/// </summary>
		static Style TextStyle (NamedSize size)
		{
			var style = new Style (typeof (Label));
			style.Setters.Add (new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize (size, typeof (Label)) });
			return style;
		}
	}
}
