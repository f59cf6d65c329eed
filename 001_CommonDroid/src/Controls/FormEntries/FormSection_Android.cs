/*
 * Builds one card-style section of a form on Android. It inflates a layout holding a title, a card
 * and a child container, then turns each visible form entry model into its matching native view
 * and stacks the views with a divider between neighbours. GetView maps each known entry type to
 * its Android view and otherwise asks an app-specific resolver from DependencyService, throwing
 * when nothing handles the entry. The card's margins and corner radius depend on whether this is
 * the first section and whether margins are on, and UpdateMargin can re-apply them later.
 * GetEntryViews collects the entry views, skipping dividers, and DisposeFormSectionView uses it to
 * let each entry release its handlers.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using View = Android.Views.View;

namespace Common.Droid.Controls.FormEntries
{
    public class FormSection_Android : LinearLayout, IFormViewSection
    {
        /// <summary>
        /// Looked up from the inflated form_section layout by Init; they stay null until Init has
        /// run.
        /// </summary>
        private TextView tvTitle;
        private LinearLayout ChildContainer;
        private AndroidX.CardView.Widget.CardView CardView;

        /// <summary>
        /// Fixed at construction, since only the top margin of the first section differs; HasMargin
        /// is overwritten by each UpdateMargin call.
        /// </summary>
        private bool IsFirstSection;
        private bool HasMargin;

        /// <summary>
        /// Init must run before SetEntry, because SetEntry writes to tvTitle, which Init looks up.
        /// </summary>
        public FormSection_Android(Context context, FormSection entry, bool isFirstSection, bool hasMargin) : base(context)
        {
            this.IsFirstSection = isFirstSection;
            this.HasMargin = hasMargin;
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            Orientation = Orientation.Vertical;
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Inflating with this as the root attaches the layout to the section, so the
            // FindViewById calls below search inside it.
            Inflate(Context, Resource.Layout.form_section, this);
            tvTitle = FindViewById<TextView>(Resource.Id.tvTitle);
            ChildContainer = FindViewById<LinearLayout>(Resource.Id.childContainer);
            CardView = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.cardView);

            // Runs after CardView is found, because UpdateMargin writes the card's radius, margins
            // and elevation.
            UpdateMargin(HasMargin);
        }

        public void SetEntry(FormSection formSection)
        {
            // A null, empty or whitespace title hides the title view as Gone, so it takes no
            // space.
            tvTitle.Visibility = string.IsNullOrWhiteSpace(formSection.Title) ? ViewStates.Gone : ViewStates.Visible;
            tvTitle.Text = formSection.Title;
        }

        public void UpdateMargin(bool hasMargin)
        {
            HasMargin = hasMargin;
            // Example: if 10 dp is 20 px, the first section gets a top margin of 20 and a bottom
            // margin of 10, and later sections get 10 and 10, so two adjacent cards are 20 px
            // apart, the same as the first card's top gap.
            var marginPixels = Utilities.Utils.PixelsFromDp(10);
            var horizontalMargin = hasMargin ? marginPixels : 0;

            // Rounded corners only when margins are on; an edge-to-edge card with no margins gets
            // square corners.
            CardView.Radius = HasMargin ? Utilities.Utils.PixelsFromDp(2) : 0;
            Utilities.Utils.SetMargins(CardView, horizontalMargin, IsFirstSection ? marginPixels : marginPixels / 2, horizontalMargin, marginPixels / 2);

            // This reads the static FormView.HasShadow, so the setting is shared by every section;
            // when it is true the elevation from the layout is left as it is.
            if (!FormView.HasShadow)
            {
                CardView.CardElevation = 0;
            }
        }

        /// <summary>
        /// Hidden entries and entries that yield no view return before the divider step, so they
        /// leave no stray divider behind.
        /// </summary>
        public void AddChild(FormEntry entry)
        {
            if (!entry.Visible)
                return;

            View view = GetView(entry);

            if (view == null)
                return;

            // A divider goes in before every view except the first, so n added entry views get n-1
            // dividers.
            if (ChildContainer.ChildCount > 0)
            {
                View divider = new View(Context);
                divider.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)Utilities.Utils.GetDpSize());
                divider.SetBackgroundColor(Common.Utilities.CalbedexColors.Separator.ToAndroid());
                ChildContainer.AddView(divider);
            }

            ChildContainer.AddView(view);
        }

        public void DisposeFormSectionView()
        {
            var views = GetEntryViews();
            views.ForEach(x => x.DisposeFormEntryView());
        }

        /// <summary>
        /// Only children implementing IFormViewEntry are returned, so dividers are skipped and the
        /// list index is the entry's position among displayed entries; FormView_Android's index
        /// lookup depends on this. Returns an empty list when ChildContainer is null.
        /// </summary>
        public List<IFormViewEntry> GetEntryViews()
        {
            var formEntryViews = new List<IFormViewEntry>();

            if (ChildContainer == null)
            {
                return formEntryViews;
            }

            for (var i = 0; i < ChildContainer.ChildCount; i++)
            {
                var view = ChildContainer.GetChildAt(i);
                if (view is IFormViewEntry formViewEntry)
                {
                    formEntryViews.Add(formViewEntry);
                }
            }

            return formEntryViews;
        }

        /// <summary>
        /// The checks run in order and the first match wins, so an entry whose type derives from
        /// one tested earlier gets that earlier view. Types with no match fall through to the
        /// resolver.
        /// </summary>
        View GetView(FormEntry entry)
        {
            if (entry is TextFormEntry)
                return new TextFormEntry_Android(Context, (TextFormEntry)entry);
            if (entry is IntegerFormEntry)
                return new IntegerFormEntry_Android(Context, (IntegerFormEntry)entry);
            if (entry is BigIntegerFormEntry)
                return new BigIntegerFormEntry_Android(Context, (BigIntegerFormEntry)entry);
            if (entry is FloatFormEntry)
                return new FloatFormEntry_Android(Context, (FloatFormEntry)entry);
            if (entry is BoolFormEntry)
                return new BoolFormEntry_Android(Context, (BoolFormEntry)entry);
            if (entry is DateFormEntry)
                return new DateFormEntry_Android(Context, (DateFormEntry)entry);
            if (entry is LabelFormEntry)
                return new LabelFormEntry_Android(Context, (LabelFormEntry)entry);
            if (entry is TimeDurationFormEntry)
                return new TimeDurationFormEntry_Android(Context, (TimeDurationFormEntry)entry);
            if (entry is NavigateFormEntry)
                return new NavigateFormEntry_Android(Context, (NavigateFormEntry)entry);
            if (entry is EnumFormEntry)
                return new EnumFormEntry_Android(Context, (EnumFormEntry)entry);
            if (entry is Common.Controls.Form.Entries.PhotoFormEntry)
                return new PhotoFormEntry_Android(Context, (Common.Controls.Form.Entries.PhotoFormEntry)entry);
            if (entry is TextMultiLineFormEntry)
                return new TextMultiLineFormEntry_Android(Context, (TextMultiLineFormEntry)entry);
            if (entry is Common.Controls.Form.Entries.SegmentedControlEntry)
                return new SegmentedControlCell_Android(Context, (Common.Controls.Form.Entries.SegmentedControlEntry)entry);
            if (entry is Common.Controls.Form.Entries.ButtonFormEntry)
                return new ButtonFormEntry_Android(Context, (Common.Controls.Form.Entries.ButtonFormEntry)entry);
            if (entry is NavigateMultiLineFormEntry)
                return new NavigateMultiLineFormEntry_Android(Context, (NavigateMultiLineFormEntry)entry);
            if (entry is TimeFormEntry)
                return new TimeFormEntry_Android(Context, (TimeFormEntry)entry);
            if (entry is Common.Controls.Form.Entries.RegistrationItemFormEntry)
                return new RegistrationItemFormEntry_Android(Context, (Common.Controls.Form.Entries.RegistrationItemFormEntry)entry);
            if (entry is Common.Controls.Form.Entries.SignatureEntry)
                return new SignatureEntry_Android(Context, (Common.Controls.Form.Entries.SignatureEntry)entry);
            if (entry is Common.Controls.Form.HeadingEntry)
                return new HeadingEntry_Android(Context, (Common.Controls.Form.HeadingEntry)entry);
            if (entry is TaskAttachmentEntry)
                return new TaskAttachmentEntry_Android(Context, (TaskAttachmentEntry)entry);
            if (entry is HelpTextViewEntry)
                return new HelpTextViewEntry_Android(Context, (HelpTextViewEntry)entry);

            // The resolver may not be registered; the null-conditional call then yields null, and
            // the entry ends in NotImplementedException.
            var resolver = DependencyService.Get<IAppSpecificFormEntryResolver>();

            View view = resolver?.GetView(entry);

            if (view == null)
                throw new NotImplementedException("Form entry not implemented for Android");

            return view;
        }
    }
}
