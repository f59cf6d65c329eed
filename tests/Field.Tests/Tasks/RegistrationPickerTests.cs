/*
 * Tests the pickers of a new registration directly, on project 1002 of LocalServerApp's server,
 * without navigating there from the app's tabs: the type picker's mode buttons, the responsible
 * row's more button, and the subject quick fields. Pages are built by hand and their controls
 * found through FormsTestPlatform.Find.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Field.Caching;
using Field.Models;
using Field.Tests.Server;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Field.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Field.Tests.Views.FormsTestPlatform;

namespace Field.Tests.Tasks
{
	/// <summary>
	/// The pickers of a new registration (type, responsible, subject) on School Extension, from the server replacement.
	/// </summary>
	public class RegistrationPickerTests
	{
		const int Project = 1002;

		[Fact]
		public async Task TypePickerListsFormsOnTheFirstTap()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			// The mode starts as Task, so choosing Form below is a real change on the first tap.
			ProjectCache.Instance.Settings.RegistrationMode = RegistrationMode.Task;
			// The null arguments and the empty callback leave the picker with nothing but its
			// registration type.
			var picker = new SelectRegistrationTypePage(null, null, RegistrationType.Task, null, sent => { });
			var modes = Find<ScrollableButtonGroup>(picker);

			// The Form button is found by its ID, which is the enum member's name.
			modes.OnButtonTapped(modes.Buttons.Single(b => b.ID == nameof(RegistrationMode.Form)));

			Assert.Equal(RegistrationMode.Form, picker.ViewModel.RegistrationMode);
		}

		[Fact]
		public async Task ResponsibleRowsMoreButtonShowsItsDetails()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var picker = new SelectResponsiblePage(ProjectCache.Instance.TaskConfiguration.Subordinates, 0, null);
			var navigation = new ExtendedNavigationPage(picker);
			// The platform flag is set by reflection, because the picker is never rendered.
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(picker, true);
			var row = ((SelectResponsibleViewModel)picker.BindingContext).GroupedItems.First().First();
			// A cell is built from the list's item template and bound to the first row, so its
			// image button can be clicked without the list creating cells.
			var cell = (ViewCell)Find<ListView>(picker).ItemTemplate.CreateContent();
			cell.BindingContext = row;
			// Answers every action sheet with its only button; Single() throws if a sheet offers
			// more than one.
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => sheet.SetResult(sheet.Buttons.Single()));
			try
			{
				((IButtonController)Find<ImageButton>(cell.View)).SendClicked();

				await LocalServerApp.Until(() => navigation.CurrentPage is ResponsibleDetailsPage, "the responsible's details");
			}
			finally
			{
				// Unsubscribed in finally, so action sheets in later tests are not answered by
				// this handler.
				MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			}
		}

		[Fact]
		public async Task SubjectQuickFieldsOfferTheTypedTitle()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var quickFields = new QuickFieldsViewModel(ProjectCache.Instance.TaskConfiguration.Subordinates.First().Role, "");

			quickFields.Title = "Door hinge loose";

			// The typed title is offered as the first item of the first group, wrapped as Use "…".
			Assert.Equal("Use \"Door hinge loose\"", quickFields.Groups.First().First().Title);
		}
	}
}
