/*
 * Runs a search over file store items for one container: the constructor builds a
 * FileSearchViewModel from the folder type, container ID and name, sets up the folder-scope
 * control and toolbar, then focuses the search bar. Each text change sets the query and calls
 * StartSearch at once, while UpdateSearch is debounced by one second through the shared
 * throttleCts. Tapping a result opens the file, pushes a FolderPage, or puts a string result into
 * the search bar. When a pick callback is given, file taps go to that callback instead of opening
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.ModuleFileStore.Utilities;
using Field.ModuleFileStore.ViewModels;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.ModuleFileStore.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FileSearchPage : ExtendedContentPage
	{
		/// <summary>
		/// Swapped out on every text change, and the previous source is cancelled, so only the
		/// newest delay can reach UpdateSearch.
		/// </summary>
		private CancellationTokenSource throttleCts = new CancellationTokenSource();
		private FileSearchViewModel ViewModel;

		/// <summary>
		/// Picker mode depends only on whether the constructor got a callback; the same callback is
		/// handed to FolderPage so picking continues inside folders.
		/// </summary>
		private bool IsFilePickerMode => FilePicked != null;
		private readonly Func<APP_FileStoreFile, bool> FilePicked;

		public static Thickness SegmentedControlPadding => new Thickness(0, FieldUtilities.SegmentedControlHeaderSidePadding / 2, 0, FieldUtilities.SegmentedControlHeaderSidePadding / 2);

		public FileSearchPage(APP_FileStoreFolderTypeEnum folderType, int containerID, string containerName, Func<APP_FileStoreFile, bool> filePicked = null)
		{
			FilePicked = filePicked;

			ViewModel = new FileSearchViewModel(folderType, containerID, containerName);
			this.SetViewModel(ViewModel);

			InitializeComponent();

			Title = L.T("Search in Box");

			ExtendedToolbarItem cancelToolbarItem = new ExtendedToolbarItem
			{
				Text = L.T("Cancel"),
				Order = ToolbarItemOrder.Secondary,
				Command = new ClickCommand(CloseModal)
			};

			SetSegmentedControl();
			SetToolbarItems(cancelToolbarItem);
			SetFocus();
		}

		private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			object data = (SearchListView.SelectedItem as FileStoreListItem)?.Data;
			if (data is APP_FileStoreFile file)
			{
				if (IsFilePickerMode)
				{
					// The callback's result decides whether this page stays open; on false the
					// selection is cleared so the same file can be tapped again and raise
					// ItemSelected.
					bool closePage = FilePicked.Invoke(file);
					if (!closePage)
					{
						SearchListView.SelectedItem = null;
					}

					return;
				}

				// Gallery items are built only for images; other file classes pass null.
				List<GalleryItem> galleryItems = file.GetFileClass() == FileClass.Image ? ViewModel.GetGalleryItems() : null;
				Page filePage = file.GetFilePage(false, galleryItems);
				if (filePage is GalleryPage galleryPage)
				{
					// The handler removes itself, and closing the gallery pops the page pushed
					// just below.
					galleryPage.Closed += FolderPage_Closed;
				}
				await Navigation.PushAsyncFixed(filePage);
			}
			else if (data is APP_FileStoreFolder folder)
			{
				FolderPage folderPage = new FolderPage(folder.FolderType, folder, FilePicked);
				await Navigation.PushAsyncFixed(folderPage);
			}
			else if (data is string stringData)
			{
				FileSearchBar.Text = stringData;
			}
		}

		private void FolderPage_Closed(object sender, EventArgs e)
		{
			((GalleryPage)sender).Closed -= FolderPage_Closed;
			Navigation.PopAsyncFixed(true);
		}

		public async void DropDown_OnTapping(object sender, EventArgs e)
		{
			// Data comes from the tapped view's BindingContext rather than the list selection, so
			// the drop-down acts without selecting the row.
			object data = (sender as BindableObject)?.BindingContext is FileStoreListItem item
				? item.Data : null;
			if (data is APP_FileStoreFile file)
			{
				await FileStoreUtilities.HandleDropDownTap(file, Navigation, false);
			}
			else if (data is APP_FileStoreFolder folder)
			{
				await FileStoreUtilities.HandleDropDownTap(folder, false);
			}
		}

		private async void SetFocus()
		{
			// Called from the constructor, so the focus is delayed by 100 ms to let the page come
			// on screen first.
			await Task.Delay(100);
			FileSearchBar.Focus();
		}

		private void SearchBar_TextChanged(object sender, TextChangedEventArgs args)
		{
			ViewModel.Query = args.NewTextValue;
			ViewModel.StartSearch();

			// Example: typing "abc" quickly cancels the delays started for "a" and "b". Only the
			// delay after "c" completes, so UpdateSearch runs once, one second after the last key.
			// OnlyOnRanToCompletion skips cancelled delays, and the captured context runs the
			// update on the UI thread.
			Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
			Task.Delay(TimeSpan.FromMilliseconds(1000), throttleCts.Token) // Force a 1 second delay
				.ContinueWith(a => ViewModel.UpdateSearch(), // Update search after 1 second delay
					CancellationToken.None,
					TaskContinuationOptions.OnlyOnRanToCompletion,
					TaskScheduler.FromCurrentSynchronizationContext());
		}

		private void FileSearchBar_OnUnfocused(object sender, FocusEventArgs e)
		{
			ViewModel.SaveToSearchHistory();
		}

		private void FileSearchBar_OnSearchButtonPressed(object sender, EventArgs e)
		{
			if (!ViewModel.ValidSearchQuery)
			{
				// The length check itself is ValidSearchQuery; the 3 here only fills the message.
				string message = string.Format(L.T("Your search has to be at least {0} characters long."), 3);
				DisplayAlert(L.T("Search is too short"), message, L.T("OK"));
			}
		}

		private void SetSegmentedControl()
		{
			if (ViewModel.FolderType.IsFileFolder())
			{
				// Option IDs are the enum names, which FolderSegmentedControl_ValueChanged
				// compares to map a choice back to a mode.
				FolderSegmentedControl.Children = new List<SegmentedControlOption>
				{
					new SegmentedControlOption(FileSearchViewModel.FolderMode.ThisFolder.ToString(), $"\"{ViewModel.ContainerName}\""),
					new SegmentedControlOption(FileSearchViewModel.FolderMode.AllFolders.ToString(), L.T("All folders"))
				};
				FolderSegmentedControl.SelectedOptionID = ViewModel.Mode.ToString();
				FolderSegmentedControl.ValueChanged += FolderSegmentedControl_ValueChanged;
			}
			else
			{
				FolderSegmentedControl.IsVisible = false;
				// The row height is zeroed as well, so the hidden control leaves no empty gap.
				FolderSegmentedControlRowDefinition.Height = 0;
			}
		}

		private void FolderSegmentedControl_ValueChanged(object sender, EventArgs e)
		{
			string selectedOption = FolderSegmentedControl.SelectedOptionID;
			string thisFolderString = FileSearchViewModel.FolderMode.ThisFolder.ToString();
			string allFoldersString = FileSearchViewModel.FolderMode.AllFolders.ToString();

			if (selectedOption == thisFolderString)
			{
				ViewModel.Mode = FileSearchViewModel.FolderMode.ThisFolder;
			}
			else if (selectedOption == allFoldersString)
			{
				ViewModel.Mode = FileSearchViewModel.FolderMode.AllFolders;
			}

			// A scope change refreshes immediately, without the one-second throttle.
			ViewModel.StartSearch();
			ViewModel.UpdateSearch();
		}

		private void CloseModal()
		{
			Navigation.PopModalAsyncFixed(true);
		}

		/// <summary>
		/// Clearing the selection when returning from a pushed page lets the same item be tapped
		/// again.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Deselect selectedItem
			SearchListView.SelectedItem = null;
		}
	}
}
