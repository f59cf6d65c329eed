// Stands in for Xamarin.Forms.Platform.Android.ViewCellRenderer: the renderer of a ViewCell.
namespace Xamarin.Forms.Platform.Android
{
	public class ViewCellRenderer : CellRenderer
	{
	}
}
