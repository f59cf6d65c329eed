/*
 * Browses a file store hierarchy: each FolderPage binds one folder view model picked by its
 * constructor, and builds its toolbar from that view model's flags. Selecting a row either pushes
 * a child FolderPage for a folder, list, set or filter, or opens a page for the file. Each child
 * page is hooked through Popped, so the parent refreshes when the child returns and then unhooks
 * the handler. When a filePicked callback is given, the page works as a picker: the callback is
 * passed to every child page and to search, the add and offline buttons are hidden, and an
 * accepted file closes the modal. The title button replaces the page with the root of another
 * store section.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Common.ViewModels;
using Common.Extensions;
using Xamarin.Forms.Xaml;
using Common.Utilities;
using System.Threading.Tasks;
using Common.Caching;
using Common.Resources;
using System.Linq;
using Common.Controls;
using Common.Views;
using Field.Service;
using Field.Views;
using Field.ModuleFileStore.Utilities;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Caching;
using MR.Gestures;
using Common.DependencyServices;

namespace Field.ModuleFileStore.Views
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class FolderPage : ExtendedContentPage
	{
		/// <summary>
		/// Set by every constructor before any toolbar or UI setup; all handlers read folder state,
		/// search and refreshes through it.
		/// </summary>
		private FolderViewModelBase ViewModel;
		/// <summary>
		/// Picker mode is derived from the callback. The callback returns true to accept a file,
		/// which closes the modal, or false to keep browsing.
		/// </summary>
		private bool IsFilePickerMode => FilePicked != null;
		private readonly Func<APP_FileStoreFile, bool> FilePicked;
		/// <summary>
		/// Read by SetupToolbarItems. Only the enum constructor sets it, to true when a folderID is
		/// given on iOS.
		/// </summary>
		public bool ShowCloseButton;

		/// <summary>
		/// For the three folder types, the view model comes from folderID and folder, and the title
		/// button appears only at the root. The list and set overviews always show it, and any
		/// other enum value throws.
		/// </summary>
		public FolderPage(APP_FileStoreFolderTypeEnum type, APP_FileStoreFolder folder = null, Func<APP_FileStoreFile, bool> filePicked = null, int? folderID = null)
		{
			FilePicked = filePicked;
			ShowCloseButton = folderID != null && Device.RuntimePlatform == Device.iOS;
			bool showTitleButton = true;
			switch (type)
			{
				case APP_FileStoreFolderTypeEnum.Files:
				case APP_FileStoreFolderTypeEnum.PublishedFiles:
				case APP_FileStoreFolderTypeEnum.SharedFiles:
					ViewModel = new FolderViewModel(type, folderID, folder);
					showTitleButton = ViewModel.IsRoot;
					break;
				case APP_FileStoreFolderTypeEnum.DistributionList:
					ViewModel = new DistributionListsFolderViewModel();
					break;
				case APP_FileStoreFolderTypeEnum.VersionSet:
					ViewModel = new VersionSetsFolderViewModel();
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(type));
			}
			SetupUI(ViewModel, showTitleButton);
		}

		/// <summary>
		/// Opens one distribution list. Unlike the enum constructor, it skips SetupUI, so it starts
		/// no Update call here and sets no title command.
		/// </summary>
		public FolderPage(APP_DistributionList list, Func<APP_FileStoreFile, bool> filePicked = null)
		{
			FilePicked = filePicked;
			ViewModel = new DistributionListFolderViewModel(list);
			this.BindingContext = ViewModel;
			this.InitializeComponent();
			this.SetupToolbarItems();
		}

		/// <summary>
		/// Same pattern as the distribution list constructor, for one version set.
		/// </summary>
		public FolderPage(APP_VersionSet versionSet, Func<APP_FileStoreFile, bool> filePicked = null)
		{
			FilePicked = filePicked;
			ViewModel = new VersionSetFolderViewModel(versionSet);
			this.BindingContext = ViewModel;
			this.InitializeComponent();
			this.SetupToolbarItems();
		}

		/// <summary>
		/// Used for custom filter and offline view models, which the caller builds; filePicked
		/// carries picker mode into the new page.
		/// </summary>
		private FolderPage(FolderViewModelBase viewModel, bool showTitleButton, Func<APP_FileStoreFile, bool> filePicked = null)
		{
			FilePicked = filePicked;
			ViewModel = viewModel;
			SetupUI(viewModel, showTitleButton);
		}

		private void SetupUI(FolderViewModelBase viewModel, bool showTitleButton = false)
		{
			this.SetViewModel(viewModel);
			// The first Update runs on a thread-pool task started before InitializeComponent, so
			// loading overlaps page construction. The continuation runs only on fault and reports
			// the exception.
			var updateTask = Task.Run(() =>
			{
				ViewModel.Update(true);
			}).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);

			InitializeComponent();

			// Only root pages get the back title and the tappable toolbar title that opens the
			// section switcher.
			if (showTitleButton)
			{
				Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, L.T(nameof(Loc.Back)));
				this.SetToolbarTitleCommand(new ClickCommand(ToolbarTitleClicked));
			}

			SetupToolbarItems();
		}

		/// <summary>
		/// Builds the list from scratch on each call, so it is run again after offline toggles and
		/// drop-down actions to refresh the offline label. Both close buttons can appear together.
		/// </summary>
		private void SetupToolbarItems()
		{
			List<ExtendedToolbarItem> items = new List<ExtendedToolbarItem>();

			if(IsFilePickerMode)
				items.Add(ToolbarExtensions.CreateCloseButton(new ClickCommand(() => { Navigation.PopModalAsyncFixed(true); }), true, false));

			if (ShowCloseButton)
			{
				items.Add(ToolbarExtensions.CreateCloseButton(
					new ClickCommand(() => { Navigation.PopModalAsyncFixed(true); }),
					showOnLeft: false, isGeneral: true));
			}

			if (ViewModel.ShowAddFilesButton && !IsFilePickerMode)
			{
				items.Add(new ExtendedToolbarItem()
				{
					Icon = "Plus.png",
					Priority = 1,
					Order = ToolbarItemOrder.Primary,
					Command = new ClickCommand(AddButton_OnClicked)
				});
			}
			// The label reflects IsSelectedForOffline at build time, so this method must run again
			// after ToggleOffline.
			if (ViewModel.ShowOfflineButton && !IsFilePickerMode)
			{
				items.Add(new ExtendedToolbarItem()
				{
					Text = ViewModel.IsSelectedForOffline ? L.T("Remove from device") : L.T("Make available offline"),
					Icon = "CloudDownload.png",
					Order = ToolbarItemOrder.Secondary,
					Command = new ClickCommand(OfflineButton_OnClicked)
				});
			}

			SetToolbarItems(items);
		}

		private void SearchTextChanged(object sender, TextChangedEventArgs args)
		{
			// Every text change is forwarded; how the search is done is up to the view model.
			ViewModel.PerformSearch(args.NewTextValue);
		}

		private void SearchButtonPressed(object sender, EventArgs e)
		{
			(sender as Xamarin.Forms.SearchBar).Unfocus();
		}

		/// <summary>
		/// Dispatches on the type of the row's Data; anything not matched below is ignored.
		/// </summary>
		async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// A null or foreign selection returns early, so setting SelectedItem to null below
			// does not act on a row again.
			if (!(FolderListView.SelectedItem is FileStoreListItem listItem))
				return;

			object item = listItem.Data;
			switch (item)
			{
				case APP_FileStoreFolder folder:
					OpenFolder(folder);
					break;
				case APP_DistributionList list:
					OpenDistributionList(list);
					break;
				case APP_VersionSet versionset:
					OpenVersionSet(versionset);
					break;
				case APP_FileStoreFile file:
					if (IsFilePickerMode)
					{
						// A rejected file clears the selection so the same row can be tapped
						// again.
						if (FilePicked(file))
							await Navigation.PopModalAsyncFixed(true);
						else
							FolderListView.SelectedItem = null;
						return;
					}
					// Only pictures get the folder's gallery items as related items; other files
					// open alone.
					var galleryItems = file.GetFileClass() == FileClass.Picture ?
							ViewModel.GalleryItems :
							null;
					var page = FileStoreUtilities.GetFilePage(file, relatedGalleryItems: galleryItems);
					// A closed gallery pops itself through FolderPage_Closed; a drawing page
					// refreshes this folder on each update and unhooks both handlers when popped.
					if (page is GalleryPage gallery)
						gallery.Closed += FolderPage_Closed;
					if (page is DrawingPage drawPage)
					{
						drawPage.Popped += DrawingPage_Popped;
						drawPage.DrawingUpdated += DrawingPage_DrawingUpdated;
					}

					await Navigation.PushAsyncFixed(page);
					break;
				case string str:
					// This string marks the custom filter entry and opens the filter view with no
					// filter.
					if (str == "CUSTOMFILTERFOLDER")
						OpenCustomFilterFolder();
					break;
				case APP_FileStoreCustomFilter filter:
					OpenCustomFilterFolder(filter);
					break;
			}
		}

		private void DrawingPage_DrawingUpdated(object sender, EventArgs e)
		{
			ViewModel.Update(true);
		}

		private void DrawingPage_Popped(object sender, EventArgs e)
		{
			if (!(sender is DrawingPage drawPage))
				return;
			// Detaches both handlers so the popped drawing page keeps no reference back to this
			// page.
			drawPage.Popped -= DrawingPage_Popped;
			drawPage.DrawingUpdated -= DrawingPage_DrawingUpdated;
		}

		/// <summary>
		/// Detaches first so the handler runs once, then pops the top page of this stack.
		/// </summary>
		private void FolderPage_Closed(object sender, EventArgs e)
		{
			(sender as GalleryPage).Closed -= FolderPage_Closed;
			Navigation.PopAsyncFixed(true);
		}

		private void OpenFolder(APP_FileStoreFolder folder)
		{
			// Child pages inherit FilePicked so picker mode carries on at every depth; Popped
			// refreshes this folder when the child returns.
			var nextPage = new FolderPage(folder.FolderType, folder, FilePicked);
			nextPage.Popped += SubFolderPage_Popped;
			this.Navigation.PushAsyncFixed(nextPage);
		}

		private void OpenDistributionList(APP_DistributionList list)
		{
			var nextPage = new FolderPage(list, FilePicked);
			nextPage.Popped += SubFolderPage_Popped;
			this.Navigation.PushAsyncFixed(nextPage);
		}

		private void OpenVersionSet(APP_VersionSet versionSet)
		{
			var nextPage = new FolderPage(versionSet, FilePicked);
			nextPage.Popped += SubFolderPage_Popped;
			this.Navigation.PushAsyncFixed(nextPage);
		}

		private void OpenCustomFilterFolder(APP_FileStoreCustomFilter filter = null)
		{
			// The filter view keeps the current folder type and is created without a title button.
			var model = new CustomFilterFolderViewModel(ViewModel.FolderType, filter);
			var nextPage = new FolderPage(model, false, FilePicked);
			nextPage.Popped += SubFolderPage_Popped;
			this.Navigation.PushAsyncFixed(nextPage);
		}

		/// <summary>
		/// Detaches first so each child triggers one refresh, then reloads with the same argument
		/// as the first load.
		/// </summary>
		private void SubFolderPage_Popped(object sender, EventArgs e)
		{
			(sender as FolderPage).Popped -= SubFolderPage_Popped;

			ViewModel.Update(true);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Clearing the selection lets the row that opened a child be chosen again on return;
			// UpdateStatus runs on every appearance.
			FolderListView.SelectedItem = null;
			ViewModel.UpdateStatus();
		}

		public async void DropDown_OnTapping(object sender, object selectedItem)
		{
			// Casts directly, so selectedItem must be a FileStoreListItem. Other Data types do
			// nothing, but the toolbar is still rebuilt afterwards so the offline label matches
			// the view model.
			object item = ((FileStoreListItem)selectedItem).Data;

			switch (item)
			{
				case APP_FileStoreFile file:
					await FileStoreUtilities.HandleDropDownTap(file, this.Navigation, IsFilePickerMode);
					break;
				case APP_FileStoreFolder folder:
					await FileStoreUtilities.HandleDropDownTap(folder, IsFilePickerMode);
					break;
			}

			SetupToolbarItems();
		}

		private void AddButton_OnClicked()
		{
			// Logged before the CanAddFile check, so refused attempts are tracked too.
			Analytics.TrackEvent("File", "Upload", "FolderPage");

			if (!ViewModel.CanAddFile())
				return;

			DependencyServiceFactory.Document.ShowDocumentPicker(async (url) =>
			{
				// The picked document URL and ContainerID go to an upload page shown modally in
				// its own navigation page; when it pops, the folder refreshes with Update(false).
				var page = new UploadFilePage(url, ViewModel.ContainerID);
				page.Popped += UploadPage_Popped;
				await this.Navigation.PushModalAsync(new ExtendedNavigationPage(page));
			});
		}

		private void UploadPage_Popped(object sender, EventArgs e)
		{
			(sender as UploadFilePage).Popped -= UploadPage_Popped;
			ViewModel.Update(false);
		}

		private void OfflineButton_OnClicked()
		{
			// Blocked while a parent folder holds the offline selection; otherwise toggles it,
			// fires the offline manager and rebuilds the toolbar so the label flips.
			if (!ViewModel.ChangeOfflineStatusEnabled)
			{
				DisplayAlert(L.T("Cannot remove this folder"), L.T("A parent folder has been selected for offline and you have to remove that folder first."), L.T("OK"));
				return;
			}

			ViewModel.ToggleOffline();
			FileOfflineManager.Instance.Fire(false);
			SetupToolbarItems();
		}

		private async void ToolbarTitleClicked()
		{
			// Does nothing without a current project.
			ProjectItem currentProject = Field.Caching.UserCache.Instance.ProjectItemCache.CurrentProject;
			if (currentProject == null)
				return;

			List<ActionSheetItem> items = new List<ActionSheetItem>();
			ActionSheetItem filesItem = new ActionSheetItem(L.T("Files"), ImageSource.FromFile("FolderSelected.png"));
			ActionSheetItem publishedFilesItem = new ActionSheetItem(L.T("Published files"), ImageSource.FromFile("FileStorePublishedFiles.png"));
			ActionSheetItem sharedFilesItem = new ActionSheetItem(L.T("Shared files"), ImageSource.FromFile("FileStoreSharedFiles.png"));
			ActionSheetItem distributionListsItem = new ActionSheetItem(L.T("Distribution lists"), ImageSource.FromFile("FileStoreDistributionList.png"));
			ActionSheetItem versionSetsItem = new ActionSheetItem(L.T("Version sets"), ImageSource.FromFile("FileStoreVersionSet.png"));
			ActionSheetItem offlineFiles = new ActionSheetItem(L.T("Offline files"), ImageSource.FromFile(Device.RuntimePlatform == Device.iOS ? "CloudDownloadSelected.png" : "CloudDownload.png"));

			// Only sections the project enables are listed, and offline files are always offered;
			// shared files are listed before published files here.
			if (currentProject.FilesEnabled)
				items.Add(filesItem);
			if (currentProject.SharedFilesEnabled)
				items.Add(sharedFilesItem);
			if (currentProject.PublishedFilesEnabled)
				items.Add(publishedFilesItem);
			if (currentProject.VersionSetsEnabled)
				items.Add(versionSetsItem);
			if (currentProject.DistributionListsEnabled)
				items.Add(distributionListsItem);

			items.Add(offlineFiles);

			ActionSheetItem selectedItem = await ActionSheet.Show(items);
			FolderPage selectedPage = null;
			// Matches by reference against the items built above. A result matching none leaves
			// selectedPage null and nothing changes; otherwise this page is replaced rather than
			// pushed, so the stack depth stays the same.
			if (selectedItem == distributionListsItem)
				selectedPage = new FolderPage(APP_FileStoreFolderTypeEnum.DistributionList, filePicked: FilePicked);
			else if (selectedItem == filesItem)
				selectedPage = new FolderPage(APP_FileStoreFolderTypeEnum.Files, filePicked: FilePicked);
			else if (selectedItem == publishedFilesItem)
				selectedPage = new FolderPage(APP_FileStoreFolderTypeEnum.PublishedFiles, filePicked: FilePicked);
			else if (selectedItem == sharedFilesItem)
				selectedPage = new FolderPage(APP_FileStoreFolderTypeEnum.SharedFiles, filePicked: FilePicked);
			else if (selectedItem == versionSetsItem)
				selectedPage = new FolderPage(APP_FileStoreFolderTypeEnum.VersionSet, filePicked: FilePicked);
			else if (selectedItem == offlineFiles)
				selectedPage = new FolderPage(new OfflineFolderViewModel(), true, filePicked: FilePicked);

			if (selectedPage != null)
				this.Navigation.ReplacePage(this, selectedPage);
		}

		private void SearchOnFocused(object sender, FocusEventArgs e)
		{
			// With remote search, the bar refuses focus and a tap on its container opens a
			// separate search page instead.
			if (ViewModel.UseLocalSearch)
				return;

			this.FileSearchBar.Unfocus();
		}

		private void SearchContainerTapped(object sender, TapEventArgs e)
		{
			if (ViewModel.UseLocalSearch)
				return;
			
			// A null ContainerID becomes 0. In picker mode the pick goes through Search_FilePicked
			// so that accepting a file can close both modals.
			var page = new FileSearchPage(ViewModel.FolderType, ViewModel.ContainerID ?? 0, ViewModel.ContainerName, IsFilePickerMode ? Search_FilePicked : (Func<APP_FileStoreFile, bool>)null);
			this.Navigation.PushModalAsyncFixed(new FileSearchNavigationPage(page), true, false);
		}

		private bool Search_FilePicked(APP_FileStoreFile file)
		{
			if (!FilePicked(file))
				return false;

			// Pops twice: first the search modal, then the picker modal under it.
			this.Navigation.PopModalAsyncFixed(true);
			this.Navigation.PopModalAsyncFixed(true);
			return true;
		}

		public override string ToString()
		{
			// Appends the view model's Description to the default type name.
			return base.ToString() + " " + ViewModel.Description;
		}

		protected override void DisposePage()
		{
			// The null-conditional call skips disposal when StatusBar is null.
			StatusBar?.Dispose();
		}
	}
}
