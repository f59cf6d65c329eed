using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using NordeBex.ClientLib.Login;
using static RalsaRo.RPC.BaseClient;
using Field.Models;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Utilities
{
    static class CrashReportingUtilities
    {
        /// <summary>
        /// Non-Field products fall back to the Inspect secrets.
        /// </summary>
        public static string GetAppSecret(Product product)
        {
            var isAndroid = Device.RuntimePlatform == Device.Android;
            switch (product)
            {
                case Product.Field:
                    return isAndroid ? "APP_CENTER_SECRET_FIELD_ANDROID" : "APP_CENTER_SECRET_FIELD_IOS";
                default:
                    return isAndroid ? "APP_CENTER_SECRET_INSPECT_ANDROID" : "APP_CENTER_SECRET_INSPECT_IOS";
            }
        }

        public static void UpdateInfo(string projectName)
        {
            // An impersonated session shows both addresses, e.g. "a@x (b@y)".
            string userMail = UserData.Email + (UserData.IsImpersonator ? " (" + UserData.ImpersonatorEmail + ")" : "");
            string endPoint = UserData.EndPoint;
            string crashInfo = userMail + "\n" + projectName;
            if (!string.IsNullOrEmpty(endPoint))
            {
                crashInfo += " [" + endPoint + "]";
            }

            var minusSign = " - ";
            // Missing previous-version values show " - " so the report line keeps its layout.
            string versionNumber = string.IsNullOrEmpty(VersionMigration.PreviousVersionNumber) ? minusSign : VersionMigration.PreviousVersionNumber;
            string versionCode = string.IsNullOrEmpty(VersionMigration.PreviousVersionCode) ? minusSign : VersionMigration.PreviousVersionCode;
            var updateTime = VersionMigration.AppUpdatedDateTime?.ToUniversalTime().ToString() ?? minusSign;
            // Converts bytes to decimal gigabytes, e.g. 12 345 678 901 bytes gives 12.35 GB.
            var remainingStorageInGB = Math.Round(DependencyServiceFactory.AppUtils.GetRemainingPhoneStorage() / 1000000000.0, 2);
            crashInfo += "\nPrevious App Version: " + versionNumber + " (" + versionCode + ")";
            crashInfo += "\nApp updated time(UTC): " + updateTime;
            crashInfo += $"\nRemaining phone storage: {remainingStorageInGB} GB";
            crashInfo += $"\nDC2 enabled: {DC2Utilities.CanShowDC2}";
            crashInfo += $"\nVulkan enabled: {VulkanUtilities.CanShowVulkan}";

            CrashReporting.AdditionalInfo = crashInfo;
        }

        /// <inheritdoc cref="ReportException(Exception, (string heading, string text)[])"/>
        public static void ReportException(Exception e, string message)
        {
            ReportException(e, (string.Empty, message));
        }

        /// <summary>
        /// Reports exception to App Center Crash Reporting if the exception is not a known/expected exception. 
        /// The exception caught by the app level might be wrapped by multiple layers of exceptions. 
        /// If the app level generic exception if not of interest, please call ReportException at inner levels of exception with more info - to which exception type the call is done.
        /// e.g. may wrap RalsaRo.RPC.BaseClient.NetworkException/RalsaRo.RPC.BaseClient.ProtocolException/RalsaRo.RPC.BaseClient.ServerException/System.Web.Services.Protocols.SoapException
        /// i.e catch (RalsaRo.RPC.BaseClient.BaseClientException ex) { CrashReportingUtilities.ReportException(ex); // do otherstuffs }
        /// E.g. 
        /// catch(Exception e)
        /// {
        ///     CrashReportingUtilities.ReportException(e);
        /// }
        /// </summary>
        public static void ReportException(Exception e, params (string heading, string text)[] additionalInfo)
        {
            try
            {
                // Connectivity, server, login and disk-full errors are expected in the field and
                // are not reported.
                if (e is NetworkException || e is ProtocolException || e is ServerException
                    || e is LoginUserException || e is LoginPasswordException || e is LoginValidationException
                    || CalbedexUtil.IsInternetConnectivityError(e) || IsDiskFullException(e))
                {
                    return;
                }

                var properties = new Dictionary<string, string>() { { "Additional info", "Go to 'Attachments' for additional info..." } };

                // Additional info travels as attachments; the property only points readers there.
                Crashes.TrackError(e, properties, CrashReporting.GetErrorAttachments(additionalInfo));
            }
            catch
            {
                //Don't do/log anything from CrashreportingUtilties. Avoid recursive error reporting.
            }
        }

        /// <summary>
        /// Matched by text in the full exception string, including inner exceptions and stack,
        /// since platforms raise different types.
        /// </summary>
        public static bool IsDiskFullException(this Exception exception)
        {
            var exceptionString = exception.ToString();
            if (string.IsNullOrWhiteSpace(exceptionString))
            {
                return false;
            }

            var knownDiskFullExceptions = new List<string>()
            {
                "Disk full", // Android
                "SQLiteException: Full", // Android
                "SQLiteException: 'database or disk is full'" // iOS
            };

            return knownDiskFullExceptions.Exists(exceptionString.Contains);
        }
    }
}
