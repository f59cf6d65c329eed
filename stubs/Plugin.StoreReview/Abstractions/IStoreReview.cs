// Stands in for Plugin.StoreReview.Abstractions.IStoreReview of Plugin.StoreReview.
using System.Threading.Tasks;

namespace Plugin.StoreReview.Abstractions
{
	public interface IStoreReview
	{
		/// <summary>Asks the store to show its in-app review prompt.</summary>
		Task RequestReview(bool testMode);
	}
}
