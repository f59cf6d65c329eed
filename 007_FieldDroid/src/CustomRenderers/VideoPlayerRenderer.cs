/*
 * Renders the Forms VideoPlayer as an Android VideoView centered inside a RelativeLayout. The
 * native views are built once, for the first element while no control exists, and SetSource then
 * loads and starts the video. A later change to the Source property runs SetSource again, and the
 * Prepared handler sets the media player to loop.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(Field.Controls.VideoPlayer), typeof(Field.Droid.CustomRenderers.VideoPlayerRenderer))]

namespace Field.Droid.CustomRenderers
{
	using System.ComponentModel;

	using Android.Content;
	using Android.Media;
	using Android.Net;

	using Xamarin.Forms;
	using Xamarin.Forms.Platform.Android;

	using Field.Controls;

	using FVideoPlayer = Field.Controls.VideoPlayer;

	internal class VideoPlayerRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<FVideoPlayer, Android.Widget.RelativeLayout>
	{
		Android.Widget.VideoView videoView;
		bool isPrepared;

		protected override void OnElementChanged(ElementChangedEventArgs<FVideoPlayer> args)
		{
			base.OnElementChanged(args);

			if (args.NewElement != null && Control == null)
			{
				videoView = new Android.Widget.VideoView(Context);

				// Setup the VideoPlayer UI.
				Android.Widget.RelativeLayout relativeLayout = new Android.Widget.RelativeLayout(Context);
				relativeLayout.AddView(videoView);

				// Center the videoview in the parent.
				Android.Widget.RelativeLayout.LayoutParams layoutParams = new Android.Widget.RelativeLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
				layoutParams.AddRule(Android.Widget.LayoutRules.CenterInParent);
				videoView.LayoutParameters = layoutParams;

				videoView.Prepared += OnVideoViewPrepared;

				SetNativeControl(relativeLayout);

				SetSource();
			}
		}

		private void SetSource()
		{
			// Starts true and is cleared only when a URI or file path source has non-blank text;
			// any other source type or a blank value leaves the view unloaded and not started.
			bool errored = true;
			var currentSource = Element.Source;
			isPrepared = false;

			if (currentSource is UriVideoSource)
			{
				string uri = (Element.Source as UriVideoSource).Uri;
				if (!string.IsNullOrWhiteSpace(uri))
				{
					// Uri here is Android.Net.Uri, brought in by the usings inside the namespace.
					videoView.SetVideoURI(Uri.Parse(uri));
					errored = false;
				}
			}
			if (currentSource is PathVideoSource)
			{
				string path = (Element.Source as PathVideoSource).Path;
				if (!string.IsNullOrWhiteSpace(path))
				{
					videoView.SetVideoPath(path);
					errored = false;
				}
			}

			if(!errored)
			{
				videoView.Start();
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == FVideoPlayer.SourceProperty.PropertyName)
			{
				SetSource();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (Control != null)
			{
				if(videoView != null)
				{
					// Detaches the Prepared handler that was attached when the native control was
					// built.
					videoView.Prepared -= OnVideoViewPrepared;
				}
			}

			base.Dispose(disposing);
		}

		void OnVideoViewPrepared(object sender, System.EventArgs args)
		{
			isPrepared = true;

			if (sender is MediaPlayer mediaPlayer)
			{
				// When video completes restart from the beginning
				mediaPlayer.Looping = true;
			}
		}
	}
}
