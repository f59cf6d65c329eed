// Stands in for Android.Media.MetadataKey of Mono.Android.
namespace Android.Media
{
	public enum MetadataKey
	{
		Duration = 9,
		HasAudio = 16,
		HasVideo = 17,
		VideoWidth = 18,
		VideoHeight = 19,
		VideoRotation = 24,
		VideoFrameCount = 32,
	}
}
