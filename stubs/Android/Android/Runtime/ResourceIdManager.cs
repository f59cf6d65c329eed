// Stands in for Android.Runtime.ResourceIdManager of Mono.Android. The ids of the Resource classes are the
// constants compiled in; there is no packaged app whose ids could differ, so there is nothing to update.
namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		static bool s_idsUpdated;

		public static void UpdateIdValues ()
		{
			s_idsUpdated = true;
		}
	}
}
