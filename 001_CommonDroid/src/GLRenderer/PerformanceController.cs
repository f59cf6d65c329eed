/*
 * Keeps the last 20 frame times in a ring buffer with a running sum. Tick records the time since
 * its previous call and returns the average frame rate. It returns null until every slot has been
 * filled once.
 */
using System;

namespace Common.Droid.GLRenderer
{
	class PerformanceController
	{
		DateTime LastChange = DateTime.UtcNow;
		DateTime LastFrame = DateTime.UtcNow;
		float SampleSum;
		/// <summary>
		/// A logger of frame times, to determine the average fps
		/// </summary>
		readonly float[] FrameSamples = new float[20];
		int SampleIndex;
		bool ready;

		public float FrameRate => (1f / (SampleSum / FrameSamples.Length));

		public float? Tick()
		{
			var now = DateTime.UtcNow;
			var time = (float)(now - LastFrame).TotalSeconds;
			SampleSum -= FrameSamples[SampleIndex];
			SampleSum += time;
			FrameSamples[SampleIndex] = time;
			if (++SampleIndex >= FrameSamples.Length)
			{
				SampleIndex = 0;
				ready = true;
			}
			LastFrame = now;

			if (!ready)
			{
				return null;
			}
			
			return FrameRate;
		}
	}


}
