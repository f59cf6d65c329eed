/*
 * Binds a FloatFormEntry to a numeric text field, checking each edit through the entry and
 * rewriting the text when the entry's value changes. init limits keys to digits, the minus sign
 * and both decimal separator characters from NumberUtilities. After SetEntry, every text change is
 * offered to Entry.TrySetValue, and rejected text is replaced by the entry's TypedValue. A
 * ValueChanged from the entry rewrites the field through UpdateText. SetEntry must run before any
 * text change, because both handlers read Entry.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;
using Common.Utilities.Extensions;
using Google.Android.Material.TextField;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class FloatFormEntry_Android : LinearLayout, IFormViewEntry
    {
        private FloatFormEntry Entry;

        private TextInputLayout etTextWrapper;

        public FloatFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public FloatFormEntry_Android(Context context, FloatFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry, context);
        }

        public FloatFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public FloatFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_text, this);
            etTextWrapper = FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);
            // Both the locale separator and the alternative one are allowed at key level;
            // TrySetValue decides whether the resulting text is accepted.
            etTextWrapper.EditText.KeyListener = Android.Text.Method.DigitsKeyListener.GetInstance("0123456789-" + NumberUtilities.DecimalSeparator + NumberUtilities.InvalidDecimalSeperator);
            // SetRawInputType changes the keyboard shown without replacing the DigitsKeyListener
            // set above.
            etTextWrapper.EditText.SetRawInputType(Android.Text.InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned);
        }

        public void SetEntry(FloatFormEntry entry, Context context)
        {
            Entry = entry;

            etTextWrapper.Hint = Entry.LabelWithRequiredText;

            if (entry.FocusOnCreate)
            {
                etTextWrapper.RequestFocus();
                InputMethodManager inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                inputMethodManager.ShowSoftInput(etTextWrapper.EditText, ShowFlags.Forced);
                inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
            }

            // Read-only entries are dimmed to 60 percent opacity and their text field is disabled.
            if (entry.IsReadOnly)
            {
                this.Alpha = 0.6f;
                etTextWrapper.EditText.Enabled = false;
            }

            UpdateText();
            etTextWrapper.EditText.SetSelectAllOnFocus(entry.SelectAllOnFocus);
            etTextWrapper.EditText.TextChanged += EditText_TextChanged;
            entry.ValueChanged += Entry_ValueChanged;
        }

        private void Entry_ValueChanged(object sender, double? e)
        {
            UpdateText();
        }

        private void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            string text = etTextWrapper.EditText.Text;
            // Text that TrySetValue refuses is replaced with the entry's TypedValue. The required
            // check then runs on the text as it was typed.
            if (!Entry.TrySetValue(text))
                SetEditTextAndSelection(Entry.TypedValue);
            if (Entry.IsRequired && string.IsNullOrWhiteSpace(text))
                etTextWrapper.Error = Language.Translate("Value missing");
            else
            {
                etTextWrapper.Error = null;
                etTextWrapper.ErrorEnabled = false;
            }
        }

        private void UpdateText()
        {
            // A lone minus sign or decimal separator is left alone, so a number being typed is not
            // overwritten by the entry's formatted value. Otherwise TypedValue is written only
            // when it differs from the field, with hint animation off during the write.
            if (etTextWrapper.EditText.Text != Entry.TypedValue && !NumberUtilities.IsMinusOrDecimalSeparator(etTextWrapper.EditText.Text))
            {
                etTextWrapper.HintAnimationEnabled = false;
                SetEditTextAndSelection(Entry.TypedValue);
                etTextWrapper.HintAnimationEnabled = true;
            }
        }

        private void SetEditTextAndSelection(string typedValue)
        {
            etTextWrapper.EditText.Text = typedValue;
            // After the text is replaced, a caret at or before position 0 moves to the end; for
            // example, setting "12" with the caret at 0 places it at 2. Any other caret position
            // is kept.
            var selection = etTextWrapper.EditText.SelectionStart <= 0 ? etTextWrapper.EditText.Text?.Length ?? 0 : etTextWrapper.EditText.SelectionStart;
            etTextWrapper.EditText.SetSelection(selection);
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
