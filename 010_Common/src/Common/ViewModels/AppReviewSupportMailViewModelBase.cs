using System.Threading.Tasks;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of the support mail popup shown when a user rates the app low: the user's e-mail,
	/// subject and message; the app sends them (Send) with its own support channel.
	/// </summary>
	public abstract class AppReviewSupportMailViewModelBase : ViewModelBase
	{
		string _Email;
		public string Email
		{
			get { return _Email; }
			set
			{
				_Email = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(CanSend));
			}
		}

		string _Subject;
		public string Subject
		{
			get { return _Subject; }
			set
			{
				_Subject = value;
				OnPropertyChanged();
			}
		}

		string _Message;
		public string Message
		{
			get { return _Message; }
			set
			{
				_Message = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(CanSend));
			}
		}

		/// <summary>
		/// A mail needs the sender's address and a message.
		/// </summary>
		public bool CanSend => !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(Message);

		/// <summary>
		/// Sends the mail for the product; false when it could not be sent.
		/// </summary>
		public abstract Task<bool> Send(string product);

		/// <summary>
		/// The mail's text: the message (apps add their device data).
		/// </summary>
		protected virtual string GetMessageWithDeviceData()
		{
			return Message;
		}
	}
}
