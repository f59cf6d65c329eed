using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Utilities
{
    /// <summary>
    /// Mails to support (in the device's mail app) and the app details support asks for.
    /// </summary>
    public static class SupportUtilities
    {
        public const string SupportEmail = "support@vendor.example";

        /// <summary>
        /// The product name support mails are filed under: the app's name.
        /// </summary>
        public static string GetSupportProduct()
        {
            return AppInfo.Name;
        }

        /// <summary>
        /// App, device and session, a fact a line, e.g. for the About box and error reports.
        /// </summary>
        public static string GetAppDetails()
        {
            var details = new StringBuilder();
            details.AppendLine($"{AppInfo.Name} {AppInfo.VersionString} ({AppInfo.BuildString})");
            details.AppendLine($"{DeviceInfo.Manufacturer} {DeviceInfo.Model}");
            details.AppendLine($"{DeviceInfo.Platform} {DeviceInfo.VersionString}");
            if (!string.IsNullOrEmpty(UserData.Email))
                details.AppendLine(L.T("User") + ": " + UserData.Email);
            if (!string.IsNullOrEmpty(UserData.EndPoint))
                details.AppendLine(L.T("Server") + ": " + UserData.EndPoint);
            if (UserData.ProjectID > 0)
                details.AppendLine(L.T("Project") + ": " + UserData.ProjectID);
            return details.ToString().TrimEnd();
        }

        /// <summary>
        /// Opens a mail to support from <paramref name="email"/>, with the product in the subject.
        /// </summary>
        public static Task SendSupportMail(string email, string subject, string message, string product)
        {
            var body = message + "\n\n" + L.T("Reply to") + ": " + email;
            return Device.InvokeOnMainThreadAsync(() =>
                DependencyServiceFactory.AppUtils.OpenNativeEmailApp(new List<string> { SupportEmail }, $"[{product}] {subject}", body, null));
        }

        /// <summary>
        /// Asks support (by mail) to delete the user's account.
        /// </summary>
        public static void DeleteAccount(string product)
        {
            var message = L.T("Please delete my account.") + "\n\n" + GetAppDetails();
            SendSupportMail(UserData.Email, L.T("Delete account"), message, product);
        }
    }
}
