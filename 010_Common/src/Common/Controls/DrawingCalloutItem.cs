using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A registration, zone, drawing link or other object shown at a tapped spot of a drawing:
	/// text and detail, icon and tint, a preview, and a more button. Items made from an unsent
	/// outbox action carry that action's guid.
	/// </summary>
	public class DrawingCalloutItem
	{
		public int ID { get; set; }
		public int TypeID { get; set; }
		public string Guid { get; set; }
		public string Text { get; set; }
		public string Detail { get; set; }
		public string Icon { get; set; }
		public Color TintColor { get; set; } = Color.Default;
		public string Thumbnail { get; set; }
		public string PreviewThumbnailUrl { get; set; }
		public ICommand MoreCommand { get; set; }
		public string MoreIcon { get; set; }
		public Color MoreIconTintColor { get; set; } = Color.Default;
		public int SiteWalkPathParentID { get; set; }
		public DateTime ModifiedDateTime { get; set; }

		/// <summary>
		/// Whether the item stands for an action still in the outbox (it has the action's guid).
		/// </summary>
		public bool IsOutboxItem
		{
			get { return !string.IsNullOrEmpty(Guid); }
		}

		/// <summary>
		/// Gives the item a more button that runs <paramref name="moreCommand"/>.
		/// </summary>
		protected void SetupMoreButton(ICommand moreCommand)
		{
			MoreCommand = moreCommand;
			MoreIcon = "More.png";
			MoreIconTintColor = Common.Utilities.CalbedexColors.Gray;
		}
	}
}
