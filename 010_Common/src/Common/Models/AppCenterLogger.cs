using System;
using Common.Utilities;

namespace Common.Models
{
    public static class AppCenterLogger
    {
        /// <summary>
        /// Reports a handled error with the app's crash reporting.
        /// </summary>
        public static void TrackError(Exception exception, params string[] additionalInfo)
        {
            CrashReporting.ReportError(exception, additionalInfo);
        }
    }
}
