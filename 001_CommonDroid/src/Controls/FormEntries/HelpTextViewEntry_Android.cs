/*
 * Shows a HelpTextViewEntry's text with each detected link range turned into a green clickable
 * span that opens the link's Uri. Each ValueChanged rebuilds the whole spannable text, and
 * DisposeFormEntryView unsubscribes. HelpTextClickableSpan forwards a tap to the Action it holds.
 */
using System;

using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Utilities;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace Common.Droid.Controls.FormEntries
{
    public sealed class HelpTextViewEntry_Android : LinearLayout, IFormViewEntry
    {
        HelpTextViewEntry Entry;
        readonly TextView textView;

        public HelpTextViewEntry_Android(Context context, HelpTextViewEntry entry) : base(context)
        {
            Entry = entry;

            Inflate(Context, Resource.Layout.form_entry_helptext, this);
            textView = FindViewById<TextView>(Resource.Id.helpTextView);

            UpdateValue(Entry.Value);
            Entry.ValueChanged += Entry_ValueChanged;
        }

        void Entry_ValueChanged(object sender, string e)
        {
            UpdateValue(e);
        }

        void UpdateValue(string value)
        {
            // Ranges come from GetChecklistHelpTextLinks; SetSpan treats the end as exclusive, so
            // each span covers FirstIndexInString up to but not including LastIndexInString.
            var links = HelpTextViewEntry.GetChecklistHelpTextLinks(value);

            var formattedString = new SpannableString(value);

            foreach (var helpTextLink in links)
            {
                // Each link gets its own span, and the lambda captures that iteration's
                // helpTextLink, so each span opens its own Uri.
                var clickableSpan = new HelpTextClickableSpan
                {
                    Click = () =>
                    {
                        Device.OpenUri(helpTextLink.Uri);
                    }
                };

                formattedString.SetSpan(clickableSpan, helpTextLink.FirstIndexInString, helpTextLink.LastIndexInString, SpanTypes.ExclusiveExclusive);
                formattedString.SetSpan(new ForegroundColorSpan(CalbedexColors.CalbedexGreen.ToAndroid()), helpTextLink.FirstIndexInString, helpTextLink.LastIndexInString, SpanTypes.ExclusiveExclusive);

            }

            textView.TextFormatted = formattedString;
            // LinkMovementMethod is what passes taps on to ClickableSpan; without it the spans
            // would not respond.
            textView.MovementMethod = new LinkMovementMethod();
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }

    class HelpTextClickableSpan : ClickableSpan
    {
        public Action Click;

        /// <summary>
        /// With no Click action set, a tap does nothing.
        /// </summary>
        public override void OnClick(View widget)
        {
            Click?.Invoke();
        }
    }
}
