/*
 * Circular avatar view that shows the current user's initials on a colored circle. Every
 * constructor inflates the user_avatar layout and then runs Update, which derives the text and
 * color from UserData.DisplayedName through AvatarUtilities.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using Common.Controls;
using Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls
{
	public class UserAvatar_Android : Android.Widget.RelativeLayout
	{
		TextView UserAvatarTextView;

		protected UserAvatar_Android(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Init();
		}

		public UserAvatar_Android(Context context) : base(context)
		{
			Init();
		}

		public UserAvatar_Android(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public UserAvatar_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Init();
		}

		public UserAvatar_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Init();
		}

		public UserAvatar_Android(Context context, UserAvatar avatar) : base(context)
		{
			Init();
			Update();
		}

		public void Init()
		{
			Inflate(Context, Resource.Layout.user_avatar, this);
			// If the layout has no userInitials view this stays null, and Update then changes
			// nothing.
			UserAvatarTextView = FindViewById<TextView>(Resource.Id.userInitials);
			Update();
		}

		public void Update()
		{
			var initials = UserData.DisplayedName;
			(var initialsText, var color) = AvatarUtilities.GetAvatarDetails(initials);

			if (UserAvatarTextView != null)
			{
				UserAvatarTextView.Text = initialsText;
				// The background is set before the color filter so that the filter applies to the
				// new circle drawable; Overlay blends the derived color into it.
				UserAvatarTextView.SetBackgroundResource(Resource.Drawable.user_avatar_circle);
				UserAvatarTextView.Background?.SetColorFilter(color.ToAndroid(), Android.Graphics.PorterDuff.Mode.Overlay);
			}
		}
	}
}
