/*
 * Runs the popup that downloads BIM model data for the selected building, with status, progress
 * and retry handling. The constructor subscribes to application state changes, so a sleep during
 * the download can be mentioned in the failure message; DisposeViewModel removes that
 * subscription. Start optionally fetches and caches rooms first, then calls Loader.Download with a
 * success callback, ShowRetryMessage as the failure callback, and a progress reporter. Stop,
 * failures and the retry screen all go through Abort, which resets busy and progress and asks
 * Loader to abort by building ID.
 */
using Field.Caching;
using Field.Models;
using Field.Services;
using System;
using Xamarin.Forms;

using Common;
using Common.BimEngine;
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using static Common.BimEngine.Loader;

namespace Field.ViewModels.Popups
{
	class ModelDownloadViewModel : ActivityPopupViewModelBase
	{
		public BimSelection Selection { get; set; }
		/// <summary>
		/// Set by OnStateChanged when the app enters Sleep and cleared only in Retry, so it covers
		/// everything since the last retry.
		/// </summary>
		bool SleptDuringDownloading { get; set; }

		public ModelDownloadViewModel(BimSelection selection)
		{
			Selection = selection;
			HeaderLabel = Selection.Building.Name;
			ShowProgress = false;

			ExtendedApplication app = Xamarin.Forms.Application.Current as ExtendedApplication;
			// Must be paired with the unsubscribe in DisposeViewModel, or the application keeps
			// calling this view model.
			app.StateChanged += OnStateChanged;
		}

		private void OnStateChanged(object sender, AppState e)
		{
			if (e == AppState.Sleep)
			{
				SleptDuringDownloading = true;
			}

		}

		public async override void Start()
		{
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				ShowRetryMessage("Please make sure that you are not in flight mode and that you have an internet connection.");
			}

			Progress<BimDownloadProgress> progress;
			// The site ID is passed to Loader.Download below, so without a site the popup aborts,
			// reports cache diagnostics and returns before any download starts.
			if (ProjectCache.Instance.Bim.Site == null)
			{
				ShowErrorMessage();

				Abort();

				BimCache bim = ProjectCache.Instance.Bim;
				CrashReporting.ReportError(new NullReferenceException("Null exception in ModelDownloadViewModel."), new string[]
				{
					"Bim.Site == null: " + (bim.Site == null),
					"Bim.Buildings.Count: " + (bim.Buildings?.Count ?? 0),
					"Bim.HasDrawings: " + (bim.HasDrawings == true),
					"Bim.DataLoaded: " + bim.DataLoaded,
					"Bim.IsDisposed: " + bim.IsDisposed,
					"Bim.UpdateFailed: " + ((ICache)bim).UpdateFailed
				});

				return;
			}

			else
			{
				HeaderLabel = Selection.Building.Name;
				ShowButton = false;
				Failed = false;

				ButtonLabel = L.T(ETranslationTag.Cancel);

				Label = L.T(ETranslationTag.Downloading) + "...";
				IsBusy = true;

				// Download rooms in beginning if Tango, before other bim data
				// No rooms in structure levels
				if (UserCache.Instance.ProjectItemCache.CurrentProject.HasTango && Selection.Building.ConstructionType != BIMProxy.BuildingConstructionTypeEnum.StructureLevels)
				{
					try
					{
						await ProjectCache.Instance.Bim.GetBuildingData(Selection.BuildingBaseID).GetRooms();
						await ProjectCache.Instance.Bim.SaveBuildingsToCache();
					}
					catch (Exception)
					{
						ShowErrorMessage(L.T("Rooms could not be downloaded."));
						Abort();
						return;
					}
				}

				progress = new Progress<BimDownloadProgress>(report =>
				{
					int done = report.DoneMB;
					int total = report.TotalMB;
					// The label counts one MB ahead of what has finished, capped at total: done 3
					// and total 10 shows "4 of 10 MB", while done 9 and total 10 reaches 10 and
					// switches to the preparing text.
					int switchedDone = Math.Min(total, done + 1);
					if (switchedDone < total)
					{
						Label = L.T(ETranslationTag.Downloading) + "... " + string.Format(L.T("{0} of {1}") + " MB", switchedDone, total);
					}
					else
					{
						Label = L.T(ETranslationTag.Preparing_properties) + "... ";
					}
					ShowProgress = true;

					// The bar uses the real done value, so the example above draws 0.3 even though
					// the label says 4.
					SetProgress((double)done / total);
				});
			}
			var t = UserCache.Instance.ProjectItemCache.CurrentProject.BimTag;
			// On success the callback clears busy and dispatches the succeeded event; any failure
			// message goes to ShowRetryMessage.
			Loader.Download(
				WS.Bim, ProjectCache.Instance.Bim.Site.ID, Selection.BuildingBaseID, false, true, () =>
				{
					IsBusy = false;
					DispatchSucceededEvent();
				}, ShowRetryMessage, progress, WS.BimSlowCall,
				Utilities.BimUtilities.ElementFilterManager);
		}

		public override void Stop()
		{
			Abort();
		}

		private void Abort()
		{
			IsBusy = false;
			ShowProgress = false;
			Loader.RequestAbort(Selection.BuildingBaseID);
		}

		void ShowRetryMessage(string message)
		{
			// Abort and the UI-bound properties are run on the main thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				Abort();

				IsBusy = false;
				ShowProgress = false;
				Failed = true;
				ShowButton = true;
				ShowCancelButton = true;

				string header, description;
				// Connectivity is checked again when the failure happens, and a missing connection
				// replaces the loader's message.
				if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
				{
					// Connection error
					header = L.T(ETranslationTag.No_connection);
					description = L.T("flight_mode_internet_connection", "Please make sure that you are not in flight mode and that you have an internet connection.");
				}
				else
				{
					header = L.T(ETranslationTag.Download_failed);
					// A sleep since the last retry replaces the loader's message with advice to
					// keep the device awake.
					description = SleptDuringDownloading ?
						L.T("Please ensure that your device is unlocked and that the app is not minimized during downloading.") : message;
				}

				ButtonLabel = L.T(ETranslationTag.Retry);
				CancelButtonLabel = L.T(ETranslationTag.Cancel);
				HeaderLabel = header ?? L.T(ETranslationTag.Error);
				Label = description;
			});
		}

		/// <summary>
		/// The popup's success action restarts the download through Retry.
		/// </summary>
		protected override void WillSucceed()
		{
			base.WillSucceed();
			Retry();
		}

		void Retry()
		{
			// Cleared so the sleep advice only appears if the app sleeps again during the new
			// attempt.
			SleptDuringDownloading = false;
			Start();
		}

		protected override void DisposeViewModel()
		{
			ExtendedApplication app = Xamarin.Forms.Application.Current as ExtendedApplication;
			app.StateChanged -= OnStateChanged;

			base.DisposeViewModel();
		}
	}
}
