// Stands in for AndroidX.Core.App.ActivityCompat (Xamarin.AndroidX.Core).
using Android.App;
using Android.Content.PM;
using Android.Runtime;

namespace AndroidX.Core.App
{
	[Register ("androidx/core/app/ActivityCompat", DoNotGenerateAcw = true)]
	public class ActivityCompat : AndroidX.Core.Content.ContextCompat
	{
		public static void RequestPermissions (Activity activity, string [] permissions, int requestCode) => activity.RequestPermissions (permissions, requestCode);

		public static bool ShouldShowRequestPermissionRationale (Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale (permission);

		[Register ("androidx/core/app/ActivityCompat$OnRequestPermissionsResultCallback", "", "AndroidX.Core.App.ActivityCompat/IOnRequestPermissionsResultCallbackInvoker")]
		public interface IOnRequestPermissionsResultCallback : IJavaObject
		{
			void OnRequestPermissionsResult (int requestCode, string [] permissions, [GeneratedEnum] Permission [] grantResults);
		}
	}
}
