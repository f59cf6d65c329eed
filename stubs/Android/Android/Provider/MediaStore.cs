// Stands in for Android.Provider.MediaStore of Mono.Android: the shared media collections, which on this machine are
// folders of the shared storage (Pictures, Movies) reached through content:// uris.
using Android.Runtime;

namespace Android.Provider
{
	[Register ("android/provider/MediaStore", DoNotGenerateAcw = true)]
	public sealed class MediaStore : Java.Lang.Object
	{
		public const string Authority = "media";
		public const string VolumeExternalPrimary = "external_primary";
		public const string VolumeExternal = "external";
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
		public const string ExtraOutput = "output";

		[Register ("android/provider/MediaStore$MediaColumns", DoNotGenerateAcw = true)]
		public sealed class MediaColumns : Java.Lang.Object
		{
			public const string DisplayName = "_display_name";
			public const string MimeType = "mime_type";
			public const string RelativePath = "relative_path";
			public const string Title = "title";
			public const string Data = "_data";
		}

		[Register ("android/provider/MediaStore$Images", DoNotGenerateAcw = true)]
		public sealed class Images : Java.Lang.Object
		{
			[Register ("android/provider/MediaStore$Images$Media", DoNotGenerateAcw = true)]
			public sealed class Media : Java.Lang.Object
			{
				public static Android.Net.Uri ExternalContentUri => GetContentUri (VolumeExternal);

				/// <summary>
				/// The volume name goes into the uri text unescaped; Android builds this uri with
				/// Uri.Builder.appendPath, which percent-encodes it.
				/// </summary>
				public static Android.Net.Uri GetContentUri (string volumeName) => Android.Net.Uri.Parse ($"content://{Authority}/{volumeName}/images/media");
			}
		}

		[Register ("android/provider/MediaStore$Video", DoNotGenerateAcw = true)]
		public sealed class Video : Java.Lang.Object
		{
			[Register ("android/provider/MediaStore$Video$Media", DoNotGenerateAcw = true)]
			public sealed class Media : Java.Lang.Object
			{
				public static Android.Net.Uri ExternalContentUri => GetContentUri (VolumeExternal);

				/// <summary>
				/// The volume name is unescaped here too, unlike Android's appendPath.
				/// </summary>
				public static Android.Net.Uri GetContentUri (string volumeName) => Android.Net.Uri.Parse ($"content://{Authority}/{volumeName}/video/media");
			}
		}
	}
}
