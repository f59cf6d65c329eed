/*
 * Styles the login Entry on Android and sets its autofill hints. On attach it aligns the text left
 * and vertically centred, adds side padding with 50 dp on the right, and applies a rounded-border
 * background. The autofill hint is set again whenever IsPassword changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Views;
using Common.Controls;
using Common.Droid.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.CustomLoginEntry), typeof(Common.Droid.CustomRenderers.CustomLoginEntryRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CustomLoginEntryRenderer : EntryRenderer
	{
		public CustomLoginEntryRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				Control.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
				// The left padding is LoginEntry.SidePadding and the right padding is 50 dp, both
				// converted to pixels.
				Control.SetPadding(Utils.PixelsFromDp((int)LoginEntry.SidePadding), 0, Utils.PixelsFromDp(50), 0);
				Control.SetBackgroundResource(Resource.Drawable.entry_rounded_border);
				UpdateIsPassword();
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			switch (e.PropertyName)
			{
				case nameof(Element.IsPassword):
					UpdateIsPassword();
					break;
			}
		}

		void UpdateIsPassword()
		{
			if (Element == null)
			{
				return;
			}

			// The autofill APIs exist only from API level 26, so earlier devices get no hints.
			if ((int)Build.VERSION.SdkInt < 26)
			{
				return;
			}

			// A password field gets the "password" hint and an email-keyboard field gets
			// "username". In every other case the autofill settings are left as they were.
			if (Element.IsPassword)
			{
				Control.ImportantForAutofill = ImportantForAutofill.Yes;
				Control.SetAutofillHints("password");
			}
			else if (Element.Keyboard == Keyboard.Email)
			{
				Control.ImportantForAutofill = ImportantForAutofill.Yes;
				Control.SetAutofillHints("username");
			}
		}
	}
}
