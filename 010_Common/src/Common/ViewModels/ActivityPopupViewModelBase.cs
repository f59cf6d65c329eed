using System;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of a progress popup (ActivityPopupPage): a header, a text, a progress bar, a main
	/// button (cancel while running, OK or retry afterwards) and an optional cancel button.
	/// Subclasses do their work in Start and end it with DispatchSucceededEvent, ShowErrorMessage
	/// or DispatchClosedEvent.
	/// </summary>
	public class ActivityPopupViewModelBase : ViewModelBase
	{
		/// <summary>
		/// How the popup was closed.
		/// </summary>
		public enum ClosedEvent
		{
			/// <summary>The work ended and the user (or the work itself) closed the popup.</summary>
			Done,
			/// <summary>
			/// The work succeeded; its result can be read from the view model. The popup is still
			/// shown, and the caller that waited for it takes it off the screen.
			/// </summary>
			ResultAvailable,
			/// <summary>The user cancelled the work, or the popup went off the screen before a result.</summary>
			Cancel,
			/// <summary>The popup was hidden while the work goes on.</summary>
			Hidden,
			/// <summary>
			/// The other name callers give the outcome with a result (the popup is done and ready to
			/// be popped): the same value as <see cref="ResultAvailable"/>.
			/// </summary>
			Popped = ResultAvailable,
		}

		/// <summary>
		/// Raised when the work succeeded.
		/// </summary>
		public event EventHandler Succeeded;

		/// <summary>
		/// Raised when the popup is to close, with the reason.
		/// </summary>
		public event EventHandler<ClosedEvent> Closed;

		bool _retryOnButton;

		public ActivityPopupViewModelBase()
		{
			ButtonLabel = L.T("Cancel");
			CancelButtonLabel = L.T("Cancel");
			ShowButton = true;
			ButtonCommand = new Command(ButtonClicked);
			CancelCommand = new Command(CancelClicked);
		}

		#region Bound state

		string _HeaderLabel;
		public string HeaderLabel
		{
			get { return _HeaderLabel; }
			set
			{
				_HeaderLabel = value;
				OnPropertyChanged();
			}
		}

		string _Label;
		public string Label
		{
			get { return _Label; }
			set
			{
				_Label = value;
				OnPropertyChanged();
			}
		}

		string _ButtonLabel;
		public string ButtonLabel
		{
			get { return _ButtonLabel; }
			set
			{
				_ButtonLabel = value;
				OnPropertyChanged();
			}
		}

		string _CancelButtonLabel;
		public string CancelButtonLabel
		{
			get { return _CancelButtonLabel; }
			set
			{
				_CancelButtonLabel = value;
				OnPropertyChanged();
			}
		}

		bool _ShowButton;
		public bool ShowButton
		{
			get { return _ShowButton; }
			set
			{
				_ShowButton = value;
				OnPropertyChanged();
			}
		}

		bool _ShowCancelButton;
		public bool ShowCancelButton
		{
			get { return _ShowCancelButton; }
			set
			{
				_ShowCancelButton = value;
				OnPropertyChanged();
			}
		}

		bool _ShowProgress;
		public bool ShowProgress
		{
			get { return _ShowProgress; }
			set
			{
				_ShowProgress = value;
				OnPropertyChanged();
			}
		}

		double _Progress;
		/// <summary>
		/// Progress of the work, 0 to 1.
		/// </summary>
		public double Progress
		{
			get { return _Progress; }
			private set
			{
				_Progress = value;
				OnPropertyChanged();
			}
		}

		bool _Failed;
		public bool Failed
		{
			get { return _Failed; }
			set
			{
				_Failed = value;
				OnPropertyChanged();
			}
		}

		public ICommand ButtonCommand { get; }

		public ICommand CancelCommand { get; }

		#endregion

		/// <summary>
		/// Starts the work; the popup calls it when it is shown.
		/// </summary>
		public virtual void Start()
		{
		}

		/// <summary>
		/// Stops the work (the popup was cancelled or closed while busy).
		/// </summary>
		public virtual void Stop()
		{
			IsBusy = false;
		}

		public void SetProgress(double progress)
		{
			Progress = Math.Max(0, Math.Min(1, progress));
		}

		/// <summary>
		/// False, with the connection error shown, when there is no internet connection.
		/// </summary>
		protected bool HasInternetConnection()
		{
			if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				return true;
			}
			ShowErrorMessage(L.T("Make sure that you have an internet connection."), L.T("No connection"));
			return false;
		}

		/// <summary>
		/// Ends the work with an error: busy and progress stop, the header and text show the error
		/// and the main button becomes OK, or Retry (with a cancel button beside it) when
		/// <paramref name="retry"/> is set.
		/// </summary>
		public void ShowErrorMessage(string message = null, string title = null, Exception exception = null, bool retry = false)
		{
			if (exception != null)
			{
				CrashReporting.ReportError(exception);
			}

			Device.BeginInvokeOnMainThread(() =>
			{
				IsBusy = false;
				ShowProgress = false;
				Failed = true;
				_retryOnButton = retry;
				HeaderLabel = title ?? L.T("An error occurred");
				Label = message;
				ShowButton = true;
				ButtonLabel = retry ? L.T("Retry") : L.T("OK");
				ShowCancelButton = retry;
				CancelButtonLabel = L.T("Cancel");
			});
		}

		/// <summary>
		/// Called when the user confirms a finished or failed work with the main button. After a
		/// failure shown with retry the work starts again.
		/// </summary>
		protected virtual void WillSucceed()
		{
			Failed = false;
			if (_retryOnButton)
			{
				_retryOnButton = false;
				ShowCancelButton = false;
				ButtonLabel = L.T("Cancel");
				Start();
			}
		}

		/// <summary>
		/// Called when the user cancels the work, before it is stopped.
		/// </summary>
		protected virtual void WillCancel()
		{
		}

		void ButtonClicked()
		{
			if (IsBusy)
			{
				CancelClicked();
				return;
			}

			if (Failed)
			{
				WillSucceed();
				// A retry started the work again; the popup stays.
				if (IsBusy || ShowProgress)
				{
					return;
				}
			}
			DispatchClosedEvent(ClosedEvent.Done);
		}

		void CancelClicked()
		{
			WillCancel();
			Stop();
			IsBusy = false;
			DispatchClosedEvent(ClosedEvent.Cancel);
		}

		/// <summary>
		/// Reports that the work succeeded.
		/// </summary>
		protected void DispatchSucceededEvent()
		{
			IsBusy = false;
			Failed = false;
			Succeeded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Asks the popup to close for the given reason.
		/// </summary>
		protected void DispatchClosedEvent(ClosedEvent closedEvent)
		{
			Closed?.Invoke(this, closedEvent);
		}

		/// <summary>
		/// The popup went off the screen: running work is stopped.
		/// </summary>
		public void PopupClosed()
		{
			if (IsBusy)
			{
				WillCancel();
				Stop();
			}
		}
	}
}
