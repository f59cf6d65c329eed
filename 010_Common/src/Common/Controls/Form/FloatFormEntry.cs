using System.Globalization;
using Common.ViewModels;

namespace Common.Controls.Form
{
	/// <summary>
	/// A number field for decimals. The platform view hands the typed text to
	/// <see cref="TrySetValue"/> and shows <see cref="TypedValue"/> again when the text is refused.
	/// </summary>
	public class FloatFormEntry : FormEntry<double?>
	{
		public bool SelectAllOnFocus { get; set; }
		public bool FocusOnCreate { get; set; }

		public string TypedValue
		{
			get { return Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty; }
		}

		public FloatFormEntry()
		{
		}

		public FloatFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		/// <summary>
		/// Empty text clears the value; a number in the current culture sets it; anything else is
		/// refused and the value stays.
		/// </summary>
		public bool TrySetValue(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				Value = null;
				return true;
			}
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
			{
				Value = value;
				return true;
			}
			return false;
		}
	}
}
