/*
 * Shows a SegmentedControlEntry as a titled row that hosts a segmented control rendered natively.
 * SetEntry binds the entry and looks up the child views; it is reached only through the
 * entry-taking constructor. UpdateValues throws away the previous control and builds a new one
 * from the entry and its current value each time the entry raises ValueChanged. A selection made
 * in the control is copied back into Entry.Value before the entry is told about it.
 * DisposeFormEntryView detaches the handler on the entry.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Common.Utilities;
using Java.Lang;

namespace Common.Droid.Controls.FormEntries
{
    public class SegmentedControlCell_Android : LinearLayout, IFormViewEntry
    {
        SegmentedControlEntry Entry;
        SegmentedControl SegmentedControl;

        // Controls
        TextView TitleLabel;
        LinearLayout SegmentedControlContainer;

        public SegmentedControlCell_Android(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context) :
            base(context)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public SegmentedControlCell_Android(Context context, SegmentedControlEntry entry) :
            base(context)
        {
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            this.Orientation = Orientation.Vertical;
            // Passing this as the root attaches the inflated layout as children of this view. The
            // vertical orientation set just before stacks the label above the control container.
            Inflate(Context, Resource.Layout.form_entry_segmentedcontrol, this);
        }

        void SetEntry(SegmentedControlEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += Entry_ValueChanged;

            // The views are looked up here rather than in Init, so they exist only once an entry
            // has been set.
            TitleLabel = FindViewById<TextView>(Resource.Id.tvLabel);
            SegmentedControlContainer = FindViewById<LinearLayout>(Resource.Id.segmenedControlContainer);

            UpdateValues(Entry.Value);
        }

        void Entry_ValueChanged(object sender, SegmentedControlData e)
        {
            UpdateValues(e);
        }

        void UpdateValues(SegmentedControlData value)
        {
            // Label
            if (!string.IsNullOrEmpty(Entry.Label))
            {
                TitleLabel.Text = Entry.LabelWithRequiredText;
            }
            else
            {
                // An entry with a null or empty label hides the title row entirely, so it takes no
                // space.
                TitleLabel.Visibility = Android.Views.ViewStates.Gone;
            }


            // Detaching the old control's handler keeps a replaced control from writing selections
            // back into the entry.
            if (SegmentedControl != null)
            {
                SegmentedControl.ValueChanged -= SegmentedControl_ValueChanged;
                SegmentedControl = null;
            }

            // The control takes its options and current selection from the incoming value, and its
            // layout and deselect behaviour from the entry.
            SegmentedControl = new SegmentedControl
            {
                ApportionsSegmentWidthsByContent = Entry.ApportionsSegmentWidthsByContent,
                Children = value.Items,
                SelectedOptionID = value.SelectedValue,
                IsDeselectable = Entry.IsDeselectable,
                HeightSize = Entry.HeightSize,
                TintColor = CalbedexColors.GrayLight,
            };

            SegmentedControl.ValueChanged += SegmentedControl_ValueChanged;
            // The container is cleared so that it holds exactly one renderer after each rebuild.
            SegmentedControlContainer.RemoveAllViews();

            var renderer = new SegmentedControl_Android(Context, SegmentedControl);
            // The control's height size is treated as dp and converted to pixels for the minimum
            // height. For example, a value of 44 becomes 88 px on a 2x-density screen.
            renderer.SetMinimumHeight(Common.Droid.Utilities.Utils.PixelsFromDp((int)SegmentedControl.GetHeightSize()));
            SegmentedControlContainer.AddView(renderer);
        }

        void SegmentedControl_ValueChanged(object sender, System.EventArgs eventArgs)
        {
            // The selection is written into the existing value object in place. The entry is then
            // notified with the selected data.
            Entry.Value.SelectedValue = SegmentedControl.SelectedOptionID;
            Entry.Value.SelectedData = SegmentedControl.SelectedData;
            Entry.OnSelectionChanged(SegmentedControl.SelectedData);
        }

        /// <summary>
        /// Only the entry subscription is removed here, because the entry can outlive this view.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
