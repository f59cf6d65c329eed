/*
 * Renders a shared segmented control as a horizontal radio group with one button per option and
 * keeps the two in step in both directions. Checking a button writes the matching option ID to the
 * shared control's SelectedOptionID. The control's ValueChanged event calls SetSelection to check
 * the matching button. Option IDs are held in a list parallel to the child buttons, so a button's
 * index in the group maps to its ID, and SetupChildren rebuilds both together.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Common.Controls;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using Color = Android.Graphics.Color;

namespace Common.Droid.Controls
{
    public partial class SegmentedControl_Android : RadioGroup
    {
        private readonly SegmentedControl SegmentedControl;
        public List<SegmentButton> RadioButtonList;
        /// <summary>
        /// Index i holds the ID of child button i.
        /// </summary>
        private List<string> SegmentOptions = new List<string>();

        Color TintColor
        {
            get
            {
                // Falls back to a fixed green when no shared control is given.
                if (SegmentedControl == null)
                {
                    return CalbedexColors.CalbedexGreen.ToAndroid();
                }
                return SegmentedControl.TintColor.ToAndroid();
            }
        }

        Color BackgroundColor
        {
            get
            {
                var backgroundColor = SegmentedControl?.BackgroundColor;
                // A component of -1 marks an unset Forms colour, which falls back to white.
                bool isColorDefined = backgroundColor?.R != -1 && backgroundColor?.G != -1 && backgroundColor?.B != -1;
                if (!isColorDefined)
                {
                    return CalbedexColors.White.ToAndroid();
                }

                return SegmentedControl.BackgroundColor.ToAndroid();
            }
        }

        public SegmentedControl_Android(Context context, SegmentedControl segmentedControl) : base(context)
        {
            SegmentedControl = segmentedControl;
            Init();
        }

        void Init()
        {
            CheckedChange += OnCheckedChange;
            SegmentedControl.ValueChanged += SegmentedControlOnValueChanged;
            SetupChildren();
        }

        void SegmentedControlOnValueChanged(object sender, EventArgs eventArgs)
        {
            SetSelection((sender as SegmentedControl).SelectedOptionID);
        }

        void OnCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            RadioGroup radioGroup = (RadioGroup)sender;

            // An id of -1 means nothing is checked, which happens while groups clear, so the
            // selection is cleared.
            if (radioGroup.CheckedRadioButtonId != -1)
            {
                SegmentButton checkedRadioButton = radioGroup.FindViewById(radioGroup.CheckedRadioButtonId) as SegmentButton;
                // The child index picks the option ID from SegmentOptions.
                int index = radioGroup.IndexOfChild(checkedRadioButton);

                SegmentedControl.SelectedOptionID = checkedRadioButton.Checked ? SegmentOptions[index] : null;

                // Every button is restyled after each change, not just the ones whose state
                // changed.
                ConfigureAllRadioButtons();
            }
            else
            {
                SegmentedControl.SelectedOptionID = null;

                ConfigureAllRadioButtons();
            }
        }

        void SetupChildren()
        {
            Orientation = Android.Widget.Orientation.Horizontal;
            LayoutParameters = new RadioGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

            RadioButtonList = new List<SegmentButton>();
            // Both lists are replaced and all views removed, so a rebuild leaves no stale buttons
            // or IDs.
            SegmentOptions = new List<string>();

            RemoveAllViews();

            for (var i = 0; i < SegmentedControl.Children.Count; i++)
            {
                var option = SegmentedControl.Children[i];
                var radioButton = new SegmentButton(SegmentedControl, option, Context);
                AddView(radioButton);
                RadioButtonList.Add(radioButton);
                SegmentOptions.Add(option.ID);
            }
            ConfigureAllRadioButtons();
            // Restores the control's current selection onto the new buttons.
            SetSelection(SegmentedControl.SelectedOptionID);
        }

        public void UpdateChildren()
        {
            SetupChildren();
        }

        public void SetSelection(string selectedOptionId)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                SegmentButton radioButton = (SegmentButton)GetChildAt(i);

                // For a deselectable control, every checked button before the match is unchecked.
                // With options A, B, C and B checked, SetSelection("C") unchecks B at index 1 and
                // checks C at index 2. An ID with no match checks nothing and leaves every button
                // unchecked.
                if (SegmentedControl.IsDeselectable && radioButton.Checked)
                {
                    radioButton.Checked = false;
                }

                var optionId = SegmentOptions[i];
                if (selectedOptionId == optionId)
                {
                    radioButton.Checked = true;
                    // Stops at the first match.
                    break;
                }
            }
        }

        void ConfigureAllRadioButtons()
        {
            for (int i = 0; i < RadioButtonList.Count; i++)
            {
                SegmentButton radioButton = RadioButtonList[i];
                ConfigureRadioButton(i, radioButton);

            }
        }
    }
}
