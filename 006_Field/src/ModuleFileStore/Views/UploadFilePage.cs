/*
 * A form page for uploading a local file. It shows the file's name and type, the current project
 * and the destination folder. The type is chosen from an action sheet and the folder from a tree
 * popup. On accept, the page checks the name and internet access, uploads under a loading popup,
 * and then either refreshes the destination folder's file cache and closes the modal, or shows the
 * error.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Common.Controls;
using Common.Controls.Form;
using Common.Utilities;
using Common.Extensions;
using Common.DependencyServices;
using Common.Views;
using Common.Views.Popups;
using static Common.Utilities.CalbedexUtil;
using Field.Service;
using Field.Caching;
using Field.ModuleFileStore.ViewModels;

namespace Field.ModuleFileStore.Views
{
	internal class UploadFilePage : TablePage
	{
		UploadFileViewModel ViewModel;

		public UploadFilePage (string filePath, int? folderID = null)
		{
			ViewModel = new UploadFileViewModel (filePath, folderID);
			BindingContext = ViewModel;
			AddOKCancelButtons (L.T ("Upload"));
			// The Upload button's enabled state follows the view model's UploadEnabled property.
			AcceptButton.SetBinding (ExtendedToolbarItem.IsEnabledProperty, "UploadEnabled");
			// DataReady rebuilds the form rows, so they pick up values the view model provides
			// later.
			ViewModel.DataReady += ViewModel_DataReady;
		}

		void ViewModel_DataReady (object sender, EventArgs e)
		{
			SetListItems ();
		}

		protected override List<FormSection> GetListItems ()
		{
			var items = new List<FormSection> ();

			// The Type row reads CanChangeAssetType when the rows are built: without it, the row
			// has no tap handler and no disclosure arrow, until the next SetListItems.
			items.Add (new FormSection () {
				Title = L.T ("File"),
				Children = new List<FormEntry> () {
					new NavigateFormEntry (ViewModel, "FileName") {
						Label = L.T ("Name"),
						CellAccessory = AccessoryType.None
					},
					new NavigateFormEntry (ViewModel, "AssetTypeName") {
						Label = L.T ("Type"),
						Clicked = ViewModel.CanChangeAssetType ? ChangeAssetType : (Action) null,
						CellAccessory = ViewModel.CanChangeAssetType ? AccessoryType.DisclosureIndicator : AccessoryType.None
					}
				}
			});

			items.Add (new FormSection () {
				Title = L.T ("Destination"),
				Children = new List<FormEntry> () {
					new NavigateFormEntry () {
						Label = L.T ("Project"),
						Value = UserCache.Instance.ProjectItemCache.ProjectNameWithEndPoint,
						CellAccessory = AccessoryType.None
					},
					new NavigateFormEntry (ViewModel, "FolderName") {
						Label = L.T ("Folder"),
						Clicked = ChangeFolder
					}
				}
			});

			return items;
		}


		async void ChangeAssetType ()
		{
			if (!ViewModel.CanChangeAssetType)
				return;

			const string keyCancel = "Cancel";
			var cancel = L.T (keyCancel);

			// Keys are the translated type names, so the button text the user picks maps back to
			// its asset type; ToDictionary requires these names to be distinct.
			var buttons = ViewModel.ValidAssetTypes.ToDictionary (x => ViewModel.ConvertAndTranslateAssetType (x));

			var result = await DisplayActionSheet (L.T ("File type"), cancel, null, buttons.Keys.ToArray ());

			// A dismissed sheet (null) or Cancel leaves the asset type unchanged.
			if (result != null && result != cancel)
				ViewModel.AssetType = buttons [result];
		}

		void ChangeFolder ()
		{
			var nodes = ViewModel.GetFolderNodes (null);

			var page = new SelectItemTreePage (L.T ("Select"), nodes, new SelectItemTreePageConfiguration { PresentationStyle = PresentationStyle.Popup });
			page.ItemsSelected += SelectItemTreePage_ItemsSelected;
			// The Popped handler detaches both handlers once the popup closes.
			page.Popped += SelectItemTreePage_Popped;
			Navigation.PushPopupAsyncFixed (page);
		}

		void SelectItemTreePage_ItemsSelected (object sender, List<Common.Models.ExtendedTreeNode> nodes)
		{
			var folder = (APP_FileStoreFolder) nodes?.FirstOrDefault ()?.DataObject;

			// If the selection has no node or no data object, the popup stays open and the folder
			// is unchanged.
			if (folder != null) {
				ViewModel.FolderID = folder.ID;
				Navigation.PopPopupAsyncFixed ();
			}
		}

		void SelectItemTreePage_Popped (object sender, EventArgs e)
		{
			var page = (SelectItemTreePage) sender;
			page.ItemsSelected -= SelectItemTreePage_ItemsSelected;
			page.Popped -= SelectItemTreePage_Popped;
		}

		protected override async void AcceptHandler ()
		{
			base.AcceptHandler ();

			if (string.IsNullOrWhiteSpace (ViewModel.FileName)) {
				await DisplayAlert (L.T ("File name is missing"), null, L.T ("OK"));
				return;
			}

			// Connectivity is checked before the loading popup is shown, so a failure needs no
			// popup to be closed.
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable ()) {
				await DisplayAlert (L.T ("Could not upload file"), L.T ("Please check your internet connection and try again."), L.T ("OK"));
				return;
			}

			await Navigation.PushPopupAsyncFixed (new LoadingPopup (L.T ("Uploading") + "..."));
			// Upload returns null on success and an error message otherwise; the loading popup is
			// closed first in both cases.
			var errorMessage = await ViewModel.Upload ();
			await Navigation.PopPopupAsyncFixed ();

			if (errorMessage == null) {
				// Reloads the destination folder's file list from the server instead of the cache,
				// so the new file appears in that folder's views.
				ProjectCache.Instance.GetFileStoreFileCache (ViewModel.ProjectID, ViewModel.Folder).Update (false, true);
				AppRater.BoxActionPerformed ();
				await Navigation.PopModalAsyncFixed ();
			} else {
				await DisplayAlert (L.T ("An error occurred"), errorMessage, L.T ("OK"));
			}
		}

		protected override void DisposePage ()
		{
			base.DisposePage ();
			// Detaches the handler attached in the constructor.
			ViewModel.DataReady -= ViewModel_DataReady;
		}
	}
}
