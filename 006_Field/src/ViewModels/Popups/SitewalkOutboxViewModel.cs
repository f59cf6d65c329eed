/*
 * Sends one captured site walk through the outbox while a popup shows its progress. The
 * constructor starts the work on a thread-pool task. If there is no internet, it shows a waiting
 * state and awaits a TaskCompletionSource that the connectivity handler completes. Unless the user
 * has cancelled by then, it commits the action to the outbox and follows progress and state events
 * filtered by the action's ObjectGuid. A Sent or Failed state switches the popup to its final
 * layout and drops the outbox subscriptions. The buttons raise SendInBackground, UserCancelled
 * (true when cancelling after a failure) or SendingComplete for the view to act on. A static lock
 * serializes every CommitAction and LockAction made by any instance.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Caching.Outbox;
using Common.Caching.Synchronization;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Field.Caching.Synchronization;

namespace Field.ViewModels.Popups
{
    public class SitewalkOutboxViewModel : ViewModelBase
    {
        public event EventHandler SendInBackground;
        public event EventHandler<bool> UserCancelled;
        public event EventHandler SendingComplete;
        /// <summary>
        /// Replaced on every wait; the shown handler only ever completes it with true, and a result
        /// of false makes the awaiting caller stop without sending.
        /// </summary>
        public TaskCompletionSource<bool> ConnectivityCompletionSource;

        private string _HeaderLabel;
        public string HeaderLabel
        {
            get => _HeaderLabel;
            set
            {
                _HeaderLabel = value;
                OnPropertyChanged(nameof(HeaderLabel));
            }
        }


        private string _Label;
        public string Label
        {
            get => _Label;
            set
            {
                _Label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        private string _ButtonLabel = L.T("OK");
        public string ButtonLabel
        {
            get => _ButtonLabel;
            set
            {
                _ButtonLabel = value;
                OnPropertyChanged(nameof(ButtonLabel));
            }
        }


        private bool _ShowButton;
        public bool ShowButton
        {
            get => _ShowButton;
            set
            {
                _ShowButton = value;
                OnPropertyChanged(nameof(ShowButton));
            }
        }


        private bool _ButtonEnabled = true;
        public bool ButtonEnabled
        {
            get => _ButtonEnabled;
            set
            {
                _ButtonEnabled = value;
                OnPropertyChanged(nameof(ButtonEnabled));
            }
        }

        private bool _ShowCancelButton = true;
        public bool ShowCancelButton
        {
            get => _ShowCancelButton;
            set
            {
                _ShowCancelButton = value;
                OnPropertyChanged(nameof(ShowCancelButton));
            }
        }

        private string _CancelButtonLabel = L.T("Cancel");
        public string CancelButtonLabel
        {
            get => _CancelButtonLabel;
            set
            {
                _CancelButtonLabel = value;
                OnPropertyChanged(nameof(CancelButtonLabel));
            }
        }

        private bool _ShowProgressBar;
        public bool ShowProgressBar
        {
            get => _ShowProgressBar;
            set
            {
                _ShowProgressBar = value;
                OnPropertyChanged(nameof(ShowProgressBar));
            }
        }

        private ICommand _ButtonCommand;
        public ICommand ButtonCommand
        {
            get => _ButtonCommand;
            set
            {
                _ButtonCommand = value;
                OnPropertyChanged(nameof(ButtonCommand));
            }
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get => _CancelCommand;
            set
            {
                _CancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }

        private readonly CaptureSiteWalkAction SitewalkAction;
        /// <summary>
        /// Static, so commits and locks from every open instance are serialized against each other.
        /// </summary>
        private static readonly object OutboxLock = new object();
        /// <summary>
        /// True only while a wait is in progress; it stops an offline state change from starting
        /// the offline handling again unless the action has also stopped processing.
        /// </summary>
        private bool IsWaitingForConnection;
        /// <summary>
        /// Checked after the internet wait, so a cancel pressed while waiting keeps the action from
        /// ever being committed.
        /// </summary>
        private bool HasUserCancelled;

        public SitewalkOutboxViewModel(CaptureSiteWalkAction sitewalkAction)
        {
            SitewalkAction = sitewalkAction;
            // Run on a thread-pool task so the constructor returns at once; the state setters in
            // the preparation therefore run off the main thread.
            Task.Run(PrepareToSendAction);
        }

        private async Task PrepareToSendAction()
        {
            if (!AppUtils.IsInternetAvailable)
            {
                SetNoInternetConnection();

                // A false result from the wait ends the preparation without committing anything.
                if (!await WaitForInternetConnection())
                {
                    return;
                }
            }

            if (!HasUserCancelled)
            {
                StartSendingAction();
            }
        }

        private void SetNoInternetConnection()
        {
            ShowButton = true;
            ShowCancelButton = true;
            ShowProgressBar = false;
            IsBusy = true;

            HeaderLabel = L.T("Waiting for internet...");
            Label = L.T("Remember to disconnect from the camera Wi-Fi.");
            ButtonLabel = L.T("Send in background");
            CancelButtonLabel = L.T("Cancel");
            ButtonCommand = new ClickCommand(InvokeSendInBackground);
            CancelCommand = new ClickCommand(InvokeUserCancelled);
        }

        /// <summary>
        /// The source is created before subscribing so the handler always completes the current
        /// one; the finally block unsubscribes whether the await returns or throws.
        /// </summary>
        private async Task<bool> WaitForInternetConnection()
        {
            ConnectivityCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                ConnectivityUtilities.ConnectivityChanged += WaitFor_ConnectivityChanged;
                IsWaitingForConnection = true;
                var hasInternetConnection = await ConnectivityCompletionSource.Task;
                IsWaitingForConnection = false;
                return hasInternetConnection;
                
            }
            finally
            {
                ConnectivityUtilities.ConnectivityChanged -= WaitFor_ConnectivityChanged;
            }
        }

        /// <summary>
        /// Events that leave the internet unavailable are ignored; TrySetResult keeps repeated
        /// events after completion from throwing.
        /// </summary>
        private void WaitFor_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (AppUtils.IsInternetAvailable)
            {
                ConnectivityCompletionSource?.TrySetResult(true);
            }
        }

        /// <summary>
        /// Save the action to the Outbox and execute it.
        /// </summary>
        private void StartSendingAction()
        {
            // The popup switches to the sending layout and both handlers subscribe before the
            // commit, so progress and state events raised during the commit are not missed.
            SetSendingAction();

            Outbox<CaptureSiteWalkAction>.Instance.ProgressChanged += CaptureSiteWalkAction_ProgressChanged;
            Outbox<CaptureSiteWalkAction>.Instance.Changed2 += CaptureSitewalkAction_Changed;

            lock (OutboxLock)
            {
                Outbox<CaptureSiteWalkAction>.Instance.CommitAction(SitewalkAction);
            }
        }

        private void SetSendingAction()
        {
            ShowButton = true;
            ShowCancelButton = false;
            IsBusy = true;
            ShowProgressBar = false;

            HeaderLabel = L.T("Sending...");
            Label = null;
            ButtonLabel = L.T("Send in background");
            CancelButtonLabel = null;
            ButtonCommand = new ClickCommand(InvokeSendInBackground);
            CancelCommand = null;
        }

        private void CaptureSiteWalkAction_ProgressChanged(object sender, CaptureSiteWalkAction e)
        {
            // The outbox is shared, so events for other actions are skipped.
            if (SitewalkAction.ObjectGuid != e.ObjectGuid)
                return;

            // Null progress counts as 0; the fraction is scaled and truncated, so 0.426 shows
            // "Sending... 42%". The label is set on the main thread because outbox events may
            // arrive on another thread.
            var outboxProgress = e.Progress ?? 0;
            MainThread.BeginInvokeOnMainThread(() => HeaderLabel = string.Format(L.T("Sending... {0}%"), (int)(outboxProgress * 100)));
        }

        /// <summary>
        /// async void because it is an event handler. When offline and not already waiting, or when
        /// the action is no longer processing, the popup goes back to waiting, returns if the wait
        /// yields false, and otherwise shows the sending layout again before checking the state.
        /// </summary>
        private async void CaptureSitewalkAction_Changed(object sender, ActionStateChangedEventArgs<CaptureSiteWalkAction> e)
        {
            if (SitewalkAction.ObjectGuid != e.Action.ObjectGuid)
                return;

            if ((!AppUtils.IsInternetAvailable && !IsWaitingForConnection) || !e.Action.IsProcessing)
            {
                SetNoInternetConnection();

                if (!await WaitForInternetConnection())
                {
                    return;
                }

                SetSendingAction();
            }

            // Only Sent and Failed are final; any other state leaves the current layout and
            // subscriptions in place.
            switch (e.ActionState)
            {
                case ActionState.Sent:
                    HandleActionSent();
                    UnsubscribeFromOutboxEvents();
                    break;
                case ActionState.Failed:
                    HandleActionFailed(e.Action.GetErrorMessage());
                    UnsubscribeFromOutboxEvents();
                    break;
            }
        }

        /// <summary>
        /// Called only after a final state, so no further updates reach this popup once it shows
        /// Sent or Failed.
        /// </summary>
        private void UnsubscribeFromOutboxEvents()
        {
            Outbox<CaptureSiteWalkAction>.Instance.ProgressChanged -= CaptureSiteWalkAction_ProgressChanged;
            Outbox<CaptureSiteWalkAction>.Instance.Changed2 -= CaptureSitewalkAction_Changed;
        }

        /// <summary>
        /// Cancel here goes to the after-failure variant, so listeners receive true.
        /// </summary>
        private void HandleActionFailed(string errorMessage)
        {
            ShowButton = true;
            ShowCancelButton = true;
            IsBusy = false;
            ShowProgressBar = false;

            HeaderLabel = L.T("Failed to send");
            Label = errorMessage;
            ButtonLabel = L.T("Send in background");
            CancelButtonLabel = L.T("Cancel");
            ButtonCommand = new ClickCommand(InvokeSendInBackground);
            CancelCommand = new ClickCommand(InvokeUserCancelledAfterFailure);
        }

        /// <summary>
        /// Leaves a single OK button that raises SendingComplete; no cancel is offered once the
        /// action is sent.
        /// </summary>
        private void HandleActionSent()
        {
            ShowButton = true;
            ShowCancelButton = false;
            IsBusy = false;
            ShowProgressBar = false;

            HeaderLabel = L.T("Sent");
            Label = null;
            ButtonLabel = L.T("OK");
            ButtonCommand = new ClickCommand(InvokeSendingComplete);
            CancelCommand = null;
        }

        /// <summary>
        /// Commits the action again under the shared lock and then raises SendInBackground; the
        /// event is raised even if the view has no other work to do.
        /// </summary>
        private void InvokeSendInBackground()
        {
            lock (OutboxLock)
            {
                Outbox<CaptureSiteWalkAction>.Instance.CommitAction(SitewalkAction);
            }

            SendInBackground?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The flag is set before locking the action, so a preparation still waiting for internet
        /// skips the commit. The action is locked by ObjectGuid through the IOutbox interface, and
        /// false tells listeners that the cancel was not after a failure.
        /// </summary>
        private void InvokeUserCancelled()
        {
            HasUserCancelled = true;
            lock (OutboxLock)
            {
                ((IOutbox)Outbox<CaptureSiteWalkAction>.Instance).LockAction(SitewalkAction.ObjectGuid);
            }
            UserCancelled?.Invoke(this, false);
        }
        /// <summary>
        /// HasUserCancelled is left unchanged here; the action is locked the same way and listeners
        /// receive true.
        /// </summary>
        private void InvokeUserCancelledAfterFailure()
        {
            lock (OutboxLock)
            {
                ((IOutbox)Outbox<CaptureSiteWalkAction>.Instance).LockAction(SitewalkAction.ObjectGuid);
            }
            UserCancelled?.Invoke(this, true);
        }

        private void InvokeSendingComplete()
        {
            SendingComplete?.Invoke(this, EventArgs.Empty);
        }
    }
}
