/*
 * Feeds touches to MR.Gestures views through their GestureHandler and records which events they
 * raise, in what order and with what values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MR.Gestures;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// The gesture views raise what the pages and the measuring gizmo listen to, from the touches
	/// they are given.
	/// </summary>
	public class GestureTests
	{
		[Fact]
		public async Task ATapRaisesTappingAtOnceAndTappedOnceTheTapWindowIsOver()
		{
			var grid = new MR.Gestures.Grid();
			var events = new List<string>();
			TapEventArgs tapped = null;
			grid.Down += (s, e) => events.Add("Down");
			grid.Up += (s, e) => events.Add("Up");
			grid.Tapping += (s, e) => events.Add("Tapping");
			grid.Tapped += (s, e) => { events.Add("Tapped"); tapped = e; };

			grid.GestureHandler.Tap(new Point(10, 20));
			Assert.Equal(new[] { "Down", "Up", "Tapping" }, events);

			// Tapped fires only after Settings.MsUntilTapped; the extra 300 ms gives the timer
			// room to run.
			await Task.Delay(Settings.MsUntilTapped + 300);
			Assert.Equal(new[] { "Down", "Up", "Tapping", "Tapped" }, events);
			// Tapped carries the tap point as Center and is not cancelled.
			Assert.Equal(new Point(10, 20), tapped.Center);
			Assert.False(tapped.Cancelled);
		}

		[Fact]
		public void ADragRaisesPanningWithItsStepsAndUpCountsTheLiftedFinger()
		{
			var view = new MR.Gestures.ContentView();
			var deltas = new List<Point>();
			var upTouches = new List<int>();
			var tapped = 0;
			view.Panning += (s, e) => deltas.Add(e.DeltaDistance);
			view.Up += (s, e) => upTouches.Add(e.NumberOfTouches);
			view.Tapping += (s, e) => tapped++;

			view.GestureHandler.TouchDown(1, new Point(0, 0));
			view.GestureHandler.TouchMove(1, new Point(30, 0));
			view.GestureHandler.TouchMove(1, new Point(30, 40));
			view.GestureHandler.TouchUp(1, new Point(30, 40));

			// DeltaDistance is the step since the previous point: (0,0) to (30,0) gives (30,0),
			// then on to (30,40) gives (0,40).
			Assert.Equal(new[] { new Point(30, 0), new Point(0, 40) }, deltas);
			// Up reports the single finger being lifted.
			Assert.Equal(new[] { 1 }, upTouches);
			// A touch that moved raises no Tapping.
			Assert.Equal(0, tapped);
		}

		[Fact]
		public void TwoFingersMovingApartRaisePinchingWithTheirScale()
		{
			var view = new MR.Gestures.ContentView();
			var scales = new List<double>();
			view.Pinching += (s, e) => scales.Add(e.TotalScale);

			view.GestureHandler.TouchDown(1, new Point(100, 100));
			view.GestureHandler.TouchDown(2, new Point(200, 100));
			view.GestureHandler.TouchMove(2, new Point(300, 100));

			// The fingers start 100 apart and end 200 apart, so TotalScale is 2. Only the move
			// raises Pinching; the second TouchDown does not.
			Assert.Equal(new[] { 2.0 }, scales);
		}
	}
}
