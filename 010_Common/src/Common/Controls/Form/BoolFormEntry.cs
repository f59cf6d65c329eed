using System;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A switch row with a label, an optional detail line and an optional icon.
	/// </summary>
	public class BoolFormEntry : FormEntry<bool>
	{
		public string Detail { get; set; }
		public string Image { get; set; }
		public byte[] ImageBytes { get; set; }
		public Color ImageTintColor { get; set; } = Color.Transparent;

		public BoolFormEntry()
		{
		}

		public BoolFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		/// <summary>
		/// A switch is always either on or off.
		/// </summary>
		public override bool HasValue
		{
			get { return true; }
		}
	}
}
