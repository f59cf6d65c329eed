using System;
using Common.ViewModels;

namespace Common.Controls.Form
{
	/// <summary>
	/// A row that picks a date (and, with <see cref="ShowTime"/>, a time) between the optional
	/// minimum and maximum.
	/// </summary>
	public class DateFormEntry : FormEntry<DateTime?>
	{
		public bool ShowTime { get; set; }
		public DateTime? MinimumDate { get; set; }
		public DateTime? MaximumDate { get; set; }

		public DateFormEntry()
		{
		}

		public DateFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
