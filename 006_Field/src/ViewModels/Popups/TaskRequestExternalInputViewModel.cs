/*
 * Holds the form for asking someone outside the project for input on one task: email, name,
 * company and message. A caller checks IsValidInput, which alerts on the first problem it finds,
 * before calling Send. Send awaits WS.Field.RequestExternalInputForTaskAsync and reports any
 * exception instead of throwing it.
 */
using System;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Services;

namespace Field.ViewModels.Popups
{
    public class TaskRequestExternalInputViewModel : ViewModelBase
    {
        public readonly int TaskID;

        private string _Email;
        public string Email
        {
            get => _Email;
            set
            {
                _Email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        private string _Name;
        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private string _CompanyName;
        public string CompanyName
        {
            get => _CompanyName;
            set
            {
                _CompanyName = value;
                OnPropertyChanged(nameof(CompanyName));
            }
        }

        private string _Message;
        public string Message
        {
            get => _Message;
            set
            {
                _Message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Email is left out here because IsValidInput checks it first, with its own address test
        /// and alert.
        /// </summary>
        public bool RequiredTextFieldsAreEmpty => string.IsNullOrWhiteSpace(Message)
            || string.IsNullOrWhiteSpace(Name)
            || string.IsNullOrWhiteSpace(CompanyName);

        /// <summary>
        /// True as soon as any of the four fields, Email included, has non-blank text.
        /// </summary>
        public bool IsChanged => !string.IsNullOrWhiteSpace(Email)
                || !string.IsNullOrWhiteSpace(Message)
                || !string.IsNullOrWhiteSpace(Name)
                || !string.IsNullOrWhiteSpace(CompanyName);

        public TaskRequestExternalInputViewModel(int taskID)
        {
            TaskID = taskID;
        }

        /// <summary>
        /// Email is checked before the other fields, so an invalid email together with empty fields
        /// shows only the email alert.
        /// </summary>
        public bool IsValidInput()
        {
            if (!CalbedexUtil.IsValidEmailAddress(Email))
            {
                AppUtils.DisplayAlert(L.T("Please enter a valid email address."));
                return false;
            }

            if (RequiredTextFieldsAreEmpty)
            {
                AppUtils.DisplayAlert(L.T("Required fields are not filled in"));
                return false;
            }

            return true;
        }
        /// <summary>
        /// Does no validation of its own. Returns true only when the request completes without an
        /// exception; otherwise it reports the exception and returns false.
        /// </summary>
        public async Task<bool> Send()
        {
            var succeeded = false;

            try
            {
                await WS.Field.RequestExternalInputForTaskAsync(TaskID, Email, Name, CompanyName, Message);
                succeeded = true;

            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e, "Failed to request the external input");
            }

            return succeeded;
        }
    }
}
