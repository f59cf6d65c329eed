/*
 * Displays a ButtonFormEntry as a tappable row whose label text mirrors the entry's Value and
 * whose taps call the entry's Clicked action. Only the constructor that takes an entry wires it
 * up: it subscribes to ValueChanged and sets the text, colour and alignment. The other
 * constructors only inflate the layout and leave Entry null, so taps on those views do nothing.
 * DisposeFormEntryView removes the ValueChanged subscription.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class ButtonFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private ButtonFormEntry Entry;

        public TextView Label;

        /// <summary>
        /// The Xamarin.Android runtime uses this constructor when it wraps an existing Java object.
        /// </summary>
        public ButtonFormEntry_Android(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public ButtonFormEntry_Android(Context context) : base(context)
        {
            Init();
        }

        public ButtonFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public ButtonFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public ButtonFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public ButtonFormEntry_Android(Context context, ButtonFormEntry entry) : base(context)
        {
            Init();
            Entry = entry;
            Entry.ValueChanged += Entry_ValueChanged;
            UpdateValue(entry.Value);
            Label.SetTextColor(Entry.TextColor.ToAndroid());
            Label.Gravity = GetTextAlignment(entry.HorizontalTextAlignment);
        }

        /// <summary>
        /// Start and End map directly; Center and any other value fall back to centred text.
        /// </summary>
        private GravityFlags GetTextAlignment(Xamarin.Forms.TextAlignment horizontalTextAlignment)
        {
            switch (horizontalTextAlignment)
            {
                case Xamarin.Forms.TextAlignment.Start:
                    return GravityFlags.Start;
                case Xamarin.Forms.TextAlignment.End:
                    return GravityFlags.End;
                default:
                    return GravityFlags.Center;
            }
        }

        private void Entry_ValueChanged(object sender, string e)
        {
            UpdateValue(e);
        }

        private void Init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_button, this);
            Label = FindViewById<TextView>(Resource.Id.buttonLabel);
            this.Click += View_Clicked;
        }

        private void UpdateValue(string value)
        {
            Label.Text = value;
        }

        private void View_Clicked(object sender, System.EventArgs e)
        {
            // Both null checks turn a tap into a no-op when no entry was given or the entry has no
            // Clicked action.
            Entry?.Clicked?.Invoke();
        }

        public void DisposeFormEntryView()
        {
            // Call this only on a view built with an entry, because Entry is dereferenced without
            // a check.
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
