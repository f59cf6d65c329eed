/*
 * Inflates the shutter-button layout, sets its icon and makes the whole layout clickable, so the
 * renderer's Click handler fires on a tap anywhere in it.
 */
using Android.Content;
using Android.Widget;

namespace Common.Droid.CustomRenderers
{
	public class CameraShutterButton_Android : RelativeLayout
	{
		ImageView ivIcon;

		public CameraShutterButton_Android(Context context) : base(context)
		{
			Inflate(Context, Resource.Layout.camera_shutter_button, this);

			ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
			ivIcon.SetImageResource(Resource.Drawable.TakePhotoButton);

			Clickable = true;
		}
	}
}
