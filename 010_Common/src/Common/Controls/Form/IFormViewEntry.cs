namespace Common.Controls.Form
{
	/// <summary>
	/// A platform view that draws one <see cref="FormEntry"/> of a <see cref="FormView"/>. The form
	/// calls <see cref="DisposeFormEntryView"/> when it drops the view, so the view can unhook the
	/// handlers it put on its entry.
	/// </summary>
	public interface IFormViewEntry
	{
		void DisposeFormEntryView();
	}
}
