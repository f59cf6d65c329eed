/*
 * Sends a support mail whose body is the user's message followed by diagnostic data. Any failure
 * is sent to crash reporting and turned into a false result instead of an exception.
 */
using Common.Utilities;
using Common.ViewModels;
using Field.Utilities;
using System;
using System.Threading.Tasks;

namespace Field.ViewModels.Popups
{
    class AppReviewSupportMailViewModel : AppReviewSupportMailViewModelBase
    {
        public override async Task<bool> Send(string product)
        {
            // Stays false unless SendSupportMail completes without throwing.
            bool succeeded = false;
            try
            {
                string message = GetMessageWithDeviceData();
                await SupportUtilities.SendSupportMail(Email, Subject, message, product);
                succeeded = true;
            }
            catch (Exception e) { CrashReporting.ReportError(e); }
            return succeeded;
        }

        protected override string GetMessageWithDeviceData()
        {
            // Blank lines and a dashed rule separate the user's own text from the appended
            // diagnostic block.
            return Message + "\n\n\n--------------------\n" + FieldUtilities.GetDiagnosticData();
        }

    }
}
