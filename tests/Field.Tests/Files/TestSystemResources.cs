/*
 * Gives Xamarin.Forms an empty resource dictionary whenever it asks for system resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Field.Tests.Files
{
	public class TestSystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}
}
