/*
 * Shows a flat, searchable list of files fetched from GetSoldUnitFilesAsync, each turned into a
 * Files-area row. Loading starts on a background task from the constructor and runs again from the
 * refresh command or a pull-to-refresh. The view model listens to its own PropertyChanged so that
 * the footer count follows SearchedItems, and it removes that handler when disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Common.Utilities;
using Common.Utilities.Sorting;
using Common.ViewModels;
using Field.Service;
using Field.Services;
using Field.ModuleFileStore.Utilities;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
	public class SoldUnitFilesViewModel : ViewModelSearchable<FileStoreListItem>
	{
		private string _FooterText;
		public string FooterText
		{
			get => _FooterText;
			set
			{
				_FooterText = value;
				OnPropertyChanged(nameof(FooterText));
			}
		}

		public SoldUnitFilesViewModel()
		{
			PageTitle = L.T("Files");

			PullToRefreshCommand = new Command(ExecutePullToRefresh);
			RefreshCommand = new ClickCommand(Update);

			PropertyChanged += OnPropertyChanged;

			Task.Run(Update);
		}

		private void ExecutePullToRefresh()
		{
			IsPullingToRefresh = true;
			Update();
		}

		public void Update()
		{
			UpdateStatus(true);
			// The service call and list building run off the calling thread, so Update returns
			// before any data arrives.
			Task.Run(async () =>
			{
				try
				{
					var response = await Field.Services.WS.Field.GetSoldUnitFilesAsync();
					var files = response.Value;

					// Details are refreshed before the rows are built, because From copies Detail
					// at creation.
					files.ForEach(suFile => suFile.UpdateDetail());

					var items = files.Select(file => FileStoreListItem.From(file, APP_FileStoreFolderTypeEnum.Files));

					UngroupedItems = new ObservableCollection<FileStoreListItem>(items);
					NoData = UngroupedItems.Count == 0;
					UpdateNoData(noData: false, noDataText: L.T("No files"), noDataDetail: "");
				}
				catch (Exception ex)
				{
					// On any failure the previous rows are left in place, the no-data state is
					// shown and the error is reported.
					NoData = true;
					UpdateNoData(noData: true);
					CrashReporting.ReportError(ex);
				}
				finally
				{
					// Runs on both success and failure, so the pull indicator always stops.
					IsPullingToRefresh = false;
				}
			});
		}

		protected override bool IncludeItem(string searchString, FileStoreListItem item)
		{
			// Matches the search words against the row's Text and Description.
			return CalbedexUtil.ContainsWords(searchString, item.Text, item.Description);
		}

		private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs p)
		{
			if (p.PropertyName.Equals(nameof(SearchedItems)))
			{
				if (SearchedItems != null)
				{
					// The footer is only updated once a search result exists. For example, a count
					// of 1 gives "1 file", and a count of 3 fills "{0} files".
					FooterText = Language.TranslateNumber(GetItemCount(), "1 file", "{0} files");
				}
			}
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();
			PropertyChanged -= OnPropertyChanged;
		}
	}
}
