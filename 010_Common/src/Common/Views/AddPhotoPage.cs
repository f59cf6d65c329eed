/*
 * Builds a full-screen capture page in code: a camera preview, a thumbnail strip bound to the
 * gathered photos, and a bar with cancel, gallery, shutter, count and done. Shutter photos arrive
 * through the camera's PhotoTaken event and gallery photos through the picker callback. Both are
 * moved to the main thread and pass through AddPhotos, which caps them and refreshes the bar. A
 * single _finished flag lets only one of Finish and Cancel ever raise its event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// Takes photos with the camera or picks them from the device's gallery. The photos gathered are
	/// shown in a strip; Done raises Finished with them, Cancel raises Cancelled. The caller takes the
	/// page off the screen. No more photos are taken than the maximum allows (counting the photos the
	/// caller already has); with singlePhoto the page finishes after the first one.
	/// </summary>
	public class AddPhotoPage : ExtendedContentPage
	{
		public event EventHandler<List<PhotoFile>> Finished;

		public event EventHandler Cancelled;

		/// <summary>
		/// Quality the photos are taken (and picked) in.
		/// </summary>
		public ImageQuality ImageQuality { get; }

		readonly ObservableCollection<PhotoFile> _photos;
		/// <summary>
		/// Photos the caller holds elsewhere. They count against the maximum but are never shown or
		/// returned.
		/// </summary>
		readonly int _existingPhotoCount;
		readonly bool _singlePhoto;
		readonly int _maximumPhotos;
		readonly CameraPreview _camera;
		readonly Button _doneButton;
		readonly Label _countLabel;
		bool _finished;

		public AddPhotoPage(List<PhotoFile> photos = null, int existingPhotoCount = 0, ImageQuality imageQuality = ImageQuality.Low, bool singlePhoto = false, int maximumPhotos = int.MaxValue)
		{
			ImageQuality = imageQuality;
			// Photos passed in start the strip and are returned with the new ones. The caller's
			// list is copied, not changed.
			_photos = new ObservableCollection<PhotoFile>(photos ?? new List<PhotoFile>());
			_existingPhotoCount = existingPhotoCount;
			_singlePhoto = singlePhoto;
			_maximumPhotos = maximumPhotos;
			BackgroundColor = Color.Black;

			_camera = new CameraPreview { ImageQuality = imageQuality, VerticalOptions = LayoutOptions.FillAndExpand };
			_camera.PhotoTaken += Camera_PhotoTaken;

			var strip = new CollectionView
			{
				ItemsSource = _photos,
				ItemsLayout = LinearItemsLayout.Horizontal,
				HeightRequest = 72,
				ItemTemplate = new DataTemplate(() =>
				{
					var image = new Image { WidthRequest = 64, HeightRequest = 64, Aspect = Aspect.AspectFill, Margin = new Thickness(4) };
					image.SetBinding(Image.SourceProperty, nameof(PhotoFile.EditedImagePath));
					return image;
				}),
			};

			var shutter = new CameraShutterButton { Command = new Command(TakePhoto), HorizontalOptions = LayoutOptions.Center, WidthRequest = 64, HeightRequest = 64 };
			var gallery = new Button { Text = L.T("Photos"), TextColor = Color.White, BackgroundColor = Color.Transparent };
			gallery.Clicked += (s, e) => PickFromGallery();
			var cancel = new Button { Text = L.T("Cancel"), TextColor = Color.White, BackgroundColor = Color.Transparent };
			cancel.Clicked += (s, e) => Cancel();
			_doneButton = new Button { Text = L.T("Done"), TextColor = Color.White, BackgroundColor = Color.Transparent, FontAttributes = FontAttributes.Bold };
			_doneButton.Clicked += (s, e) => Finish();
			_countLabel = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };

			var bar = new Grid
			{
				Padding = new Thickness(8),
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
				},
			};
			bar.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancel, gallery } }, 0, 0);
			bar.Children.Add(shutter, 1, 0);
			bar.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { _countLabel, _doneButton } }, 2, 0);

			Content = new StackLayout { Spacing = 0, Children = { _camera, strip, bar } };
			// Run once so Done starts disabled and the count starts blank when no photos were
			// passed in.
			UpdateState();
		}

		/// <summary>
		/// How many more photos may be added.
		/// </summary>
		int RemainingPhotos => Math.Max(0, _maximumPhotos - _existingPhotoCount - _photos.Count);

		void TakePhoto()
		{
			// Checked before the camera fires. With a maximum of 10, 3 existing photos and 7 in
			// the strip, RemainingPhotos is 0, so only the alert shows.
			if (RemainingPhotos == 0)
			{
				DisplayAlert(L.T("No more photos"), L.T("The maximum number of photos has been reached."), L.T("OK"));
				return;
			}
			_camera.TakePhoto();
		}

		void PickFromGallery()
		{
			if (RemainingPhotos == 0)
			{
				DisplayAlert(L.T("No more photos"), L.T("The maximum number of photos has been reached."), L.T("OK"));
				return;
			}
			// The picker asks for 1 photo on a single-photo page, and otherwise for the remaining
			// count capped at 20: with 50 left it asks for 20.
			DependencyServiceFactory.PhotoUtil.ShowPhotoPicker(picked =>
			{
				// Moved to the main thread because AddPhotos changes the collection bound to the
				// strip and updates the buttons.
				Device.BeginInvokeOnMainThread(() => AddPhotos(picked));
			}, ImageQuality, _singlePhoto ? 1 : Math.Min(RemainingPhotos, 20));
		}

		void Camera_PhotoTaken(object sender, PhotoFile photo)
		{
			Device.BeginInvokeOnMainThread(() => AddPhotos(new List<PhotoFile> { photo }));
		}

		/// <summary>
		/// Takes the photos (as many as are still allowed); a single-photo page finishes with the first.
		/// </summary>
		void AddPhotos(IEnumerable<PhotoFile> photos)
		{
			// Null lists and null entries are skipped. Take caps the batch at the room left when
			// the loop starts, so with 2 left and 5 picked only the first 2 are added.
			foreach (var photo in (photos ?? Enumerable.Empty<PhotoFile>()).Where(p => p != null).Take(RemainingPhotos))
			{
				_photos.Add(photo);
			}
			UpdateState();
			// Photos passed in also count here, so a single-photo page finishes on its first add.
			if (_singlePhoto && _photos.Count > 0)
			{
				Finish();
			}
		}

		void UpdateState()
		{
			_doneButton.IsEnabled = _photos.Count > 0;
			_countLabel.Text = _photos.Count > 0 ? _photos.Count.ToString() : "";
		}

		void Finish()
		{
			// Stops a second Finished, for example Done after an automatic single-photo finish,
			// and never finishes with an empty list.
			if (_finished || _photos.Count == 0)
			{
				return;
			}
			_finished = true;
			// Handlers get a copy, so later changes to the page's collection do not reach them.
			Finished?.Invoke(this, _photos.ToList());
		}

		void Cancel()
		{
			if (_finished)
			{
				return;
			}
			_finished = true;
			Cancelled?.Invoke(this, EventArgs.Empty);
		}

		protected override bool OnBackButtonPressed()
		{
			Cancel();
			// Returning true keeps the page from being popped here; removing it is left to the
			// Cancelled handler.
			return true;
		}

		protected override void DisposePage()
		{
			// Detached so that a photo the camera reports after disposal no longer reaches
			// AddPhotos.
			_camera.PhotoTaken -= Camera_PhotoTaken;
			base.DisposePage();
		}
	}
}
