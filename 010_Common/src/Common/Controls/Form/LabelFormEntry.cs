using Common.ViewModels;

namespace Common.Controls.Form
{
	/// <summary>
	/// A read-only row: a label and its value.
	/// </summary>
	public class LabelFormEntry : FormEntry<string>
	{
		public LabelFormEntry()
		{
		}

		public LabelFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
