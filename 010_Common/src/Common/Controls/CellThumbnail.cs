/*
 * Wraps a CachedImage in a frame with 4-point rounded corners that clips it, and fills the square
 * by cropping rather than stretching. Its two bindable properties only forward their new values to
 * the inner image: the source goes to Source and the tag to DisposeTag.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A square thumbnail of a list row, released with the other images of its
	/// <see cref="DisposeTag"/>.
	/// </summary>
	public class CellThumbnail : ContentView
	{
		/// <summary>
		/// Nothing reaches the inner image until a value is set, since the default null raises no
		/// change callback.
		/// </summary>
		public static readonly BindableProperty SourceImageProperty =
			BindableProperty.Create(nameof(SourceImage), typeof(ImageSource), typeof(CellThumbnail), null, propertyChanged: (b, o, n) => ((CellThumbnail)b).Image.Source = (ImageSource)n);

		public static readonly BindableProperty DisposeTagProperty =
			BindableProperty.Create(nameof(DisposeTag), typeof(string), typeof(CellThumbnail), null, propertyChanged: (b, o, n) => ((CellThumbnail)b).Image.DisposeTag = (string)n);

		readonly CachedImage Image;

		public ImageSource SourceImage { get { return (ImageSource)GetValue(SourceImageProperty); } set { SetValue(SourceImageProperty, value); } }
		public string DisposeTag { get { return (string)GetValue(DisposeTagProperty); } set { SetValue(DisposeTagProperty, value); } }

		public CellThumbnail()
		{
			Image = new CachedImage { Aspect = Aspect.AspectFill, DownsampleToViewSize = true };
			Content = new Frame { Padding = 0, CornerRadius = 4, HasShadow = false, IsClippedToBounds = true, Content = Image };
		}
	}
}
