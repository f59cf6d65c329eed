using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A task linked to a registration, as a task attachment entry draws it: number and title, icon
	/// and outline colours, and the task (or, while only in the outbox, its guid) it opens.
	/// </summary>
	public class TaskAttachmentData
	{
		public int? TaskID { get; set; }
		public string Guid { get; set; }
		public string IdentificationField { get; set; }
		public Color IconColor { get; set; } = Color.Default;
		public Color StrokeColor { get; set; } = Color.Default;
	}
}
