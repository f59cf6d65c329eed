/*
 * Builds a tappable block of single-line labels from the text elements a latest-task entry
 * supplies, stacking one TextView per element. The constructor inflates the layout, then SetEntry
 * clears the container and adds a label for each element. Each element's named font size is mapped
 * to a fixed sp value. A tap anywhere on the block invokes the entry's Clicked callback.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Droid.Utilities;
using Field.Controls.Form;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using TextAlignment = Android.Views.TextAlignment;
using View = Android.Views.View;

namespace Field.Droid.Controls.FormEntries
{
    public class LatestTaskFormEntry_Android : LinearLayout, IFormViewEntry
    {
        LatestTaskFormEntry Entry;
        LinearLayout LabelContainer;

        public LatestTaskFormEntry_Android(Context context, LatestTaskFormEntry entry) : base(context)
        {
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            Orientation = Orientation.Vertical;
            
            Inflate(Context, Resource.Layout.form_entry_latesttask, this);
            LabelContainer = FindViewById<LinearLayout>(Resource.Id.labelContainer);
            Click += OnClick;
        }

        void SetEntry(LatestTaskFormEntry entry)
        {
            Entry = entry;
            var labels = entry.GetLatestTaskElements();
            // Clearing first stops a second SetEntry call from stacking duplicate labels under the
            // old ones.
            LabelContainer.RemoveAllViews();
            foreach(var tl in labels)
            {
                LabelContainer.AddView(GetLabel(tl));
            }
        }

        void OnClick(object sender, EventArgs eventArgs)
        {
            // Both Entry and its callback may be null, so a tap before binding, or with no handler
            // set, does nothing.
            Entry?.Clicked?.Invoke();
        }

        TextView GetLabel(LatestTaskFormEntry.TextLabel tl)
        {
            var l = new TextView(Context)
            {
                Text = tl.Text,
                Ellipsize = TextUtils.TruncateAt.End,
                LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
            };
            // The size is given in sp, so it scales with the user's system font setting.
            l.SetTextSize(ComplexUnitType.Sp, GetSizeFromNamedSize(tl.FontSize));
            // Together with the end ellipsis set above, long text is cut to one line that ends in
            // an ellipsis.
            l.SetSingleLine();
            l.SetTextColor(tl.TextColor.ToAndroid());
            return l;
        }

        /// <summary>
        /// Maps a named size to a fixed sp value, for example Micro 13, Small 15, Default and
        /// Medium 18, Large 20. Any value not listed falls back to 10.
        /// </summary>
        int GetSizeFromNamedSize(NamedSize size)
        {
            int output = 10;
            switch (size)
            {
                case NamedSize.Micro:
                    output = 13;
                    break;
                case NamedSize.Small:
                    output = 15;
                    break;
                case NamedSize.Default:
                case NamedSize.Medium:
                    output = 18;
                    break;
                case NamedSize.Large:
                    output = 20;
                    break;
            }

            return output;
        }

        /// <summary>
        /// There is nothing to release: the only subscription is to this view's own Click event,
        /// not to any model event.
        /// </summary>
        public void DisposeFormEntryView()
        {

        }
    }
}
