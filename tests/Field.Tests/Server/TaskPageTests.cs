using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Droid.Controls;
using Common.Droid.DependencyServices;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.Server
{
	/// <summary>
	/// Registrations and task pages of the app against the server replacement: the type picker, the compose page with
	/// photos from the Android stand-in's gallery (through the Android head's photo picker), the task page.
	/// </summary>
	public class TaskPageTests
	{
		const int Project = 1001;

		static ComposeTaskViewModel ViewModelOf(ComposeTaskPage page) =>
			(ComposeTaskViewModel)typeof(ComposeTaskPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

		/// <summary>
		/// The first registration of a session: New registration opens the empty compose page, whose type picker
		/// gives "(DEF) Defect"; two photos come from the gallery; the task is sent as a Defect with its subject,
		/// description and photos, and the Ongoing folder lists it.
		/// </summary>
		[Fact]
		public async Task RegistrationWithPickedPhotosIsSentWithItsTypeAndListed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			DependencyService.RegisterSingleton<IPhotoUtil>(new PhotoUtil_Android());
			DependencyService.RegisterSingleton<ICheckPermissionService>(DispatchProxy.Create<ICheckPermissionService, Granted>());
			Xamarin.Essentials.Platform.Init(new ExtentedFormsAppCompatActivity(), null);
			try
			{
				var empty = Assert.IsType<ComposeTaskPage>(await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task));
				var navigation = new ExtendedNavigationPage(empty);
				Application.Current.MainPage = navigation;
				typeof(ComposeTaskPage).GetMethod("ToolbarTitleClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(empty, null);
				await LocalServerApp.Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Any(), "the type picker");
				var picker = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.OfType<SelectRegistrationTypePage>().Last();
				var defect = picker.ViewModel.RegistrationTypesTreeRoot.Children.Cast<Common.Models.ExtendedTreeNode>().Single(t => t.Title == "(DEF) Defect");
				defect.OnClicked();

				await LocalServerApp.Until(() => navigation.CurrentPage is ComposeTaskPage page && page != empty && ViewModelOf(page).IsReady, "the Defect's compose page");
				var compose = (ComposeTaskPage)navigation.CurrentPage;
				var viewModel = ViewModelOf(compose);
				var photos = ((FormView)compose.FindByName("EditView")).Items.SelectMany(s => s.Children).OfType<PhotoFormEntry>().Single();
				photos.AddImage(false);
				await LocalServerApp.Until(() => viewModel.Photos?.Count == 1, "the first photo");
				photos.AddImage(false);
				await LocalServerApp.Until(() => viewModel.Photos?.Count == 2, "the second photo");
				viewModel.Title = "Cracked tile";
				viewModel.Description = "Entrance hall, by the lift";
				viewModel.Responsible = ProjectCache.Instance.TaskConfiguration.Subordinates.Single(r => r.Role.DisplayName == "Electrical works");
				await viewModel.ValidateAndSend();

				await LocalServerApp.Until(() => Outbox<TaskAction>.Instance.GetActions().Count == 0, "the outbox to send the task");
				var stored = Assert.Single(app.Server.Data.FindProject(Project).Tasks);
				Assert.Equal(("DEF", "Cracked tile"), (stored.Template.Prefix, stored.Title));
				var entry = stored.Entries.Single();
				Assert.Equal("Entrance hall, by the lift", entry.Lines.Single(l => l.IsDescription).Value);
				Assert.All(entry.Attachments, a => Assert.Equal(new byte[] { 0xFF, 0xD8 }, app.Server.Data.UploadSlots.Values.Single(s => a.DataUrl.EndsWith(s.Guid)).Data.Take(2)));
				Assert.Equal(2, entry.Attachments.Count);

				var ongoing = new TaskListViewModel(ProjectCache.Instance.TaskFolder.GetTaskFolder(APP_TaskFolderTypeEnum.Ongoing));
				ongoing.Update();
				await LocalServerApp.Until(() => Listed(ongoing).Any(), "the Ongoing list");
				Assert.Equal("DEF1", Listed(ongoing).Single().IdentificationField);
			}
			finally
			{
				if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any())
					await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
				Xamarin.Essentials.Platform.Init(null, null);
			}
		}

		/// <summary>
		/// What a task list page shows, grouped or not.
		/// </summary>
		static TaskCompactItem[] Listed(TaskListViewModel list) =>
			list.SearchedItems?.Cast<object>().SelectMany(o => o as System.Collections.Generic.IEnumerable<TaskCompactItem> ?? new[] { (TaskCompactItem)o }).ToArray()
			?? Array.Empty<TaskCompactItem>();

		/// <summary>
		/// The device's permissions: every one granted, as the Android stand-in grants them.
		/// </summary>
		public class Granted : DispatchProxy
		{
			protected override object Invoke(MethodInfo targetMethod, object[] args)
			{
				var type = targetMethod.ReturnType;
				if (type == typeof(Task<bool>))
					return Task.FromResult(true);
				if (type == typeof(bool))
					return true;
				return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
			}
		}
	}
}
