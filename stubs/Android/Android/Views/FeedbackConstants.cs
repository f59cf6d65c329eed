// Stands in for Android.Views.FeedbackConstants of Mono.Android.
namespace Android.Views
{
	public enum FeedbackConstants
	{
		LongPress = 0,
		VirtualKey = 1,
		KeyboardTap = 3,
		ClockTick = 4,
		ContextClick = 6,
		KeyboardPress = 3,
		KeyboardRelease = 7,
		VirtualKeyRelease = 8,
		TextHandleMove = 9,
		Confirm = 16,
		Reject = 17,
		GestureStart = 12,
		GestureEnd = 13,
	}
}
