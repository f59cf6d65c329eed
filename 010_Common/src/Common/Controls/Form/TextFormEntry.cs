using System;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A one-line text field. A title entry is drawn larger; a clear button empties it.
	/// </summary>
	public class TextFormEntry : FormEntry<string>
	{
		public Keyboard Keyboard { get; set; } = Keyboard.Default;
		public bool AutoCorrect { get; set; } = true;
		public bool IsTitle { get; set; }
		public bool ShowClearButton { get; set; }
		public bool IsPassword { get; set; }
		public Color TextColor { get; set; } = Color.Black;

		/// <summary>
		/// Run when the row itself (not the text) is tapped.
		/// </summary>
		public Action Clicked { get; set; }

		/// <summary>
		/// Whether the field marks itself as missing: required, visible and empty.
		/// </summary>
		public bool ShowError
		{
			get { return !IsValid(); }
		}

		public TextFormEntry()
		{
		}

		public TextFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
