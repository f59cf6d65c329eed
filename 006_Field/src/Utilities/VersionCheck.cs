/*
 * Downloads an XML version list and compares the running app version against its Current and
 * Supported sections. The outcome is stored in LatestResult, and the user is prompted when an
 * update is optional or required. Initialize must run first to set the shared Instance with the
 * URLs and logout action. PerformCheck fetches the stream and passes it to HandleResult under a
 * lock, and a failed download triggers one delayed retry while no result exists. The highest App
 * Store version with this build's prefix is kept as NewestVersionNumber.
 */
using Common.Models;
using Common.Services;
using Common.Utilities;
using Common.ViewModels;
using Field.Models;
using Field.Service;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

using Xamarin.Forms;

namespace Field.Utilities
{
    /// <summary>
    /// Performs version check, compares the version in the xml file with the current app version
    /// and asks the user for an update if the newest version is different from that currently installed.
    /// </summary>
    public class VersionCheck : VersionCheckBase
    {
        /// <summary>
        /// Replaces any earlier Instance, and both URLs are read from FieldUtilities at this
        /// moment.
        /// </summary>
        public static void Initialize(Product product, Action logOut)
        {
            Instance = new VersionCheck
            {
                VersionURL = FieldUtilities.GetVersionURL,
                AppStoreURL = FieldUtilities.GetAppStoreURL(product),
                LogOut = logOut
            };
        }

        protected override void PerformCheck()
        {
            PerformCheck(HandleError);
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Only download or stream failures reach
        /// errorHandler, because HandleResult catches its own exceptions.
        /// </summary>
        public async void PerformCheck(Action errorHandler)
        {
            try
            {
                //Read version check result.
                using (var stream = await Client.GetStreamAsync(VersionURL))
                {
                    HandleResult(stream);
                }
            }
            catch (Exception)
            {
                errorHandler?.Invoke();
            }
        }

        /// <summary>
        /// Retries once after 100 ms, and only while no result has been stored. The retry passes a
        /// no-op handler, so a second failure ends the attempts.
        /// </summary>
        private async void HandleError()
        {
            if (LatestResult == VersionCheckResult.Unknown)
            {
                await Task.Delay(100);
                
                PerformCheck(() => { });
            }
        }

        private readonly object HandleResultLock = new object();

        /// <summary>
        /// A single HttpClient is shared by all instances for the life of the process.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        private void HandleResult(Stream stream)
        {
            // The lock keeps overlapping checks, such as a retry and a fresh call, from updating
            // the result fields at the same time.
            lock (HandleResultLock) // Error Monitor contains Nokia bug with no version check: Java.Lang.RuntimeException. Why?
            {
                string content = string.Empty;

                try
                {
                    //Parse version check result.
                    using (var reader = new StreamReader(stream))
                    {
                        content = reader.ReadToEnd();
                    }
                    var xml = XElement.Parse(content);
                    var currentVersions = xml.Element("Current").Elements("Version").Select(Version.FromXML).ToList();
                    var supported = xml.Element("Supported").Elements("Version").Select(Version.FromXML).ToList();
                    // Only App Store entries whose prefix equals this build's VersionPrefix count.
                    // The loop below keeps the largest VersionNumber among them, e.g. "5.2" over
                    // "5.1".
                    var versions = currentVersions.Where(x => x.Status == Version.VersionStatus.AppStore && x.VersionPrefix == VersionPrefix).ToList();
                    var thisVersion = versions.FirstOrDefault();

                    if (thisVersion != null)
                    {
                        foreach (var version in versions)
                        {
                            if (IsVersionV1LessThanV2(thisVersion.VersionNumber, version.VersionNumber))
                            {
                                thisVersion = version;
                            }
                        }

                        NewestVersionNumber = thisVersion.VersionNumber;
                    }

                    // Order matters. An exact match in Current wins first. Next, a Supported match
                    // that has not expired only shows a notice. Anything else, including an
                    // expired supported version, requires an update.
                    if (ContainsAppVersion(currentVersions))
                    {
                        LatestResult = VersionCheckResult.Latest;
                    }
                    // If we have a supported version and that version is not expired, show notice but continue as usual
                    else if (ContainsAppVersion(supported) && !IsAppVersionExpired(supported))
                    {
                        LatestResult = VersionCheckResult.SupportedOutOfDate;
                        if (ShowAvailableUpdates)
                            ShowUpdateAvailable();

                        return;
                    }
                    //Latest version was not found in the xml. This means that the app must be updated.
                    else
                    {
                        LatestResult = VersionCheckResult.RequireUpdate;
                        ShowUpdateRequired();
                    }

                }
                catch (Exception e)
                {
                    // Errors whose message contains Java.Lang.RuntimeException are dropped. Any
                    // other parse or lookup error is reported along with the downloaded text, and
                    // LatestResult is left unchanged.
                    if (!e.Message.Contains("Java.Lang.RuntimeException"))
                        CrashReporting.ReportError(e, content);
                }
            }
        }

        /// <summary>
        /// Compares the full Number string, prefix included, with AppVersion. A null list yields
        /// false.
        /// </summary>
        private static bool ContainsAppVersion(IEnumerable<Version> list)
        {
            // Android appends the build prefix to the verion attribute. Corresponding iOS do not, and as such it might or 
            // might not have this prefix. Assume that if we get versions without the Prefix, the appVersion will also lack this Prefix.
            return list?.FirstOrDefault(x => x.Number == AppVersion) != null;
        }

        /// <summary>
        /// A version with no parsed expiry date, or one not in the list, never expires. The
        /// comparison uses local time.
        /// </summary>
        private bool IsAppVersionExpired(List<Version> deprecatedVersions)
        {
            var expirationDate = deprecatedVersions?.FirstOrDefault(x => x.Number == AppVersion)?.ExpirationDate;

            if (expirationDate == null)
                return false;

            var now = DateTime.Now;

            return now > expirationDate;
        }


        private class Version
        {
            public string Number { get; set; }
            public VersionStatus Status { get; set; }
            public DateTime? ExpirationDate { get; set; }

            public enum VersionStatus
            {
                None, Debug, AppStore
            }

            /// <summary>
            /// Number is split at '-': for "A-5.1" the prefix is "A" and the version number "5.1".
            /// A Number without '-' makes VersionNumber throw.
            /// </summary>
            public string VersionNumber => Number.Split('-')[1];
            public string VersionPrefix => Number.Split('-')[0];

            /// <summary>
            /// A missing Status attribute, or any value other than lowercase "debug" or "appstore",
            /// gives None. The Number attribute must be present.
            /// </summary>
            public static Version FromXML(XElement x)
            {
                var statusAttr = x.Attribute("Status");

                VersionStatus status = VersionStatus.None;

                if (statusAttr?.Value == "debug")
                {
                    status = VersionStatus.Debug;
                }
                else if (statusAttr?.Value == "appstore")
                {
                    status = VersionStatus.AppStore;
                }

                return new Version
                {
                    Number = x.Attribute("Number").Value,
                    Status = status,
                    ExpirationDate = GetExpirationDate(x)
                };
            }

            /// <summary>
            /// Reads the expiry as day, month and four-digit year with no separators, taken as
            /// local time. A blank or unparsable value gives null.
            /// </summary>
            private static DateTime? GetExpirationDate(XElement x)
            {
                try
                {
                    var value = x.Attribute("ExpiredDate_ddMMyyyy");

                    if (!string.IsNullOrWhiteSpace(value?.Value) &&
                        DateTime.TryParseExact(value.Value, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var expirationDate))
                    {
                        return expirationDate;
                    }
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e);
                }

                return null;
            }
        }
    }
}
