/*
 * Shows a TextFormEntry as a Material text input with an optional accessory button, kept in
 * two-way sync with Entry.Value. Typing writes the text into the entry, rechecks the
 * required-field error and updates the clear button. A ValueChanged raised by the entry pushes the
 * value back into the editor, but only when it differs, which stops the two directions from
 * looping. SetEntry configures hint, color, read-only state, keyboard and accessory. It attaches
 * the editor's TextChanged handler last, so filling in the initial text is not echoed back into
 * the entry.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Utilities;
using Google.Android.Material.TextField;
using Java.Lang;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class TextFormEntry_Android : LinearLayout, IFormViewEntry
    {
        TextFormEntry Entry;
        TextInputLayout etTextWrapper;
        ImageView AccessoryButton;
        /// <summary>
        /// Error holds the message shown for a blank required entry. SetEntry sets it to a
        /// translated "Value missing" when ShowError is true, and to null otherwise.
        /// </summary>
        string Error = string.Empty;

        public TextFormEntry_Android(Context context) :
            base(context)
        {
            init();
        }

        public TextFormEntry_Android(Context context, TextFormEntry entry) :
            base(context)
        {
            init();
            SetEntry(entry);
        }

        public TextFormEntry_Android(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            init();
        }

        public TextFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
            init();
        }

        void init()
        {
            this.Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_text, this);
            etTextWrapper = FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);
            AccessoryButton = FindViewById<ImageView>(Resource.Id.etTextButton);
            // The editor's own background is made transparent so only the surrounding
            // TextInputLayout styling shows.
            etTextWrapper.EditText.SetBackgroundResource(Android.Resource.Color.Transparent);
        }

        void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The editor is the source here. If the entry then raises ValueChanged, UpdateText
            // sees identical text and leaves the editor alone.
            Entry.Value = etTextWrapper.EditText.Text;
            CheckForError();
            ToggleClearVisibility();
        }

        void CheckForError()
        {
            // An error appears only for a required entry whose text is blank or whitespace. With
            // ShowError false, Error is null and no message is shown.
            if (Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text))
            {
                etTextWrapper.Error = Error;
            }
            else
            {
                // Disabling the error as well as clearing it removes the error area the
                // TextInputLayout reserves below the field.
                etTextWrapper.Error = null;
                etTextWrapper.ErrorEnabled = false;
            }
        }

        void UpdateText()
        {
            // The equality check prevents rewriting the editor with its own text. Such a rewrite
            // would trigger TextChanged again and move the cursor.
            if (etTextWrapper.EditText.Text != Entry.Value)
            {
                // Hint animation is switched off during a programmatic set, so the floating hint
                // jumps into place instead of animating.
                etTextWrapper.HintAnimationEnabled = false;
                etTextWrapper.EditText.Text = Entry.Value;
                etTextWrapper.HintAnimationEnabled = true;
            }
        }

        public void SetEntry(TextFormEntry entry)
        {
            this.Entry = entry;
            // The error message is chosen once, when the entry is bound.
            Error = entry.ShowError ? Language.Translate("Value missing") : null;
            Entry.ValueChanged += Entry_ValueChanged;
            etTextWrapper.Hint = Entry.LabelWithRequiredText;
            etTextWrapper.EditText.SetTextColor(entry.TextColor.ToAndroid());

            if (entry.IsReadOnly)
            {
                this.Alpha = 0.6f;
                // A read-only entry is dimmed to 60% and the editor is disabled, but the accessory
                // button is still configured below.
                etTextWrapper.EditText.Enabled = false;
            }
            UpdateText();

            SetKeyboard();
            SetAccessoryButton();

            // Subscribing after UpdateText means the initial value does not write back into the
            // entry or run the error check.
            etTextWrapper.EditText.TextChanged += EditText_TextChanged;
        }

        private void SetAccessoryButton()
        {
            // The clear button takes precedence over the disclosure indicator. With
            // ShowClearButton true, the button shows a gray close icon and clears the value. With
            // only DisclosureIndicator, it shows a green add icon and invokes Entry.Clicked.
            if (Entry.CellAccessory == AccessoryType.DisclosureIndicator || Entry.ShowClearButton)
            {
                AccessoryButton.SetImageResource(Entry.ShowClearButton ? Resource.Drawable.Close : Resource.Drawable.Add);
                ImageViewUtilities.SetTintColor(AccessoryButton.Drawable, Entry.ShowClearButton ? CalbedexColors.Gray : CalbedexColors.CalbedexGreen);
                AccessoryButton.Visibility = ViewStates.Visible;
                AccessoryButton.Click += AccessoryButtonClick;
                ToggleClearVisibility();
            }
            else
            {
                AccessoryButton.Visibility = ViewStates.Gone;
            }
        }

        private void AccessoryButtonClick(object sender, EventArgs e)
        {
            if (Entry.ShowClearButton)
            {
                // Only the entry is cleared here. The editor empties if the entry's ValueChanged
                // brings the empty string back through UpdateText.
                Entry.Value = string.Empty;
            }
            else if (Entry.CellAccessory == AccessoryType.DisclosureIndicator)
            {
                Entry.Clicked?.Invoke();
            }
        }

        private void ToggleClearVisibility()
        {
            if (Entry.ShowClearButton)
            {
                // Invisible rather than Gone keeps the button's space, so the text field does not
                // change width as text appears and disappears.
                AccessoryButton.Visibility = string.IsNullOrEmpty(Entry.Value) ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        void SetKeyboard()
        {
            // Email and Url set the text class with their variation flag; other keyboard types leave
            // the inflated input type unchanged.
            if (Entry.Keyboard == Xamarin.Forms.Keyboard.Email)
            {
                etTextWrapper.EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
            }
            else if (Entry.Keyboard == Xamarin.Forms.Keyboard.Url)
            {
                etTextWrapper.EditText.InputType = InputTypes.ClassText | InputTypes.TextVariationUri;
            }
            else if (Entry.Keyboard == Xamarin.Forms.Keyboard.Telephone)
            {
                etTextWrapper.EditText.InputType = InputTypes.ClassPhone;
            }
            else if (Entry.Keyboard == Xamarin.Forms.Keyboard.Text)
            {
                etTextWrapper.EditText.InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
            }

            // The no-suggestions flag is added on top of whatever input type is already set. For
            // example, Email becomes ClassText | TextVariationEmailAddress |
            // TextFlagNoSuggestions.
            if (!Entry.AutoCorrect)
            {
                etTextWrapper.EditText.InputType = etTextWrapper.EditText.InputType | InputTypes.TextFlagNoSuggestions;
            }
        }

        /// <summary>
        /// UpdateText runs before CheckForError, so the error check reads the editor text after it
        /// has been synced from the entry.
        /// </summary>
        void Entry_ValueChanged(object sender, string e)
        {
            UpdateText();
            CheckForError();
        }

        /// <summary>
        /// The entry subscription and the accessory click handler are detached here.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
            AccessoryButton.Click -= AccessoryButtonClick;
        }
    }
}
