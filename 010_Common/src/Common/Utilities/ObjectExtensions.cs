using System;
using System.Linq;
using System.Threading.Tasks;

namespace Common.Utilities
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Waits for the task on this thread and gives its result; the task runs on the thread
        /// pool so a main-thread caller can't deadlock on it.
        /// </summary>
        public static T RunSync<T>(this Task<T> task)
        {
            return Task.Run(async () => await task.ConfigureAwait(false)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// True when the value is one of the given ones.
        /// </summary>
        public static bool IsOne<T>(this T value, params T[] values)
        {
            return values != null && values.Contains(value);
        }

        public static bool IsNull<T>(this T value) where T : class
        {
            return value == null;
        }
    }
}
