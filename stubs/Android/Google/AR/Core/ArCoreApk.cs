// Stands in for Google.AR.Core.ArCoreApk (Xamarin.Google.ARCore): whether ARCore can run here. This machine is no AR
// capable phone: ARCore is unsupported, and asking to install it fails as on such a device.
using global::Android.App;
using global::Android.Content;
using global::Android.Runtime;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/ArCoreApk", DoNotGenerateAcw = true)]
	public class ArCoreApk : Java.Lang.Object
	{
		static ArCoreApk s_instance;

		ArCoreApk ()
		{
		}

		public static ArCoreApk Instance => s_instance ?? (s_instance = new ArCoreApk ());

		/// <summary>
		/// Always gives UnsupportedDeviceNotCapable and ignores the context, where ARCore checks
		/// the device and may first answer UnknownChecking.
		/// </summary>
		public Availability CheckAvailability (Context context) => Availability.UnsupportedDeviceNotCapable;

		public InstallStatus RequestInstall (Activity activity, bool userRequestedInstall)
		{
			// Always throws, whatever the arguments, as ARCore does on a device it does not
			// support.
			throw new Exceptions.UnavailableDeviceNotCompatibleException ();
		}

		[Register ("com/google/ar/core/ArCoreApk$Availability", DoNotGenerateAcw = true)]
		public sealed class Availability : Java.Lang.Enum
		{
			public static readonly Availability UnknownChecking = new Availability ("UNKNOWN_CHECKING", true, false, false);
			public static readonly Availability UnsupportedDeviceNotCapable = new Availability ("UNSUPPORTED_DEVICE_NOT_CAPABLE", false, false, true);
			public static readonly Availability SupportedInstalled = new Availability ("SUPPORTED_INSTALLED", false, true, false);

			readonly string name;

			Availability (string name, bool transient, bool supported, bool unsupported)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
				IsTransient = transient;
				IsSupported = supported;
				IsUnsupported = unsupported;
			}

			public bool IsTransient { get; }
			public bool IsSupported { get; }
			public bool IsUnsupported { get; }

			public override string ToString () => name;
		}

		[Register ("com/google/ar/core/ArCoreApk$InstallStatus", DoNotGenerateAcw = true)]
		public sealed class InstallStatus : Java.Lang.Enum
		{
			public static readonly InstallStatus Installed = new InstallStatus ("INSTALLED");
			public static readonly InstallStatus InstallRequested = new InstallStatus ("INSTALL_REQUESTED");

			readonly string name;

			InstallStatus (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}
	}
}
