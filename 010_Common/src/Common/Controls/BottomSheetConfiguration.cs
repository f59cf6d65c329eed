namespace Common.Controls
{
	/// <summary>
	/// How a <see cref="BottomSheet"/> behaves: whether it may be dragged to full screen, whether a
	/// tap beside it closes it, and whether its heights leave room for the bottom safe area.
	/// </summary>
	public class BottomSheetConfiguration
	{
		public bool AllowFullscreen { get; set; } = true;
		public bool CloseOnBackgroundClicked { get; set; } = true;
		public bool AccountForSafeAreaInset { get; set; }
	}
}
