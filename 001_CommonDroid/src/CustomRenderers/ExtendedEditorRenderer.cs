/*
 * Removes the Android underline from an ExtendedEditor when ShowUnderlineAndroid is false by
 * setting a transparent background. The flag is read only when an element is attached.
 */
using Android.Content;
using Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.ExtendedEditor), typeof(Common.Droid.CustomRenderers.ExtendedEditorRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class ExtendedEditorRenderer : EditorRenderer
	{
		public ExtendedEditorRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				var element = (ExtendedEditor)e.NewElement;
				if (!element.ShowUnderlineAndroid)
				{
					// Replacing the background drawable also removes the native underline.
					Control.SetBackgroundResource(Android.Resource.Color.Transparent);
				}
			}
		}
	}
}
