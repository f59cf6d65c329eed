using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Models;
using RalsaRo.RPC;
using Xamarin.Forms;

namespace Common.Utilities
{
    /// <summary>
    /// Helpers the pages share: the visible page, platform values, search, error texts.
    /// </summary>
    public static class CalbedexUtil
    {
        /// <summary>
        /// The form times are stored and sent in (UTC, invariant).
        /// </summary>
        public const string CalbedexDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Height of the title bar of a popup page, like a navigation bar's.
        /// </summary>
        public static double PopupNavigationBarHeight => Device.RuntimePlatform == Device.iOS ? 44 : 56;

        private const string DisableOutboxAutoSendKey = "DisableOutboxAutoSend";

        private static readonly Regex s_emailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

        /// <summary>
        /// Texts in error messages that tell that the device could not reach the server.
        /// </summary>
        private static readonly string[] s_connectivityErrorTexts =
        {
            "NameResolutionFailure",
            "ConnectFailure",
            "Network is unreachable",
            "No address associated with hostname",
            "Unable to resolve host",
            "Name or service not known",
            "The Internet connection appears to be offline",
            "A data connection is not currently allowed",
            "The network connection was lost",
            "Connection refused",
            "Connection reset",
            "timed out",
            "The operation has timed out",
            "Failed to connect",
            "Software caused connection abort",
        };

        /// <summary>
        /// The app's rating prompt; set by the app at start.
        /// </summary>
        public static AppRater<AppRaterData> AppRater { get; set; }

        /// <summary>
        /// Super-admin setting: the outboxes don't send by themselves. Kept in the app settings.
        /// </summary>
        public static bool DisableOutboxAutoSendSetting
        {
            get => AppSettings.GetBoolean(DisableOutboxAutoSendKey);
            set => AppSettings.SetBoolean(DisableOutboxAutoSendKey, value);
        }

        /// <summary>
        /// The page the user sees: the top modal page, through navigation and tabbed pages.
        /// </summary>
        public static Page GetCurrentPage()
        {
            return GetVisiblePage(Application.Current?.MainPage);
        }

        private static Page GetVisiblePage(Page page)
        {
            if (page == null)
                return null;

            // The modal stack is the app's: only the main page looks above itself.
            var modalStack = page.Navigation?.ModalStack;
            if (page == Application.Current?.MainPage && modalStack != null && modalStack.Count > 0)
                return GetVisiblePage(modalStack.Last());

            switch (page)
            {
                case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                    return GetVisiblePage(navigationPage.CurrentPage);
                case TabbedPage tabbedPage when tabbedPage.CurrentPage != null:
                    return GetVisiblePage(tabbedPage.CurrentPage);
                case CarouselPage carouselPage when carouselPage.CurrentPage != null:
                    return GetVisiblePage(carouselPage.CurrentPage);
                case FlyoutPage flyoutPage when flyoutPage.Detail != null:
                    return GetVisiblePage(flyoutPage.Detail);
                default:
                    return page;
            }
        }

