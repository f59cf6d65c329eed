using System;
using System.Threading.Tasks;
using Common.Controls;
using Common.ViewModels;
using Xamarin.Forms;
using ClosedEvent = Common.ViewModels.ActivityPopupViewModelBase.ClosedEvent;

namespace Common.Views
{
	/// <summary>
	/// Progress popup of an ActivityPopupViewModelBase: header, text, progress bar and the buttons.
	/// The work starts when the popup is shown (or when Start is called). Succeeded is raised when
	/// the work succeeded, Closed when the popup is to close (by a button, or, with closeOnDone, after
	/// success); the caller takes the popup off the screen. Start ends with ResultAvailable (also
	/// named Popped) while the popup is still shown, so the caller pops it after reading the result.
	/// </summary>
	public class ActivityPopupPage : ExtendedPopupPage
	{
		public event EventHandler<ClosedEvent> Closed;

		public event EventHandler Succeeded;

		public ActivityPopupViewModelBase ViewModel { get; }

		readonly bool _closeOnDone;
		TaskCompletionSource<ClosedEvent> _result;
		bool _started;
		bool _finished;

		public ActivityPopupPage(ActivityPopupViewModelBase viewModel, bool closeOnDone = false, bool hideCancelButton = false)
		{
			ViewModel = viewModel;
			_closeOnDone = closeOnDone;
			BindingContext = viewModel;
			CloseWhenBackgroundIsClicked = false;

			var header = new Label { FontAttributes = FontAttributes.Bold, FontSize = 17, HorizontalTextAlignment = TextAlignment.Center };
			header.SetBinding(Label.TextProperty, nameof(ActivityPopupViewModelBase.HeaderLabel));

			var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
			label.SetBinding(Label.TextProperty, nameof(ActivityPopupViewModelBase.Label));

			var spinner = new ActivityIndicator();
			spinner.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ActivityPopupViewModelBase.IsBusy));
			spinner.SetBinding(IsVisibleProperty, nameof(ActivityPopupViewModelBase.IsBusy));

			var progress = new ProgressBar();
			progress.SetBinding(ProgressBar.ProgressProperty, nameof(ActivityPopupViewModelBase.Progress));
			progress.SetBinding(IsVisibleProperty, nameof(ActivityPopupViewModelBase.ShowProgress));

			var cancelButton = new Button();
			cancelButton.SetBinding(Button.TextProperty, nameof(ActivityPopupViewModelBase.CancelButtonLabel));
			cancelButton.SetBinding(Button.CommandProperty, nameof(ActivityPopupViewModelBase.CancelCommand));
			if (hideCancelButton)
			{
				cancelButton.IsVisible = false;
			}
			else
			{
				cancelButton.SetBinding(IsVisibleProperty, nameof(ActivityPopupViewModelBase.ShowCancelButton));
			}

			var button = new Button { FontAttributes = FontAttributes.Bold };
			button.SetBinding(Button.TextProperty, nameof(ActivityPopupViewModelBase.ButtonLabel));
			button.SetBinding(Button.CommandProperty, nameof(ActivityPopupViewModelBase.ButtonCommand));
			button.SetBinding(IsVisibleProperty, nameof(ActivityPopupViewModelBase.ShowButton));

			Content = new Frame
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(24),
				CornerRadius = 8,
				Padding = new Thickness(16),
				BackgroundColor = Color.White,
				WidthRequest = 300,
				Content = new StackLayout
				{
					Spacing = 12,
					Children =
					{
						header,
						label,
						spinner,
						progress,
						new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							HorizontalOptions = LayoutOptions.End,
							Children = { cancelButton, button },
						},
					},
				},
			};

			ViewModel.Succeeded += ViewModel_Succeeded;
			ViewModel.Closed += ViewModel_Closed;
		}

		/// <summary>
		/// Starts the work (once) and waits until the popup is done with it: ResultAvailable when it
		/// succeeded, or how the popup was closed.
		/// </summary>
		public Task<ClosedEvent> Start()
		{
			if (_result == null)
			{
				_result = new TaskCompletionSource<ClosedEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
			}
			StartOnce();
			return _result.Task;
		}

		void StartOnce()
		{
			if (_started)
			{
				return;
			}
			_started = true;
			ViewModel.Start();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			StartOnce();
		}

		void ViewModel_Succeeded(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Succeeded?.Invoke(this, EventArgs.Empty);
				Finish(ClosedEvent.ResultAvailable);
				if (_closeOnDone)
				{
					// A later turn of the main thread: a success handler that takes the popup off
					// the screen itself (FreeViewerHandler) lets go of Closed first.
					Device.BeginInvokeOnMainThread(() => Closed?.Invoke(this, ClosedEvent.Done));
				}
			});
		}

		void ViewModel_Closed(object sender, ClosedEvent closedEvent)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Finish(closedEvent);
				Closed?.Invoke(this, closedEvent);
			});
		}

		void Finish(ClosedEvent closedEvent)
		{
			if (_finished)
			{
				return;
			}
			_finished = true;
			_result?.TrySetResult(closedEvent);
		}

		protected override bool OnBackButtonPressed()
		{
			// The back button cancels running work, or closes a finished popup.
			ViewModel.CancelCommand.Execute(null);
			return true;
		}

		protected override void DisposePage()
		{
			ViewModel.Succeeded -= ViewModel_Succeeded;
			ViewModel.Closed -= ViewModel_Closed;
			ViewModel.PopupClosed();
			// The popup went away without a result: whoever waits is told the work was cancelled
			// (Popped is the result outcome; see ClosedEvent).
			Finish(ClosedEvent.Cancel);
			base.DisposePage();
		}
	}
}
