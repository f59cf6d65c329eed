using System;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A text field of several lines. <see cref="TextCompleted"/> runs when the user leaves it.
	/// </summary>
	public class TextMultiLineFormEntry : FormEntry<string>
	{
		public int MinimumLines { get; set; } = 1;
		public int? MaximumLength { get; set; }
		public Color TextColor { get; set; } = Color.Black;
		public Action<TextMultiLineFormEntry> TextCompleted { get; set; }

		/// <summary>
		/// Raised when the field grew or shrank, so a form drawn from cells can measure it again.
		/// </summary>
		public event EventHandler LayoutRefreshRequested;

		public TextMultiLineFormEntry()
		{
		}

		public TextMultiLineFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		public void RefreshLayout()
		{
			LayoutRefreshRequested?.Invoke(this, EventArgs.Empty);
		}
	}
}
