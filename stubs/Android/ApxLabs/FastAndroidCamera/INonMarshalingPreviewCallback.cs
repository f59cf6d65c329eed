// Stands in for ApxLabs.FastAndroidCamera.INonMarshalingPreviewCallback (FastAndroidCamera).
using System;
using Android.Hardware;
using Android.Runtime;

namespace ApxLabs.FastAndroidCamera
{
	public interface INonMarshalingPreviewCallback : IJavaObject
	{
		void OnPreviewFrame (IntPtr data, Camera camera);
	}
}
