// Stands in for Google.AR.Core.Exceptions.UnavailableSdkTooOldException (Xamarin.Google.ARCore).
using global::Android.Runtime;

namespace Google.AR.Core.Exceptions
{
	[Register ("com/google/ar/core/exceptions/UnavailableSdkTooOldException", DoNotGenerateAcw = true)]
	public class UnavailableSdkTooOldException : UnavailableException
	{
		public UnavailableSdkTooOldException ()
		{
		}

		public UnavailableSdkTooOldException (string message)
			: base (message)
		{
		}
	}
}
