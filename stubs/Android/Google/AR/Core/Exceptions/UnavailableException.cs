// Stands in for Google.AR.Core.Exceptions.UnavailableException (Xamarin.Google.ARCore).
using global::Android.Runtime;

namespace Google.AR.Core.Exceptions
{
	[Register ("com/google/ar/core/exceptions/UnavailableException", DoNotGenerateAcw = true)]
	public class UnavailableException : Java.Lang.Exception
	{
		public UnavailableException ()
		{
		}

		public UnavailableException (string message)
			: base (message)
		{
		}
	}
}
