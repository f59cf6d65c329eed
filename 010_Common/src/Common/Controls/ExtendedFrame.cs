using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A frame the platform draws with its own shadow and corners.
	/// </summary>
	public class ExtendedFrame : Frame
	{
	}
}
