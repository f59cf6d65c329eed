// Stands in for Android.Content.TrimMemory of Mono.Android.
namespace Android.Content
{
	public enum TrimMemory
	{
		Complete = 80,
		Moderate = 60,
		Background = 40,
		UiHidden = 20,
		RunningCritical = 15,
		RunningLow = 10,
		RunningModerate = 5,
	}
}
