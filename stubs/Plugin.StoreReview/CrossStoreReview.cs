// Stands in for Plugin.StoreReview.CrossStoreReview of Plugin.StoreReview: the lazily made platform store review.
using System;
using Plugin.StoreReview.Abstractions;

namespace Plugin.StoreReview
{
	public static class CrossStoreReview
	{
		private static readonly Lazy<IStoreReview> s_implementation = new Lazy<IStoreReview>(() => new StoreReviewImplementation());

		public static IStoreReview Current => s_implementation.Value;
	}
}
