// Stands in for Android.Telephony.TelephonyManager of Mono.Android: this machine has no SIM and no mobile data.
using Android.Runtime;

namespace Android.Telephony
{
	[Register ("android/telephony/TelephonyManager", DoNotGenerateAcw = true)]
	public class TelephonyManager : Java.Lang.Object
	{
		internal TelephonyManager ()
		{
		}

		public DataState DataState => DataState.Disconnected;

		public SimState SimState => SimState.Absent;

		public string NetworkOperatorName => "";
	}
}
