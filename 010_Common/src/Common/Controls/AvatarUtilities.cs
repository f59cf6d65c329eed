using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// What a user's avatar shows, for the platform views that draw it themselves: the same
	/// initials and colour as <see cref="UserAvatar"/>.
	/// </summary>
	public static class AvatarUtilities
	{
		public static (string initials, Color color) GetAvatarDetails(string name)
		{
			return (UserAvatar.GetInitials(name), UserAvatar.GetColor(name));
		}
	}
}
