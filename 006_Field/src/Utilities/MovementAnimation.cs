/*
 * Interpolates a 3D position from a start point to an end point over a fixed duration, following
 * an ease-in/ease-out curve. The private constructor, reached only through StartMovementAnimation,
 * fixes the start and end times from DateTime.Now, so every later query measures elapsed
 * wall-clock time against those two instants. Progress is the elapsed fraction capped at EndTime
 * and smoothed by SmoothStep, and GetCurrentPosition feeds it to Double3.Lerp.
 */
using System;
using RalsaRo.Geometry3D;

namespace Field.Utilities
{
    /// <summary>
    /// Represents a movement animation,
    /// containing information such as
    /// start and end times as well as
    /// position (progress),
    /// and methods such as checking
    /// the position at the current time.
    /// </summary>
    public class MovementAnimation
    {
        readonly DateTime EndTime;
        readonly DateTime StartTime;
        readonly TimeSpan DurationSpan;

        readonly Double3 StartPosition;
        readonly Double3 EndPosition;

        public Double3 GetCurrentPosition() =>
            Double3.Lerp(StartPosition, EndPosition, EvaluateSigmoidCoefficient(
                             time: DateTime.Now,
                             endTime: EndTime,
                             startTime: StartTime,
                             durationSpan: DurationSpan));

        /// <param name="lateStart">
        /// Adds the specified amount of the animation
        /// if the current animation waited before starting,
        /// and did not have the expected start time.
        /// Pass null to disable this.
        /// </param>
        /// <returns>
        /// Returns the progress of the movement as a value between 0 and 1.
        /// </returns>
        public double GetCurrentProgress(DateTime? lateStart = null)
        {
            // A lateStart earlier than StartTime moves the start back and shortens the duration by
            // the same gap, while EndTime stays fixed. For a 1000 ms animation with lateStart 200
            // ms early, progress runs over 800 ms from lateStart and reaches 1 at 600 ms after
            // StartTime. A later or null lateStart uses the normal timing.
            if (lateStart is { } startTime2 && startTime2 < StartTime)
            {
                TimeSpan durationTime2 = DurationSpan - (StartTime - startTime2);
                return EvaluateSigmoidCoefficient(
                    time: DateTime.Now,
                    endTime: EndTime,
                    startTime: startTime2,
                    durationSpan: durationTime2);
            }
            else
            {
                return EvaluateSigmoidCoefficient(
                    time: DateTime.Now,
                    endTime: EndTime,
                    startTime: StartTime,
                    durationSpan: DurationSpan);
            }
        }

        public static MovementAnimation StartMovementAnimation(int durationMilliseconds,
                                                               Double3 startPosition,
                                                               Double3 endPosition)
        {
            return new MovementAnimation(durationMilliseconds, startPosition, endPosition);
        }

        public bool IsMovementDone()
        {
            // This is strictly after EndTime, although progress already reads 1 at EndTime because
            // the elapsed time is capped there.
            return DateTime.Now > EndTime;
        }

        MovementAnimation(int durationMilliseconds, Double3 startPosition, Double3 endPosition)
        {
            var span = TimeSpan.FromMilliseconds(durationMilliseconds);
            // DateTime.Now is read twice, so EndTime can sit slightly more than the duration after
            // StartTime.
            this.StartTime = DateTime.Now;
            this.EndTime = DateTime.Now + span;
            this.DurationSpan = span;

            this.StartPosition = startPosition;
            this.EndPosition = endPosition;
        }

        int GetReducedTicks(DateTime time)
        {
            // The cast applies before the shift, so the tick count is cut to its low 32 bits and
            // then divided by 1024. One unit is therefore 1024 ticks, about 0.1 ms, and a 500 ms
            // duration of 5,000,000 ticks becomes 4882.
            return unchecked((int)time.Ticks >> 10);
        }

        int GetReducedTicks(TimeSpan time)
        {
            return unchecked((int)time.Ticks >> 10);
        }

        double EvaluateCoefficient(DateTime time, DateTime endTime, DateTime startTime, TimeSpan durationSpan)
        {
            int timeReduced = GetReducedTicks(time);
            int endTimeReduced = GetReducedTicks(endTime);
            int startTimeReduced = GetReducedTicks(startTime);
            int durationReduced = GetReducedTicks(durationSpan);
            // The current time is capped at endTime, so the ratio stops growing there, and before
            // startTime the ratio is negative. The cast to double makes the division floating
            // point.
            return (double)(Math.Min(timeReduced, endTimeReduced) - startTimeReduced) / durationReduced;
        }

        double EvaluateSigmoidCoefficient(DateTime time, DateTime endTime, DateTime startTime, TimeSpan durationSpan)
        {
            double coefficient = EvaluateCoefficient(time, endTime, startTime, durationSpan);
            return SmoothStep(coefficient);
        }

        double SmoothStep(double coefficient)
        {
            if (coefficient < 0)
            {
                return 0;
            }
            else if (coefficient >= 1)
            {
                return 1;
            }
            else
            {
                // The result is clamped to 0..1 and shaped as 3c² − 2c³, which has zero slope at
                // both ends. For example, 0.25 maps to 0.15625 and 0.5 maps to 0.5.
                return coefficient * coefficient * (3 - 2 * coefficient);
            }
        }
    }
}
