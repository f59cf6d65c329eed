using System;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A cached image loaded from <see cref="SourceUrl"/> (a web address or an app image name). Images
	/// that share a <see cref="DisposeTag"/> are released together with
	/// <see cref="DisposeImagesWithTag"/> when their page goes away.
	/// </summary>
	public class CachedImage : FFImageLoading.Forms.CachedImage
	{
		public static readonly BindableProperty SourceUrlProperty =
			BindableProperty.Create(nameof(SourceUrl), typeof(string), typeof(CachedImage), null, propertyChanged: (b, o, n) => ((CachedImage)b).OnSourceUrlChanged((string)n));

		public static readonly BindableProperty DisposeTagProperty =
			BindableProperty.Create(nameof(DisposeTag), typeof(string), typeof(CachedImage), null);

		public static readonly BindableProperty ImageLoadingProperty =
			BindableProperty.Create(nameof(ImageLoading), typeof(bool), typeof(CachedImage), false);

		public event EventHandler LoadingImageCompleted;
		public event EventHandler LoadingImageFailed;

		public string SourceUrl
		{
			get { return (string)GetValue(SourceUrlProperty); }
			set { SetValue(SourceUrlProperty, value); }
		}

		/// <summary>
		/// The group the image is released with.
		/// </summary>
		public string DisposeTag
		{
			get { return (string)GetValue(DisposeTagProperty); }
			set { SetValue(DisposeTagProperty, value); }
		}

		/// <summary>
		/// True while the image is being loaded.
		/// </summary>
		public bool ImageLoading
		{
			get { return (bool)GetValue(ImageLoadingProperty); }
			private set { SetValue(ImageLoadingProperty, value); }
		}

		public CachedImage()
		{
			Success += (s, e) => LoadingImageCompleted?.Invoke(this, EventArgs.Empty);
			Error += (s, e) => LoadingImageFailed?.Invoke(this, EventArgs.Empty);
			Finish += (s, e) => ImageLoading = false;
		}

		public CachedImage(string sourceUrl, bool downsampleToViewSize) : this()
		{
			DownsampleToViewSize = downsampleToViewSize;
			SourceUrl = sourceUrl;
		}

		void OnSourceUrlChanged(string url)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				Source = null;
				ImageLoading = false;
				return;
			}

			ImageLoading = true;
			Source = Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				? ImageSource.FromUri(uri)
				: ImageSource.FromFile(url);
		}

		/// <summary>
		/// Releases every shown image with this tag.
		/// </summary>
		public static void DisposeImagesWithTag(string disposeTag)
		{
			if (string.IsNullOrWhiteSpace(disposeTag))
				return;
			MessagingCenter.Send<object>(new object(), disposeTag);
		}
	}
}
