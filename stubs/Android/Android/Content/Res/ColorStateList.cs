// Stands in for Android.Content.Res.ColorStateList of Mono.Android: colours by view state.
using Android.Graphics;
using Android.Runtime;

namespace Android.Content.Res
{
	/// <summary>
	/// Maps view states to colours: in each state set, a positive id requires that state and a
	/// negative one forbids it.
	/// </summary>
	[Register ("android/content/res/ColorStateList", DoNotGenerateAcw = true)]
	public class ColorStateList : Java.Lang.Object
	{
		readonly int [][] states;
		readonly int [] colors;

		public ColorStateList (int [][] states, int [] colors)
		{
			this.states = states;
			this.colors = colors;
		}

		public static ColorStateList ValueOf (Color color) => new ColorStateList (new [] { new int [0] }, new int [] { color.ToArgb () });

		public int DefaultColor => colors.Length == 0 ? 0 : colors [colors.Length - 1];

		/// <summary>The colour of the first state set that the given states satisfy.</summary>
		public int GetColorForState (int [] stateSet, int defaultColor)
		{
			for (int i = 0; i < states.Length; i++) {
				var match = true;
				foreach (var state in states [i]) {
					var wanted = state > 0;
					var has = System.Array.IndexOf (stateSet ?? new int [0], System.Math.Abs (state)) >= 0;
					if (wanted != has) {
						match = false;
						break;
					}
				}
				if (match)
					return colors [i];
			}
			return defaultColor;
		}
	}
}
