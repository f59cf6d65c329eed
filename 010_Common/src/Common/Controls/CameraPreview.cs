using System;
using Common.Models;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The live camera picture of a photo page. The platform's renderer listens to TakePhotoHandler
	/// and FlashOnOffHandler and reports each saved photo through OnPhotoSaved, which raises
	/// PhotoTaken.
	/// </summary>
	public class CameraPreview : View
	{
		public static readonly BindableProperty ImageQualityProperty =
			BindableProperty.Create(nameof(ImageQuality), typeof(ImageQuality), typeof(CameraPreview), ImageQuality.Low);

		public ImageQuality ImageQuality
		{
			get { return (ImageQuality)GetValue(ImageQualityProperty); }
			set { SetValue(ImageQualityProperty, value); }
		}

		/// <summary>Asks the renderer to take a photo.</summary>
		public event EventHandler TakePhotoHandler;

		/// <summary>Asks the renderer to switch the flash.</summary>
		public event EventHandler FlashOnOffHandler;

		/// <summary>A photo was taken and saved.</summary>
		public event EventHandler<PhotoFile> PhotoTaken;

		public void TakePhoto()
		{
			TakePhotoHandler?.Invoke(this, EventArgs.Empty);
		}

		public void TurnFlashOnOff()
		{
			FlashOnOffHandler?.Invoke(this, EventArgs.Empty);
		}

		public void OnPhotoSaved(object sender, PhotoFile photo)
		{
			PhotoTaken?.Invoke(this, photo);
		}
	}
}
