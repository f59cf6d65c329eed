using System;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A heading row between entries: its text is the value. A sub heading is drawn smaller; a
	/// heading may carry a status icon, an info (or, for a dynamic instance, delete) button and an
	/// approval label.
	/// </summary>
	public class HeadingEntry : FormEntry<string>
	{
		public bool IsSubHeading { get; set; }
		public bool IsSmallCapsiOS { get; set; } = true;
		public NamedSize TextSize { get; set; } = NamedSize.Small;
		public int TopPadding { get; set; } = 15;
		public int BottomPadding { get; set; } = 5;
		public Color BackgroundColor { get; set; } = Color.Default;
		public string StatusIcon { get; set; }
		public Color StatusIconTintColor { get; set; } = Color.Default;
		public bool IsInfoButtonVisible { get; set; }
		public bool IsDynamicInstanceHeader { get; set; }
		public bool IsSubmittedDailyLog { get; set; }
		public bool ShowApprovalLabel { get; set; }

		/// <summary>
		/// Run when the info (or delete) button is tapped.
		/// </summary>
		public Action ButtonClick { get; set; } = () => { };

		public HeadingEntry()
		{
		}

		public HeadingEntry(Common.ViewModels.BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		/// <summary>
		/// A heading holds no input, so it never makes a form invalid.
		/// </summary>
		public override bool IsValid()
		{
			return true;
		}
	}
}
