using System;
using Common.Extensions;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A row with a label and a value that opens something when tapped (<see cref="Clicked"/>); the
	/// value sits beside the label or, vertically, under it.
	/// </summary>
	public class NavigateFormEntry : FormEntry<string>
	{
		public enum CellOrientation
		{
			Horizontal,
			Vertical,
			/// <summary>
			/// The value under the label, over as many lines as it takes.
			/// </summary>
			Multiline
		}

		public Action Clicked { get; set; }
		public Action DetailClicked { get; set; }
		public string Image { get; set; }
		public byte[] ImageBytes { get; set; }
		public Color ImageTintColor { get; set; } = Color.Transparent;
		public Color LabelColor { get; set; } = Color.Black;
		public CellOrientation Orientation { get; set; } = CellOrientation.Horizontal;

		/// <summary>
		/// The number drawn as a badge when <see cref="FormEntry.CellAccessory"/> is a badge.
		/// </summary>
		public string BadgeAccessoryValue { get; set; }

		/// <summary>
		/// What the row shows as its value.
		/// </summary>
		public virtual string DisplayValue
		{
			get { return Value; }
		}

		public NavigateFormEntry()
		{
			CellAccessory = AccessoryType.DisclosureIndicator;
		}

		/// <summary>
		/// A row with a fixed label and value.
		/// </summary>
		public NavigateFormEntry(string label, string value) : this()
		{
			Label = label;
			Value = value;
		}

		public NavigateFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
			CellAccessory = AccessoryType.DisclosureIndicator;
		}
	}
}
