using System.Globalization;
using Common.ViewModels;

namespace Common.Controls.Form
{
	/// <summary>
	/// A number field for whole numbers. The platform view hands the typed text to
	/// <see cref="TrySetValue"/> and shows <see cref="TypedValue"/> again when the text is refused.
	/// </summary>
	public class IntegerFormEntry : FormEntry<int?>
	{
		public bool SelectAllOnFocus { get; set; }
		public bool FocusOnCreate { get; set; }

		/// <summary>
		/// The value as the field shows it; empty for no value.
		/// </summary>
		public string TypedValue
		{
			get { return Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty; }
		}

		public IntegerFormEntry()
		{
		}

		public IntegerFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		/// <summary>
		/// Empty text clears the value; a whole number sets it; anything else is refused and the
		/// value stays.
		/// </summary>
		public bool TrySetValue(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				Value = null;
				return true;
			}
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var value))
			{
				Value = value;
				return true;
			}
			return false;
		}
	}
}