        /// <summary>
        /// The value for the platform the app runs on (iOS, Android, other: UWP, or Android's
        /// when none is given).
        /// </summary>
        public static T OnPlatform<T>(T iOS, T Android, T UWP = default)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return Android;
                default:
                    return UWP == null ? Android : UWP;
            }
        }

        public static Common.Views.ScreenOrientation GetScreenOrientation(double width, double height)
        {
            if (width <= 0 || height <= 0)
                return Common.Views.ScreenOrientation.Unknown;
            return width > height ? Common.Views.ScreenOrientation.Landscape : Common.Views.ScreenOrientation.Portrait;
        }

        /// <summary>
        /// Joins the values that aren't blank, e.g. ", ".Join("a", "", "b") gives "a, b".
        /// </summary>
        public static string Join(this string separator, params string[] values)
        {
            return Join(separator, (IEnumerable<string>)values);
        }

        public static string Join(this string separator, IEnumerable<string> values)
        {
            return string.Join(separator, (values ?? Enumerable.Empty<string>()).Where(v => !string.IsNullOrWhiteSpace(v)));
        }

        /// <summary>
        /// Joins the values that aren't blank with the separator, e.g. names.Join(", ").
        /// </summary>
        public static string Join(this IEnumerable<string> values, string separator)
        {
            return Join(separator, values);
        }

        /// <summary>
        /// True when every word of the search text is found (ignoring case) in one of the texts.
        /// A blank search text matches everything.
        /// </summary>
        public static bool ContainsWords(this string searchText, params string[] texts)
        {
            if (string.IsNullOrWhiteSpace(searchText))
                return true;
            var words = searchText.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var candidates = (texts ?? new string[0]).Where(t => !string.IsNullOrEmpty(t)).ToList();
            return words.All(word => candidates.Any(text => text.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }

        /// <summary>
        /// True when two texts are the same, a missing text counting as an empty one, so clearing a
        /// field that was never set is no change.
        /// </summary>
        public static bool IsEqual(this string text, string other)
        {
            return string.Equals(text ?? string.Empty, other ?? string.Empty, StringComparison.Ordinal);
        }

        public static bool IsValidEmailAddress(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && s_emailRegex.IsMatch(email.Trim());
        }

        /// <summary>
        /// True when the error (or one inside it) comes from not reaching the server.
        /// </summary>
        public static bool IsInternetConnectivityError(this Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e is WebException || e is HttpRequestException || e is SocketException || e is TimeoutException
                    || e is BaseClient.NetworkException)
                    return true;
                if (IsInternetConnectivityError(e.Message))
                    return true;
            }
            return false;
        }

        public static bool IsInternetConnectivityError(this string message)
        {
            return !string.IsNullOrEmpty(message)
                && s_connectivityErrorTexts.Any(text => message.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// True when the server refused the input with a message for the user (result code
        /// "InvalidInput" or "InvalidUserInput"); <paramref name="message"/> is that message.
        /// </summary>
        public static bool IsInvalidUserInputException(this Exception exception, out string message)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e is BaseClient.ServerException serverException
                    && (serverException.ResultCode == "InvalidInput" || serverException.ResultCode == "InvalidUserInput"))
                {
                    message = Language.FixNewLines(serverException.Message);
                    return true;
                }
            }
            message = null;
            return false;
        }

        /// <summary>
        /// The text shown when loading failed; a hint about the connection when the device is offline.
        /// </summary>
        public static string GetErrorText(string message = null)
        {
            bool online = true;
            try
            {
                online = DependencyServiceFactory.AppUtils?.IsInternetAvailable() ?? true;
            }
            catch
            {
            }
            var text = online ? L.T("An error occurred.") : L.T("Please check your internet connection.");
            return string.IsNullOrWhiteSpace(message) ? text : text + "\n" + message;
        }

        /// <summary>
        /// The "updated" line under a list, e.g. "Updated 5 minutes ago".
        /// </summary>
        public static string GetUpdatedText(DateTime? lastUpdated)
        {
            if (!lastUpdated.HasValue)
                return L.T("Not updated");
            var local = lastUpdated.Value.Kind == DateTimeKind.Utc ? lastUpdated.Value.ToLocalTime() : lastUpdated.Value;
            return L.T("Updated") + " " + DateUtilities.FormatDateDifference(local);
        }

        public static string GetUpdatedText(bool updating, DateTime? lastUpdated)
        {
            return updating ? L.T("Updating...") : GetUpdatedText(lastUpdated);
        }

        /// <summary>
        /// The value as a formatted text; "Not specified" in grey when it is blank.
        /// </summary>
        public static FormattedString GetDefaultValueFormattedString(this string value)
        {
            var formatted = new FormattedString();
            if (string.IsNullOrWhiteSpace(value))
                formatted.Spans.Add(new Span { Text = L.T("Not specified"), TextColor = CalbedexColors.Gray });
            else
                formatted.Spans.Add(new Span { Text = value });
            return formatted;
        }

        /// <summary>
        /// Runs the tasks, at most <paramref name="maxConcurrentTasks"/> at a time, and ends when all
        /// have. <paramref name="progressHandler"/> hears the share done (0..1) after each task.
        /// </summary>
        public static async Task RunConcurrently(this IEnumerable<Func<Task>> tasks, int maxConcurrentTasks = 4, Action<double> progressHandler = null)
        {
            var list = tasks.ToList();
            var done = 0;
            using (var semaphore = new SemaphoreSlim(Math.Max(1, maxConcurrentTasks)))
            {
                var running = list.Select(async start =>
                {
                    await semaphore.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        await start().ConfigureAwait(false);
                    }
                    finally
                    {
                        semaphore.Release();
                        progressHandler?.Invoke((double)Interlocked.Increment(ref done) / list.Count);
                    }
                }).ToList();
                await Task.WhenAll(running).ConfigureAwait(false);
            }
        }
    }
}
