// Stands in for Google.AR.Core.Exceptions.UnavailableArcoreNotInstalledException (Xamarin.Google.ARCore).
using global::Android.Runtime;

namespace Google.AR.Core.Exceptions
{
	[Register ("com/google/ar/core/exceptions/UnavailableArcoreNotInstalledException", DoNotGenerateAcw = true)]
	public class UnavailableArcoreNotInstalledException : UnavailableException
	{
		public UnavailableArcoreNotInstalledException ()
		{
		}

		public UnavailableArcoreNotInstalledException (string message)
			: base (message)
		{
		}
	}
}
