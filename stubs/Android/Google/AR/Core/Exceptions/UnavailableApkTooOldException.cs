// Stands in for Google.AR.Core.Exceptions.UnavailableApkTooOldException (Xamarin.Google.ARCore).
using global::Android.Runtime;

namespace Google.AR.Core.Exceptions
{
	[Register ("com/google/ar/core/exceptions/UnavailableApkTooOldException", DoNotGenerateAcw = true)]
	public class UnavailableApkTooOldException : UnavailableException
	{
		public UnavailableApkTooOldException ()
		{
		}

		public UnavailableApkTooOldException (string message)
			: base (message)
		{
		}
	}
}
