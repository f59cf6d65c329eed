// Stands in for Xamarin.Forms.Platform.Android.PlatformEffect: an effect attached to a renderer's native views.
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
	public abstract class PlatformEffect : PlatformEffect<AView, AView>
	{
	}
}
