namespace Common.ViewModels
{
	/// <summary>
	/// One image of a gallery: where the image is (URL or local path), its title, and the caller's
	/// object behind it.
	/// </summary>
	public class GalleryItem
	{
		public string ImageURL { get; set; }

		public string Title { get; set; }

		public object Data { get; set; }

		public GalleryItem(string imageURL, string title)
		{
			ImageURL = imageURL;
			Title = title;
		}
	}
}
