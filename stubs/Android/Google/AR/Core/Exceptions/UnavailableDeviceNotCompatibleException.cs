// Stands in for Google.AR.Core.Exceptions.UnavailableDeviceNotCompatibleException (Xamarin.Google.ARCore).
using global::Android.Runtime;

namespace Google.AR.Core.Exceptions
{
	[Register ("com/google/ar/core/exceptions/UnavailableDeviceNotCompatibleException", DoNotGenerateAcw = true)]
	public class UnavailableDeviceNotCompatibleException : UnavailableException
	{
		public UnavailableDeviceNotCompatibleException ()
		{
		}

		public UnavailableDeviceNotCompatibleException (string message)
			: base (message)
		{
		}
	}
}
