using Common.ViewModels;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// The from or to date of a site walk filter. Named with the other end's property, the entry
	/// keeps that end in range: the from date is the to date's minimum and the to date the from
	/// date's maximum.
	/// </summary>
	public class SiteWalkDateFormEntry : DateFormEntry
	{
		public string FromDatePropertyName { get; }
		public string ToDatePropertyName { get; }

		public SiteWalkDateFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null, string fromDatePropertyName = null, string toDatePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
			FromDatePropertyName = fromDatePropertyName;
			ToDatePropertyName = toDatePropertyName;
			if (bindingContext != null)
			{
				bindingContext.PropertyChanged += BindingContext_PropertyChanged;
			}
		}

		void BindingContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var other = e.PropertyName == ToDatePropertyName ? ToDatePropertyName : e.PropertyName == FromDatePropertyName ? FromDatePropertyName : null;
			if (other == null)
				return;

			var value = sender.GetType().GetProperty(other)?.GetValue(sender) as System.DateTime?;
			if (other == ToDatePropertyName)
				MaximumDate = value;
			else
				MinimumDate = value;
		}
	}
}
