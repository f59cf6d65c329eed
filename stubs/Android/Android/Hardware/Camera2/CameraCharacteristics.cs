// Stands in for Android.Hardware.Camera2.CameraCharacteristics of Mono.Android.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Hardware.Camera2
{
	[Register ("android/hardware/camera2/CameraCharacteristics", DoNotGenerateAcw = true)]
	public sealed class CameraCharacteristics : Java.Lang.Object
	{
		public static readonly Key LensFacing = new Key ("android.lens.facing");
		public static readonly Key SensorOrientation = new Key ("android.sensor.orientation");

		readonly Dictionary<string, Java.Lang.Object> values = new Dictionary<string, Java.Lang.Object> ();

		CameraCharacteristics ()
		{
		}

		/// <summary>
		/// No value is ever stored, so Get always gives null, unlike a real camera.
		/// </summary>
		public Java.Lang.Object Get (Key key) => values.TryGetValue (key.Name, out var value) ? value : null;

		[Register ("android/hardware/camera2/CameraCharacteristics$Key", DoNotGenerateAcw = true)]
		public sealed class Key : Java.Lang.Object
		{
			internal Key (string name)
			{
				Name = name;
			}

			public string Name { get; }
		}
	}
}
