using System;

namespace Common.DependencyServices
{
    /// <summary>
    /// Frame timings a renderer records while instrumentation is enabled.
    /// </summary>
    public interface IInstrumentation
    {
        TimeSpan GetMostRecentRenderTime();

        /// <summary>
        /// The render time below which the given fraction (0..1) of recorded frames fall.
        /// </summary>
        TimeSpan GetPercentileRenderTime(float percentile);
    }
}
