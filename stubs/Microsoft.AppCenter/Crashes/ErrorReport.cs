// Part of the Microsoft.AppCenter stand-in: one error kept by Crashes.TrackError.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public Exception Exception { get; internal set; }
        public IDictionary<string, string> Properties { get; internal set; }
        public IReadOnlyList<ErrorAttachmentLog> Attachments { get; internal set; }
        public DateTimeOffset AppErrorTime { get; internal set; }
        public string UserId { get; internal set; }
    }
}
