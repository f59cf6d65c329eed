using System;
using Common.DependencyServices;
using Common.Utilities;
using NLog;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// The 360 camera (OSC) pages' shared handling of a lost camera connection. Callers hand it
	/// the page they run on and the error talking to the camera gave.
	/// </summary>
	public static class AddOscPhotoPage
	{
		private static readonly Logger s_logger = LogManager.GetLogger(nameof(AddOscPhotoPage));

		/// <summary>
		/// Tells the user the camera could not be reached and how to reconnect; the error goes to
		/// the log. Shown on <paramref name="sender"/> when it is a page, else on the app's main page.
		/// </summary>
		public static void UnableToConnectHandler(object sender, Exception exception)
		{
			s_logger.Warn(exception, "Unable to connect to the 360 camera");

			var title = L.T("Unable to connect to the camera");
			var message = L.T("Make sure the camera is on and that your phone is connected to the camera Wi-Fi.");
			if (sender is Page page)
				page.DisplayAlert(title, message, L.T("OK"));
			else
				AppUtils.DisplayAlert(title, message);
		}
	}
}
