using System;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A row drawn as a button; its value is the button text.
	/// </summary>
	public class ButtonFormEntry : FormEntry<string>
	{
		public Action Clicked { get; set; }
		public Color TextColor { get; set; } = Color.Default;
		public TextAlignment HorizontalTextAlignment { get; set; } = TextAlignment.Center;

		public ButtonFormEntry()
		{
		}

		public ButtonFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		public override bool IsValid()
		{
			return true;
		}
	}
}
