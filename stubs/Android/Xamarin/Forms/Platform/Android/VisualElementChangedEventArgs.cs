// Stands in for Xamarin.Forms.Platform.Android.VisualElementChangedEventArgs.
namespace Xamarin.Forms.Platform.Android
{
	public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
	{
		public VisualElementChangedEventArgs (VisualElement oldElement, VisualElement newElement)
			: base (oldElement, newElement)
		{
		}
	}
}
