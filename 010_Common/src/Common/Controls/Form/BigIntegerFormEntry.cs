using System.Linq;
using Common.ViewModels;

namespace Common.Controls.Form
{
	/// <summary>
	/// A number field for whole numbers too long for an int (identifiers, account numbers): the
	/// value is kept as the digits typed.
	/// </summary>
	public class BigIntegerFormEntry : FormEntry<string>
	{
		public bool SelectAllOnFocus { get; set; }
		public bool FocusOnCreate { get; set; }

		/// <summary>
		/// The typed text: digits (with a leading minus) become the value, anything else is dropped.
		/// </summary>
		public string TypedValue
		{
			get { return Value ?? string.Empty; }
			set
			{
				var text = value?.Trim() ?? string.Empty;
				var digits = text.StartsWith("-") ? text.Substring(1) : text;
				if (text.Length == 0)
					Value = null;
				else if (digits.Length > 0 && digits.All(char.IsDigit))
					Value = text;
			}
		}

		public BigIntegerFormEntry()
		{
		}

		public BigIntegerFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
