/*
 * Displays a single line of footer text in the shared gray colour. Every constructor runs Init,
 * which inflates the footer layout and colours the label. The constructor that takes text then
 * sets it, and UpdateText can replace it later.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Common.Utilities;
using System;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class FooterView : LinearLayout
    {
        private TextView Label;

        /// <summary>
        /// The Xamarin.Android runtime uses this constructor when it wraps an existing Java object.
        /// </summary>
        public FooterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public FooterView(Context context) : base(context)
        {
            Init();
        }

        public FooterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public FooterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public FooterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public FooterView(Context context, string footerText) : base(context)
        {
            Init();
            UpdateText(footerText);
        }

        private void Init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_footer, this);
            Label = FindViewById<TextView>(Resource.Id.textLabel);
            Label.SetTextColor(CalbedexColors.Gray.ToAndroid());
        }

        /// <summary>
        /// Only the text changes here; the view stays visible even when the new text is empty.
        /// </summary>
        public void UpdateText(string footerText)
        {
            Label.Text = footerText;
        }
    }
}
