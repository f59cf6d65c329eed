/*
 * Decides whether the free-viewer 3D model for the current Selection can be shown. If it cannot,
 * it walks the user through downloading it and reports each outcome through the public event
 * fields. Start first asks the loader whether the model is ready; if so, ModelReady fires,
 * otherwise a main-thread alert either offers the download or says the device is offline.
 * Accepting the download runs UpdateFreeViewerModel, which pushes a progress popup onto Page; the
 * popup's Closed and Succeeded handlers remove it and raise DownloadClosed or DownloadSucceeded.
 * The download path reads both Selection and Page, so the caller sets them first.
 */
using System;
using System.Threading;
using Common.BimEngine;
using Common.DependencyServices;
using Common.Extensions;
using Common.Managers;
using Common.Services;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.DependencyServices;
using Field.Models;
using Field.Services;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Field.Utilities
{
	internal class FreeViewerHandler
	{
		public BimSelection Selection { get; set; }

		public Page Page { get; set; }

		public EventHandler DownloadAlertAppearing;
		public EventHandler DownloadClosed;
		public EventHandler DownloadSucceeded;
		public EventHandler DownloadDeclined;

		public EventHandler ModelReady;
		public EventHandler WillUpdateModel;
		public EventHandler ModelUpdateAvailable;

		private CancellationTokenSource _updateAvailableCancellationToken;

		public void Start(bool missing3DFilesInRenderer = false)
		{
			// UpdateAvailable is handed to the loader as a callback, and the loader decides when
			// to call it; when called, it raises ModelUpdateAvailable.
			if (FreeViewerDataReady(UpdateAvailable))
			{
				ModelReady?.Invoke(this, EventArgs.Empty);
			}
			else if (Selection == null)
			{
				// With no selection there is no model to download, so no download is offered; this
				// counts as declining, as the offline alert's OK does.
				Device.BeginInvokeOnMainThread(() => DownloadDeclined?.Invoke(this, EventArgs.Empty));
			}
			else
			{
				// This is raised at once, before the alert is posted to the main thread, so
				// listeners hear of it ahead of any alert button.
				DownloadAlertAppearing?.Invoke(this, EventArgs.Empty);
				Device.BeginInvokeOnMainThread(() =>
				{
					if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
					{
						// missing3DFilesInRenderer only changes the wording, adding that an
						// unknown error forces a fresh download; the buttons and events stay the
						// same.
						var message = missing3DFilesInRenderer
							? L.T("An unknown error was encountered and the 3D model needs to be downloaded again.\n\nYou must be online to download the model.")
							: L.T("You must be online to download the model.");

						DependencyServiceFactory.AppUtils.DisplayAlert(
							L.T("No connection"),
							message,
							new AlertButton(L.T("OK"),
								AlertButton.Type.Recommended,
								() =>
								{
									DownloadDeclined?.Invoke(this, EventArgs.Empty);
								})
						);
					}
					else
					{
						var message = missing3DFilesInRenderer
							? L.T("An unknown error was encountered and the 3D model needs to be downloaded again.\n\nLarge amounts of data will be downloaded, and it is recommended to use Wi-Fi during the data transfer.")
							: L.T("offline_mode_warning", "Large amounts of data will be downloaded, and it is recommended to use Wi-Fi during the data transfer.");

						// Download calls UpdateFreeViewerModel directly, which posts to the main
						// thread again; Cancel raises DownloadDeclined, the same event as the
						// offline alert's OK.
						DependencyServiceFactory.AppUtils.DisplayAlert(
							L.T("Download model"),
							message,
							new AlertButton(L.T("Cancel"),
								AlertButton.Type.Reject,
								() =>
								{
									DownloadDeclined?.Invoke(this, EventArgs.Empty);
								}),
							new AlertButton(L.T("Download"),
								AlertButton.Type.Recommended,
								UpdateFreeViewerModel)
						);
					}
				});
			}
		}

		private void UpdateAvailable()
		{
			ModelUpdateAvailable?.Invoke(this, EventArgs.Empty);
		}

		// Returns TRUE if ready, FALSE if not
		private bool FreeViewerDataReady(Action updateAvailable = null)
		{
			// Each call cancels the token source handed to the previous Loader.IsReady call and
			// makes a fresh one, so only the latest check holds an uncancelled token.
			_updateAvailableCancellationToken?.Cancel();
			_updateAvailableCancellationToken = new CancellationTokenSource();

			// With no selection there is nothing to load.
			if (Selection == null)
			{
				return false;
			}

			var buildingBaseID = Selection.BuildingBaseID;
			var tag = UserCache.Instance.ProjectItemCache.CurrentProject.BimTag;

			return Loader.IsReady(WS.Bim, buildingBaseID, tag, _updateAvailableCancellationToken, updateAvailable, BimUtilities.ElementFilterManager);
		}

		public void UpdateFreeViewerModel()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				WillUpdateModel?.Invoke(this, EventArgs.Empty);

				// A new view model and popup are built on every call; the two handlers attached
				// here are detached again in CloseModelDownload.
				var vm = new ModelDownloadViewModel(Selection);
				var popup = new ActivityPopupPage(vm, true);
				popup.Closed += ModelDownload_Closed;
				popup.Succeeded += ModelDownload_Succeeded;
				Page.Navigation.PushPopupAsyncFixed(popup, true);
			});
		}

		private void CloseModelDownload(ActivityPopupPage page)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Handlers are detached before the pop, so this popup cannot report into the
				// handler again once it is removed.
				page.Closed -= ModelDownload_Closed;
				page.Succeeded -= ModelDownload_Succeeded;
				Page.Navigation.PopAllPopupAsyncFixed(true);
			});
		}

		private void ModelDownload_Closed(object sender, ActivityPopupViewModelBase.ClosedEvent args)
		{
			// A Hidden close returns early, leaving the download, the handlers and the popup as
			// they are; only other close kinds abort the load and tear the popup down.
			if (args == ActivityPopupViewModelBase.ClosedEvent.Hidden)
			{
				return;
			}

			if (Selection != null)
			{
				// Without a selection there is no building ID to abort, so only the popup is
				// removed.
				Loader.RequestAbort(Selection.BuildingBaseID);
			}
			CloseModelDownload(sender as ActivityPopupPage);

			DownloadClosed?.Invoke(this, EventArgs.Empty);
		}

		private void ModelDownload_Succeeded(object sender, EventArgs e)
		{
			CloseModelDownload(sender as ActivityPopupPage);
			// DownloadSucceeded is raised right away, while the popup's removal is still queued on
			// the main thread.
			DownloadSucceeded?.Invoke(this, EventArgs.Empty);
		}
	}
}
