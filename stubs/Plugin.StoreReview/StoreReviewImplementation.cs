// Stands in for Plugin.StoreReview.StoreReviewImplementation of Plugin.StoreReview: no app store is installed on
// this host, so the review request completes without a prompt (as the Play Store does when it declines to show one).
using System.Threading.Tasks;
using Plugin.StoreReview.Abstractions;

namespace Plugin.StoreReview
{
	public class StoreReviewImplementation : IStoreReview
	{
		public Task RequestReview(bool testMode) => Task.CompletedTask;
	}
}
