using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Field.Service;
using Field.Tests.Server;
using Field.ViewModels;
using Field.Views;
using Field.Views.Popups;
using FieldServer;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	/// <summary>
	/// The daily log's date picker against the server replacement.
	/// </summary>
	public class DailyLogDateTests : IDisposable
	{
		readonly LocalServerApp app = new LocalServerApp();

		public void Dispose()
		{
			while (PopupNavigation.Instance.PopupStack.Count > 0)
				PopupNavigation.Instance.PopAsync(false).Wait();
			app.Dispose();
		}

		static T Shown<T>(T page) where T : Page
		{
			typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(page, true);
			return page;
		}

		/// <summary>
		/// A date that already has a daily log for the work package is not offered by the compose page's date picker;
		/// the work package shows by name.
		/// </summary>
		[Fact]
		public async Task DailyLogDateThatIsTakenIsNotOffered()
		{
			await app.OpenProject(1001);
			var project = app.Server.Data.FindProject(1001);
			var taken = DateTime.Today;
			var electric = project.Roles.Single(r => r.Name == "Electrical works");
			project.DailyLogs.Add(new ServerDailyLog { ID = 1, Guid = "other", Author = project.Members[0].User, CreatorRole = project.Members[0].Role, ResponsibleRole = electric, EntryDate = taken, State = DailyLogStateEnum.SubmittedDailyLog });
			ComposeDailyLogPage page;
			// Built with the server's answers held back, as the phone's main thread does.
			lock (app.Server.Data)
				page = Shown(new ComposeDailyLogPage());
			var compose = (ComposeDailyLogViewModel)typeof(ComposeDailyLogPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			await LocalServerApp.Until(() => compose.Template != null && !compose.IsBusy, "the daily log form");
			Assert.Equal("Electrical installation", compose.Responsible?.Role.WorkPackageName);

			// What tapping the date cell does.
			typeof(ComposeDailyLogPage).GetMethod("ShowDateTimePickerClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { taken, (Action<DateTime>)(d => { }) });
			await LocalServerApp.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is DatePickerPopup, "the date picker");
			var calendar = PopupNavigation.Instance.PopupStack.Last().FindByName<XamForms.Controls.Calendar>("CalendarView");
			var days = calendar.DateButtons.Where(b => b.Date?.Month == taken.Month).ToDictionary(b => b.Date.Value.Date);
			Assert.False(days[taken].IsEnabled);
			Assert.Null(calendar.SelectedDate);
			if (taken.Day > 1)
				Assert.True(days[taken.AddDays(-1)].IsEnabled);
		}
	}
}
