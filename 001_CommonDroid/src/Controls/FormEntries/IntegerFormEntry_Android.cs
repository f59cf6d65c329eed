/*
 * Shows an IntegerFormEntry as a signed-number text field inside a Material TextInputLayout and
 * keeps the text and the model in step in both directions. init inflates the layout and sets the
 * keyboard type. SetEntry must run after init, because it uses the wrapper that init looked up and
 * it hooks both events. Typed text goes through EditText_TextChanged into Entry.TrySetValue. Model
 * changes come back through Entry_ValueChanged to UpdateText, which returns early when the field
 * already shows the model's value.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Common.Controls.Form;
using Common.Utilities;
using Google.Android.Material.TextField;
using AfterTextChangedEventArgs = Android.Text.AfterTextChangedEventArgs;
using Orientation = Android.Widget.Orientation;

namespace Common.Droid.Controls.FormEntries
{
	public class IntegerFormEntry_Android : LinearLayout, IFormViewEntry
	{
		private IntegerFormEntry Entry;
		private TextInputLayout etTextWrapper;

		public IntegerFormEntry_Android(Context context) : base(context)
		{
			init();
		}

		public IntegerFormEntry_Android(Context context, IntegerFormEntry entry) : base(context)
		{
			init();
			SetEntry(entry, context);
		}

		public IntegerFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init();
		}

		public IntegerFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			init();
		}

		private void init()
		{
			Orientation = Orientation.Vertical;
			Inflate(Context, Resource.Layout.form_entry_text, this);
			etTextWrapper = FindViewById<TextInputLayout>(Resource.Id.etTextWrapper);
			// ClassNumber with NumberFlagSigned gives a digit keyboard that also accepts a leading
			// minus sign.
			etTextWrapper.EditText.InputType = Android.Text.InputTypes.NumberFlagSigned | Android.Text.InputTypes.ClassNumber;
		}

		public void SetEntry(IntegerFormEntry entry, Context context)
		{
			Entry = entry;
			etTextWrapper.Hint = Entry.LabelWithRequiredText;

			if (entry.FocusOnCreate)
			{
				etTextWrapper.RequestFocus();
				var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
				inputMethodManager.ShowSoftInput(etTextWrapper.EditText, ShowFlags.Forced);
				inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
			}

			etTextWrapper.EditText.SetSelectAllOnFocus(Entry.SelectAllOnFocus);
			// The field is filled from the model before AfterTextChanged is hooked, so this first
			// write does not run the typing handler.
			UpdateText();
			etTextWrapper.EditText.AfterTextChanged += EditText_TextChanged;
			Entry.ValueChanged += Entry_ValueChanged;
		}

		private void EditText_TextChanged(object sender, AfterTextChangedEventArgs e)
		{
			var typedValue = etTextWrapper.EditText.Text;

			// If the model rejects the typed text, the field is reset to the model's TypedValue.
			// The cursor is kept where it is, unless it sits at position 0 or before, in which
			// case it moves to the end of the text.
			if (!Entry.TrySetValue(typedValue))
			{
				SetEditTextAndSelection(Entry.TypedValue);
			}

			if (Entry.IsRequired && string.IsNullOrWhiteSpace(etTextWrapper.EditText.Text))
			{
				etTextWrapper.Error = Language.Translate("Value missing");
			}
			else
			{
				etTextWrapper.Error = null;
				etTextWrapper.ErrorEnabled = false;
			}
		}

		private void Entry_ValueChanged(object sender, int? e)
		{
			UpdateText();
		}

		private void UpdateText()
		{
			// No write is needed when the text already equals the model value. Text that
			// NumberUtilities.IsMinusCharacter matches is also kept as typed rather than replaced
			// with the model's value.
			if (etTextWrapper.EditText.Text == Entry.TypedValue || NumberUtilities.IsMinusCharacter(etTextWrapper.EditText.Text))
			{
				return;
			}

			etTextWrapper.HintAnimationEnabled = false;
			etTextWrapper.EditText.Text = Entry.TypedValue;
			etTextWrapper.EditText.SetSelection(etTextWrapper.EditText.Text?.Length ?? 0);
			etTextWrapper.HintAnimationEnabled = true;
		}

		private void SetEditTextAndSelection(string typedValue)
		{
			etTextWrapper.EditText.Text = typedValue;
			var selectionStart = etTextWrapper.EditText.SelectionStart;
			selectionStart = selectionStart <= 0 ? etTextWrapper.EditText.Text?.Length ?? 0 : etTextWrapper.EditText.SelectionStart;
			etTextWrapper.EditText.SetSelection(selectionStart);
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
		}
	}
}
