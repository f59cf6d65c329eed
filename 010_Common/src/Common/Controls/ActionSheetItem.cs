using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// One choice of an <see cref="ActionSheet"/>: its label, icon and tint, whether it is disabled
	/// (shown but not choosable), and data the caller reads back from the chosen item.
	/// </summary>
	public class ActionSheetItem
	{
		public string Label { get; set; }
		public ImageSource Icon { get; set; }
		public bool IsDisabled { get; set; }
		public Color TintColor { get; set; }
		public object Data { get; set; }

		public ActionSheetItem(string label, ImageSource icon = null, bool isDisabled = false, Color tintColor = default(Color), object data = null)
		{
			Label = label;
			Icon = icon;
			IsDisabled = isDisabled;
			TintColor = tintColor;
			Data = data;
		}

		/// <summary>
		/// An item standing for an action of the caller's; the action key is read back from <see cref="Data"/>.
		/// </summary>
		public ActionSheetItem(string label, ImageSource icon, object action) : this(label, icon, false, default(Color), action)
		{
		}

		public override string ToString()
		{
			return Label;
		}
	}
}
