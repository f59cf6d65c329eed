using System;

namespace Common.Utilities
{
    /// <summary>
    /// Lets a click through only when the last one let through is at least the given time ago, so
    /// a double tap does not open a page twice.
    /// </summary>
    public class ItemClickManager
    {
        readonly TimeSpan interval;
        DateTime lastClick = DateTime.MinValue;
        readonly object clickLock = new object();

        public ItemClickManager(int milliseconds = 500)
        {
            interval = TimeSpan.FromMilliseconds(milliseconds);
        }

        public bool CanClick()
        {
            lock (clickLock)
            {
                var now = DateTime.UtcNow;
                if (now - lastClick < interval)
                    return false;
                lastClick = now;
                return true;
            }
        }
    }
}
