using Common.Models;

namespace Common.Views
{
	/// <summary>
	/// What the 360 photo preview hands back when the photo is kept: the photo and the caller's object.
	/// </summary>
	public class Photo360PreviewPageResult
	{
		public Photo360 Photo { get; }

		public object DataObject { get; }

		public Photo360PreviewPageResult(Photo360 photo, object dataObject)
		{
			Photo = photo;
			DataObject = dataObject;
		}
	}
}
