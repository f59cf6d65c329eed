/*
 * Shows a labelled numeric text field for a BigIntegerFormEntry and copies whatever the user types
 * back into the entry. Every constructor runs init, which inflates the shared text layout and
 * limits the keyboard to signed whole numbers. SetEntry must come next, because the text handler
 * and UpdateText both read Entry. The field is filled from Entry.Value only once, inside SetEntry;
 * after that, edits flow from the field into TypedValue.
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
    public class BigIntegerFormEntry_Android : LinearLayout
    {
        /// <summary>
        /// Set only by SetEntry; it stays null for views built with the constructors that take no
        /// entry.
        /// </summary>
        private BigIntegerFormEntry Entry;

        private TextInputLayout etTextWrapper;

        public BigIntegerFormEntry_Android(Context context) : base(context)
        {
            init();
        }

        public BigIntegerFormEntry_Android(Context context, BigIntegerFormEntry entry) : base(context)
        {
            init();
            SetEntry(entry, context);
        }

        public BigIntegerFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init();
        }

        public BigIntegerFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init();
        }

        private void init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_text, this);
            etTextWrapper = FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);
            // The signed integer class gives a keyboard with digits and a minus sign but no
            // decimal point.
            etTextWrapper.EditText.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
        }

        public void SetEntry(BigIntegerFormEntry entry, Context context)
        {
            Entry = entry;
            etTextWrapper.Hint = Entry.LabelWithRequiredText;

            // Focuses the field and forces the soft keyboard open, so the user can type as soon as
            // the form appears.
            if (entry.FocusOnCreate)
            {
                etTextWrapper.RequestFocus();
                InputMethodManager inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                inputMethodManager.ShowSoftInput(etTextWrapper.EditText, ShowFlags.Forced);
                inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
            }
            etTextWrapper.EditText.SetSelectAllOnFocus(Entry.SelectAllOnFocus);
            // Fills the field before the listener is attached, so loading the stored value does
            // not write it back into TypedValue or raise the required-value error.
            UpdateText();
            etTextWrapper.EditText.AfterTextChanged += EditText_TextChanged;
        }

        private void EditText_TextChanged(object sender, AfterTextChangedEventArgs e)
        {
            // The raw text is stored unparsed on every edit. An empty or whitespace field on a
            // required entry shows the translated error; any other text clears it and collapses
            // the error area.
            Entry.TypedValue = etTextWrapper.EditText.Text;
            if (Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text))
                etTextWrapper.Error = Language.Translate("Value missing");
            else
            {
                etTextWrapper.Error = null;
                etTextWrapper.ErrorEnabled = false;
            }
        }

        private void UpdateText()
        {
            string text = etTextWrapper.EditText.Text;
            // Comparing first skips a redundant write when the field already shows Entry.Value.
            // Hint animation is switched off around the write so the floating label moves straight
            // to its raised position instead of animating.
            if (text != Entry.Value)
            {
                etTextWrapper.HintAnimationEnabled = false;
                etTextWrapper.EditText.Text = Entry.Value;
                etTextWrapper.HintAnimationEnabled = true;
            }
        }
    }
}
