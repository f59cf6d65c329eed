/*
 * Builds a preview page: the photo fitted above three buttons. Retake asks the Photo360Manager for
 * a new picture and swaps it in when one comes back. Use photo raises ConfirmClicked with the
 * current photo and DataObject, and Cancel pops the modal without raising anything. _busy keeps a
 * running retake from starting twice or being confirmed midway.
 */
using System;
using Common.Caching;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// Shows a 360 photo just taken, to keep it (ConfirmClicked, with the photo and the caller's
	/// object) or take it again. Cancel closes the page without a photo.
	/// </summary>
	public class Photo360PreviewPage : ExtendedContentPage
	{
		public event EventHandler<Photo360PreviewPageResult> ConfirmClicked;

		readonly Photo360Manager _manager;
		readonly Image _image;
		Photo360 _photo;
		bool _busy;

		/// <summary>
		/// The caller's object the photo is for.
		/// </summary>
		public object DataObject { get; }

		public Photo360PreviewPage(Photo360Manager manager, Photo360 photo, object dataObject)
		{
			_manager = manager;
			_photo = photo;
			DataObject = dataObject;
			Title = L.T("360 photo");
			BackgroundColor = Color.Black;

			_image = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand };
			ShowPhoto();

			var cancel = new Button { Text = L.T("Cancel"), TextColor = Color.White, BackgroundColor = Color.Transparent };
			cancel.Clicked += async (s, e) => await Navigation.PopModalAsyncFixed();
			var retake = new Button { Text = L.T("Retake"), TextColor = Color.White, BackgroundColor = Color.Transparent };
			retake.Clicked += (s, e) => Retake();
			var confirm = new Button { Text = L.T("Use photo"), TextColor = Color.White, BackgroundColor = Color.Transparent, FontAttributes = FontAttributes.Bold };
			confirm.Clicked += (s, e) => Confirm();

			Content = new StackLayout
			{
				Children =
				{
					_image,
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.Center,
						Padding = new Thickness(16),
						Children = { cancel, retake, confirm },
					},
				},
			};
		}

		void ShowPhoto()
		{
			// A null photo or an empty path clears the image instead of loading a file.
			_image.Source = string.IsNullOrEmpty(_photo?.ImageFilePath) ? null : ImageSource.FromFile(_photo.ImageFilePath);
		}

		async void Retake()
		{
			if (_busy)
			{
				return;
			}
			// Held across the await, so another Retake tap or a Confirm is ignored until
			// TakePicture returns.
			_busy = true;
			var photo = await _manager.TakePicture();
			_busy = false;
			// A null result leaves the previous photo in place.
			if (photo != null)
			{
				_photo = photo;
				ShowPhoto();
			}
		}

		void Confirm()
		{
			if (_busy || _photo == null)
			{
				return;
			}
			// The page stays open after this; closing it is left to the handler.
			ConfirmClicked?.Invoke(this, new Photo360PreviewPageResult(_photo, DataObject));
		}
	}
}
