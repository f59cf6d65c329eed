/*
 * Android view for a multi-line text form entry, keeping an EditText inside a TextInputLayout in
 * sync with the shared entry model. SetEntry applies the model's settings and subscribes in both
 * directions: user edits write the model's Value and re-check the required error, and model
 * changes write back into the text box. The entry's TextCompleted callback fires when editing
 * ends, on losing focus after a change or on a Done or Enter editor action. SetEntry must run
 * before the event-driven methods, and DisposeFormEntryView detaches from the model.
 */
using System;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Xamarin.Forms.Platform.Android;
using Google.Android.Material.TextField;
using Common.Utilities;

namespace Common.Droid.Controls.FormEntries
{
    public class TextMultiLineFormEntry_Android: LinearLayout, TextView.IOnEditorActionListener, IFormViewEntry
    {
        TextMultiLineFormEntry Entry;
        TextInputLayout etTextWrapper;
        /// <summary>
        /// Set once the user changes the text length and cleared when completion is reported, so
        /// losing focus without edits reports nothing.
        /// </summary>
        bool IsEditingText = false;

        public TextMultiLineFormEntry_Android(Android.Content.Context context) : base(context)
        {
            init();
        }

        public TextMultiLineFormEntry_Android(Android.Content.Context context, TextMultiLineFormEntry entry) : base(
            context)
        {
            init();
            SetEntry(entry);
        }

        public TextMultiLineFormEntry_Android(Android.Content.Context context, IAttributeSet attrs) : base(context,
            attrs)
        {
            init();
        }

        public TextMultiLineFormEntry_Android(Android.Content.Context context, IAttributeSet attrs,
            int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        void init()
        {
            Orientation = Orientation.Vertical;
            //Arrangement
            Inflate(Context, Resource.Layout.form_entry_text_multiline, this);

            etTextWrapper = FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);

            // Clears the EditText's own background so only the wrapper's decoration shows.
            etTextWrapper.EditText.SetBackgroundResource(Android.Resource.Color.Transparent);
        }

        void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry.Value = etTextWrapper.EditText.Text;
            // Only a change in character count sets the flag: typing one letter (0 before, 1
            // after) does, replacing one character with another does not.
            IsEditingText |= (e.AfterCount != e.BeforeCount);
            CheckForError();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            Entry.RefreshLayout();
        }

        void CheckForError()
        {
            // Whitespace-only text counts as missing for a required entry.
            if (Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text))
            {
                etTextWrapper.Error = Language.Translate("Value missing");
            }
            else
            {
                etTextWrapper.Error = null;
                // Disabling the error as well removes the space the layout reserves for the
                // message.
                etTextWrapper.ErrorEnabled = false;
            }
        }

        void UpdateText()
        {
            // The equality check stops a loop, since writing Text raises TextChanged, which writes
            // the model value again.
            if (etTextWrapper.EditText.Text != Entry.Value)
            {
                // Hint animation is off around the programmatic write, so the floating hint moves
                // without animating.
                etTextWrapper.HintAnimationEnabled = false;
                etTextWrapper.EditText.Text = Entry.Value;
                etTextWrapper.HintAnimationEnabled = true;
            }
        }

        /// <summary>
        /// Each call adds the three handlers again, so it is meant to be called once per view.
        /// </summary>
        public void SetEntry(TextMultiLineFormEntry entry)
        {
            Entry = entry;

            etTextWrapper.EditText.SetMinLines(Entry.MinimumLines);

            etTextWrapper.Hint = Entry.LabelWithRequiredText;
            etTextWrapper.EditText.SetTextColor(entry.TextColor.ToAndroid());

            if (entry.MaximumLength != null)
            {
                var fArray = new IInputFilter[1];
                // The length filter stops input beyond the maximum; SetFilters replaces any
                // filters the EditText had.
                fArray[0] = new InputFilterLengthFilter(entry.MaximumLength.Value);
                etTextWrapper.EditText.SetFilters(fArray);
            }

            if (entry.IsReadOnly)
            {
                Alpha = 0.6f;
                etTextWrapper.EditText.Enabled = false;
            }

            // set initial
            UpdateText();

            // listen for changes
            etTextWrapper.EditText.TextChanged += EditText_TextChanged;
            etTextWrapper.EditText.FocusChange += EditText_OnFocusChange;
            Entry.ValueChanged += Entry_ValueChanged;
        }

        void EditText_OnFocusChange(object sender, FocusChangeEventArgs e)
        {
            if (!e.HasFocus && IsEditingText)
            {
                IsEditingText = false;
                TextCompleted();
            }
        }

        void Entry_ValueChanged(object sender, string e)
        {
            UpdateText();
            CheckForError();
        }

        void TextCompleted()
        {
            Entry.TextCompleted?.Invoke(Entry);
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            // Done, or an Enter key released without an IME action, ends editing; the action is
            // reported as handled in every case.
            if (actionId == ImeAction.Done || (actionId == ImeAction.ImeNull && e != null && e.KeyCode == Keycode.Enter && e != null && e.Action == KeyEventActions.Up))
            {
                Common.Droid.Utilities.Utils.HideKeyboard(etTextWrapper.EditText);
                IsEditingText = false;
                TextCompleted();
            }

            return true;
        }

        public void DisposeFormEntryView()
        {
            // Only the model subscription is removed; it is the reference from the model back to
            // this view.
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
