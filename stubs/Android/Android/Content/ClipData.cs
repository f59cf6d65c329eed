// Stands in for Android.Content.ClipData of Mono.Android: the items a share or pick hands over.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ClipData", DoNotGenerateAcw = true)]
	public partial class ClipData : Java.Lang.Object
	{
		readonly List<Item> items = new List<Item> ();

		/// <summary>
		/// The label and MIME types are dropped, whereas Android keeps them in the clip's
		/// description.
		/// </summary>
		public ClipData (string label, string [] mimeTypes, Item item)
		{
			items.Add (item);
		}

		public int ItemCount => items.Count;

		public Item GetItemAt (int index) => items [index];

		public void AddItem (Item item) => items.Add (item);

		[Register ("android/content/ClipData$Item", DoNotGenerateAcw = true)]
		public class Item : Java.Lang.Object
		{
			public Item (string text)
			{
				Text = text;
			}

			public Item (Android.Net.Uri uri)
			{
				Uri = uri;
			}

			public string Text { get; }

			public Android.Net.Uri Uri { get; }
		}
	}
}
