// Stands in for Google.AR.Core.Session (Xamarin.Google.ARCore). ARCore is not on this machine, so no session can be
// made: the constructor fails as it does where ARCore is not installed.
using System.Collections.Generic;
using global::Android.Content;
using global::Android.Runtime;

namespace Google.AR.Core
{
	[Register ("com/google/ar/core/Session", DoNotGenerateAcw = true)]
	public class Session : Java.Lang.Object
	{
		public Session (Context context)
		{
			throw new Exceptions.UnavailableArcoreNotInstalledException ();
		}

		public void Configure (Config config) { }
		public void Resume () { }
		public void Pause () { }
		public void SetCameraTextureName (int textureId) { }
		public Frame Update () => new Frame ();
		public IList<Java.Lang.Object> GetAllTrackables (Java.Lang.Class filterType) => new List<Java.Lang.Object> ();
	}
}
