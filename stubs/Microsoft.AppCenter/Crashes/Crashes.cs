// Stands in for Microsoft.AppCenter.Crashes' Crashes: tracked errors are kept in memory (the last 100) and
// written to the debug log; nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private const int MaxReports = 100;
        private static readonly List<ErrorReport> s_reports = new List<ErrorReport>();

        /// <summary>
        /// The App Center SDK's Crashes class has no such list. Here each read returns a new copy
        /// of the kept reports, oldest first, so a later TrackError does not change a list already
        /// returned.
        /// </summary>
        public static IReadOnlyList<ErrorReport> TrackedErrors
        {
            get { lock (s_reports) return s_reports.ToList(); }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            var report = new ErrorReport
            {
                Exception = exception,
                Properties = properties != null ? new Dictionary<string, string>(properties) : new Dictionary<string, string>(),
                Attachments = (attachments ?? new ErrorAttachmentLog[0]).Where(a => a != null).ToList(),
                AppErrorTime = DateTimeOffset.Now,
                UserId = AppCenter.UserId
            };
            lock (s_reports)
            {
                s_reports.Add(report);
                if (s_reports.Count > MaxReports)
                    s_reports.RemoveAt(0);
            }
            Debug.WriteLine($"AppCenter Crashes: {exception?.GetType().Name}: {exception?.Message} ({report.Attachments.Count} attachment(s))");
        }
    }
}
