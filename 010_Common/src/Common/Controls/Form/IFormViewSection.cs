namespace Common.Controls.Form
{
	/// <summary>
	/// A platform view that draws one <see cref="FormSection"/>. The form calls
	/// <see cref="DisposeFormSectionView"/> before it clears its views; the section hands that on to
	/// each of its <see cref="IFormViewEntry"/> views.
	/// </summary>
	public interface IFormViewSection
	{
		void DisposeFormSectionView();
	}
}
