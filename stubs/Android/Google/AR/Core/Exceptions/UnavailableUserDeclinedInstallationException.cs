// Stands in for Google.AR.Core.Exceptions.UnavailableUserDeclinedInstallationException (Xamarin.Google.ARCore).
using global::Android.Runtime;

namespace Google.AR.Core.Exceptions
{
	[Register ("com/google/ar/core/exceptions/UnavailableUserDeclinedInstallationException", DoNotGenerateAcw = true)]
	public class UnavailableUserDeclinedInstallationException : UnavailableException
	{
		public UnavailableUserDeclinedInstallationException ()
		{
		}

		public UnavailableUserDeclinedInstallationException (string message)
			: base (message)
		{
		}
	}
}
