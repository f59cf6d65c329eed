using System;
using Common.ViewModels;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A row that picks a time of day.
	/// </summary>
	public class TimeFormEntry : FormEntry<TimeSpan?>
	{
		public TimeFormEntry()
		{
		}

		public TimeFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
