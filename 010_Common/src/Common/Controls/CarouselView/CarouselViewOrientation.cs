/*
 * Selects whether the carousel's swipes run left and right or up and down.
 */
namespace Common.Controls.CarouselView
{
	public enum CarouselViewOrientation
	{
		Horizontal,
		Vertical
	}
}
