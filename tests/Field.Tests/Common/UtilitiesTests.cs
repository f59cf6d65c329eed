/*
 * Covers the shared helpers: word search, joining, connectivity-error detection, number-aware sort
 * keys, unordered list equality, batch loops, Hasher, crash reporting through a replaceable
 * function, the AppRater prompt rule and LocationHelper distances. Only crash reporting and the
 * rater touch static state. ReportExceptionFunction is reset in finally, and the AppRater keys are
 * removed from the store before the rater test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	[Collection(CommonStaticsCollection.Name)]
	public class UtilitiesTests
	{
		[Fact]
		public void SearchMatchesWhenEveryWordIsInSomeText()
		{
			// Each word must be found in some text, ignoring case, and the words may sit in
			// different texts. A whitespace-only query matches anything.
			Assert.True(CalbedexUtil.ContainsWords("crack wall", "Crack in the", "north WALL"));
			Assert.False(CalbedexUtil.ContainsWords("crack roof", "Crack in the", "north wall"));
			Assert.True(CalbedexUtil.ContainsWords("  ", "anything"));
		}

		[Fact]
		public void JoinLeavesOutBlankParts()
		{
			// Empty, null and whitespace-only parts are dropped before joining, so no doubled
			// separators appear.
			Assert.Equal("Level 1, Room 2", ", ".Join("Level 1", "", null, "Room 2"));
			Assert.Equal("a ∙ b", CalbedexUtil.Join(" ∙ ", new List<string> { "a", " ", "b" }));
		}

		[Fact]
		public void ConnectionFailuresAreToldFromOtherErrors()
		{
			// An HttpRequestException wrapped as the inner exception counts. A plain string counts
			// when its message names a resolution failure.
			Assert.True(new Exception("outer", new HttpRequestException("no route")).IsInternetConnectivityError());
			Assert.True("Error: NameResolutionFailure".IsInternetConnectivityError());
			Assert.False(new InvalidOperationException("Unrecognized auth").IsInternetConnectivityError());
		}

		[Fact]
		public void NumbersInNamesSortInNumberOrder()
		{
			var names = new[] { "Level 10", "Level 2", "Basement", "Level 1" };
			// As plain strings "Level 10" sorts before "Level 2". The Pad10 key puts them in
			// number order.
			Assert.Equal(new[] { "Basement", "Level 1", "Level 2", "Level 10" }, names.OrderBy(n => n.Pad10()).ToArray());
		}

		[Fact]
		public void ListsAreEqualInAnyOrder()
		{
			// Duplicates count: {1,2,2} and {1,1,2} hold the same values but differ. A null list
			// is never equal.
			Assert.True(new List<int> { 1, 2, 2, 3 }.UnorderedEqual(new List<int> { 3, 2, 1, 2 }));
			Assert.False(new List<int> { 1, 2, 2 }.UnorderedEqual(new List<int> { 1, 1, 2 }));
			Assert.False(new List<int> { 1 }.UnorderedEqual(null));
		}

		[Fact]
		public async Task BatchesRunWhileTheConditionHolds()
		{
			var batches = new List<List<int>>();
			// The condition is checked before each batch. After [1,2,3] and [4,5,6] the count is
			// 2, so [7] is never run.
			await Enumerable.Range(1, 7).ToList().BatchForEachAsync(3, () => batches.Count < 2, batch =>
			{
				batches.Add(batch);
				return Task.CompletedTask;
			});
			Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 4, 5, 6 } }, batches.Select(b => b.ToArray()).ToArray());

			// 1..5 in batches of 2 gives [1,2], [3,4] and a short [5]. The results are
			// concatenated in order: 3, 7, 5.
			var mapped = Enumerable.Range(1, 5).BatchMap(2, batch => new[] { batch.Sum() });
			Assert.Equal(new[] { 3, 7, 5 }, mapped);
		}

		[Fact]
		public void HashesDependOnTheValuesAndTheirOrder()
		{
			// Feeds the values in order into one Hasher and returns its Value, so the two calls
			// differ only in order.
			ulong Hash(params uint[] values)
			{
				var hasher = new Hasher();
				foreach (var value in values)
					hasher.Hash(value);
				return hasher.Value;
			}

			Assert.Equal(Hash(1, 2, 3), Hash(1, 2, 3));
			Assert.NotEqual(Hash(1, 2, 3), Hash(3, 2, 1));
		}

		[Fact]
		public void ReportedErrorsReachTheCrashServiceWithTheirInfo()
		{
			var reported = new List<(Exception, (string heading, string text)[])>();
			// Reports are captured into the list instead of being sent. The reset in finally stops
			// later tests from writing into it.
			CrashReporting.ReportExceptionFunction = (e, info) => reported.Add((e, info));
			try
			{
				new InvalidOperationException("boom").ReportError("Drawing ID: 7");
				// A message-only error arrives as an exception carrying that message.
				CrashReporting.ReportError("SiteWalk IMU data invalid", "length = 0");
			}
			finally
			{
				CrashReporting.ReportExceptionFunction = null;
			}

			Assert.Equal(2, reported.Count);
			Assert.Equal("boom", reported[0].Item1.Message);
			Assert.Equal("Drawing ID: 7", reported[0].Item2.Single().text);
			Assert.Equal("SiteWalk IMU data invalid", reported[1].Item1.Message);
		}

		/// <summary>
		/// Score is 4 per registration sent plus 1 per photo taken, and the prompt needs 10.
		/// </summary>
		class TestRater : AppRater<AppRaterData>
		{
			public TestRater(AppRaterData data) : base(data)
			{
				MinimumScore = 10;
			}

			protected override int MinimumScore { get; }

			public override int ComputeScore() => 4 * Data.RegistrationSentCount + Data.PhotoTakenCount;
		}

		[Fact]
		public void TheRatingPromptComesAfterEnoughUseAndNotAfterAnAnswer()
		{
			var store = TestAppSettings.Install();
			foreach (var key in store.Values.Keys.Where(k => k.StartsWith("AppRater.")).ToList())
				store.Values.Remove(key);
			var rater = new TestRater(new AppRaterData());

			// Launches are brought up to the minimum first, so only the score decides below.
			for (int i = 0; i < AppRater<AppRaterData>.MinimumLaunchCount; i++)
				rater.AppLaunched();
			rater.RegistrationSent();
			rater.RegistrationSent();
			// Two registrations score 8, below 10. A third makes 12.
			Assert.False(rater.ShouldShowRatingPopup());

			rater.RegistrationSent();
			Assert.True(rater.ShouldShowRatingPopup());
			// A new rater with fresh AppRaterData agrees, so the counts live beyond the instance.
			Assert.True(new TestRater(new AppRaterData()).ShouldShowRatingPopup());

			rater.SetResponded();
			// The answer is kept as well, so no later rater prompts again.
			Assert.False(new TestRater(new AppRaterData()).ShouldShowRatingPopup());
		}

		[Fact]
		public void DistancesAreMetresOnTheEarth()
		{
			// One degree of latitude is about 111.2 km.
			Assert.InRange(LocationHelper.GetDistance(55, 12, 56, 12), 111000, 111400);
			// Identical points give 0 to six decimal places.
			Assert.Equal(0, LocationHelper.GetDistance(55.6, 12.5, 55.6, 12.5), 6);
		}
	}
}
