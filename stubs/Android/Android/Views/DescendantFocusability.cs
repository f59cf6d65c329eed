// Stands in for Android.Views.DescendantFocusability of Mono.Android.
namespace Android.Views
{
	public enum DescendantFocusability
	{
		BeforeDescendants = 131072,
		AfterDescendants = 262144,
		BlockDescendants = 393216,
	}
}
