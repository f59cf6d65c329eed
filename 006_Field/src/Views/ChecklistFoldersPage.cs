/*
 * Shows checklist folders, either at the top level or inside a given folder, and opens a folder,
 * checklist or custom checklist filter when an item is picked. The page loads cached, sparse data
 * when it is built and reloads fully, without the cache, on each later appearance. It listens to
 * the checklist configuration status in the project cache so the add button is rebuilt when that
 * status changes, and it drops that subscription when disposed. The add button opens a new
 * registration form in a modal page and, once that registration is sent, moves on to the related
 * drawing if one is returned.
 */
using System;
using System.Collections.Generic;
using Common.Caching;
using Common.Controls;
using Common.Controls.ContextMenu;
using Common.Extensions;
using Common.Services;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.BackupViews;
using Plugin.Toast;
using Xamarin.Forms;


namespace Field.Views
{
	/// <summary>
	/// List page for viewing checklist folders
	/// </summary>
	class ChecklistFoldersPage : SelectItemPage
	{
		private ChecklistFoldersViewModel ViewModel => base.ViewModel as ChecklistFoldersViewModel;
		/// <summary>
		/// True until the first OnAppearing, so the first appearance skips a reload that the
		/// constructor has already started.
		/// </summary>
		private bool justCreated = true;

		public ChecklistFoldersPage(APP_ChecklistFolder folder = null)
			: base(new ChecklistFoldersViewModel(folder))
		{
			BindingContext = ViewModel;
			TopStatusBarEnabled = true;
			// A quick load from the cache gives the first display, and the full reload waits for
			// later appearances.
			ViewModel.Update(loadFromCache: true, sparse: true);

			ProjectCache.Instance.ChecklistConfiguration.StatusChanged += ChecklistConfiguration_StatusChanged;
			SetupToolBarItems();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (!justCreated)
			{
				// Later appearances, such as returning from a child page, reload in full and
				// without the cache.
				ViewModel?.Update(loadFromCache: false, sparse: false);
			}
			justCreated = false;
		}

		protected override void DisposePage()
		{
			// Balances the subscription made in the constructor, so the cache singleton stops
			// holding and calling this page.
			ProjectCache.Instance.ChecklistConfiguration.StatusChanged -= ChecklistConfiguration_StatusChanged;
			base.DisposePage();
		}

		protected void SetupToolBarItems()
		{
			ProjectItem project = UserCache.Instance.ProjectItemCache.CurrentProject;

			List<ExtendedToolbarItem> toolbarItems = null;
			// No button is offered when there is no current project or the project disallows
			// creating checklists, and in that case SetToolbarItems is not called here.
			if (project != null)
			{
				if (project.CanCreateChecklists)
				{
					toolbarItems = new List<ExtendedToolbarItem>
					{
						new ExtendedToolbarItem
						{
							IconImageSource = "Plus.png",
							Priority = 0,
							Order = ToolbarItemOrder.Primary,
							Command = new ClickCommand(()=>ShowComposePage())
						}
					};

					//bit of a hack, for some reason when I call SetToolbarItems directly, the just created page doesn't display the toolbar item...
					Device.BeginInvokeOnMainThread(() => SetToolbarItems(toolbarItems));
				}
			}
		}

		private void ChecklistConfiguration_StatusChanged(object sender, bool e)
		{
			SetupToolBarItems();
		}

		private async void ShowComposePage()
		{
			//track event
			Analytics.TrackEvent("Registration", "New", "ChecklistFoldersPage");

			Page form = await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Form, null);
			if (form != null)
			{
				((IComposePage)form).RegistrationSentCallback = GoToDrawingAfterRegistration;
				await Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(form));
			}
		}

		private void GoToDrawingAfterRegistration(RegistrationSentResult result)
		{
			var drawing = RegistrationUtilities.GetDrawingAfterRegistrationSent(result);
			if (drawing != null)
			{
				// Nothing is pushed when no drawing is found for the result.
				Navigation.PushAsyncFixed(drawing);
			}
		}

		protected override void OnItemSelected(ListItem selectedItem)
		{
			// enable custom list items
			if (selectedItem?.Data is APP_ChecklistFolder folder)
			{
				// Checklist entries open their list by identifier, while Folder entries open a
				// nested copy of this page, and any other type does nothing.
				if (folder.Type == APP_ChecklistFolderTypeEnum.Checklist)
				{
					Navigation.PushAsyncFixed(new ChecklistListPage(folder.GetIdentifier()));
				}
				else if (folder.Type == APP_ChecklistFolderTypeEnum.Folder)
				{
					Navigation.PushAsyncFixed(new ChecklistFoldersPage(folder));
				}
			}
			else if (selectedItem?.Data is APP_CustomChecklistFilter customFolder)
			{
				// Custom filters open the list page with the filter object itself rather than with
				// an identifier.
				Navigation.PushAsyncFixed(new ChecklistListPage(customFolder));
			}
		}


		public override string ToString()
		{
			// Adds the folder name so page instances can be told apart in their text form.
			return base.ToString() + $" FolderName={ViewModel.FolderName}";
		}
	}
}
