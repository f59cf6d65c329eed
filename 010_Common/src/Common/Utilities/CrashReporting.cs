using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DependencyServices;
using Microsoft.AppCenter.Crashes;
using NLog;

namespace Common.Utilities
{
    /// <summary>
    /// Reports errors: each is written to the log and handed to <see cref="ReportExceptionFunction"/>,
    /// which the app points at its crash service. Reporting never throws.
    /// </summary>
    public static class CrashReporting
    {
        private static readonly Logger s_logger = LogManager.GetLogger(nameof(CrashReporting));
        private const string LastStartedVersionKey = "CrashReporting.LastStartedVersion";

        /// <summary>
        /// The app's crash service; gets every reported exception with its extra lines.
        /// </summary>
        public static Action<Exception, (string heading, string text)[]> ReportExceptionFunction { get; set; }

        /// <summary>
        /// Text sent along with every report (user, project, versions, ...).
        /// </summary>
        public static string AdditionalInfo { get; set; }

        public static string AppSecret { get; private set; }

        /// <summary>
        /// Starts crash reporting. True on the first start after the app was installed or updated
        /// (the app's version differs from the one of the last start).
        /// </summary>
        public static bool Start(string appSecret)
        {
            AppSecret = appSecret;
            try
            {
                var appUtils = DependencyServiceFactory.AppUtils;
                var settings = DependencyServiceFactory.AppSettings;
                if (appUtils == null || settings == null)
                    return false;
                var version = appUtils.GetAppVersion() + " (" + appUtils.GetAppVersionCode() + ")";
                var lastVersion = settings.GetString(LastStartedVersionKey, "");
                settings.SetString(LastStartedVersionKey, version);
                return lastVersion != version;
            }
            catch (Exception e)
            {
                s_logger.Error(e, "Crash reporting could not read the app version");
                return false;
            }
        }

        /// <summary>
        /// The one-argument form, so the method group fits an <c>Action&lt;Exception&gt;</c> error handler.
        /// </summary>
        public static void ReportError(this Exception exception)
        {
            ReportError(exception, new string[0]);
        }

        public static void ReportError(this Exception exception, params string[] additionalInfo)
        {
            Report(exception, (additionalInfo ?? new string[0]).Select(info => (string.Empty, info)).ToArray());
        }

        public static void ReportError(string message, params string[] additionalInfo)
        {
            ReportError(new Exception(message), additionalInfo);
        }

        /// <summary>
        /// Reports the error a task ended with: <c>task.ContinueWith(CrashReporting.ReportError,
        /// TaskContinuationOptions.OnlyOnFaulted)</c>. A task that did not fault reports nothing.
        /// </summary>
        public static void ReportError(Task task)
        {
            var exception = GetTaskException(task);
            if (exception != null)
                ReportError(exception);
        }

        /// <summary>
        /// Reports the error a task ended with, under the given message.
        /// </summary>
        public static void ReportError(string message, Task task)
        {
            ReportError(GetTaskException(task) ?? new Exception(message), message);
        }

        private static Exception GetTaskException(Task task)
        {
            var aggregate = task?.Exception;
            if (aggregate == null)
                return null;
            return aggregate.InnerExceptions.Count == 1 ? aggregate.InnerException : aggregate;
        }

        private static void Report(Exception exception, (string heading, string text)[] additionalInfo)
        {
            try
            {
                exception = exception ?? new Exception("Unknown error");
                s_logger.Error(exception, string.Join("\n", additionalInfo.Select(i => string.IsNullOrEmpty(i.heading) ? i.text : i.heading + ": " + i.text)));
                ReportExceptionFunction?.Invoke(exception, additionalInfo);
            }
            catch
            {
                // Reporting must never raise an error of its own.
            }
        }

        /// <summary>
        /// The extra lines of a report as attachments for the crash service: one text file
        /// holding <see cref="AdditionalInfo"/> and the given lines.
        /// </summary>
        public static ErrorAttachmentLog[] GetErrorAttachments(params (string heading, string text)[] additionalInfo)
        {
            var lines = GetErrorLines(additionalInfo);
            if (lines.Count == 0)
                return new ErrorAttachmentLog[0];
            return new[] { ErrorAttachmentLog.AttachmentWithText(string.Join("\n\n", lines), "AdditionalInfo.txt") };
        }

        /// <summary>
        /// The lines that go with a report: <see cref="AdditionalInfo"/> first, then the given ones.
        /// </summary>
        public static List<string> GetErrorLines((string heading, string text)[] additionalInfo)
        {
            var lines = new List<string>();
            if (!string.IsNullOrEmpty(AdditionalInfo))
                lines.Add(AdditionalInfo);
            foreach (var (heading, text) in additionalInfo ?? new (string, string)[0])
                lines.Add(string.IsNullOrEmpty(heading) ? text : heading + "\n" + text);
            return lines;
        }
    }
}
