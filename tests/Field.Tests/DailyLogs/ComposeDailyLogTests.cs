using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels;
using Field.Views;
using Xamarin.Forms;
using Xunit;

namespace Field.Tests.DailyLogs
{
	public class ComposeDailyLogTests : IDisposable
	{
		const int DateMasterID = 100;
		const int WeatherTypeID = 5;
		const int SkyMasterID = 20;
		const int RainfallMasterID = 201;
		const int NoteMasterID = 30;
		const int WorkPackageRoleID = 9;

		readonly FieldTestApp app = new FieldTestApp();
		readonly List<string> pageAlerts = new List<string>();

		public ComposeDailyLogTests()
		{
			app.Answers["GetDailyLogTemplate"] = request => new ResponseAPP_DailyLogTemplate { Result = RemoteResponseExecutionResultEnum.Success, Value = Template() };
			app.Answers["CommitTask5"] = request => new ResponseAPP_Task { Result = RemoteResponseExecutionResultEnum.Success };
			MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
			{
				lock (pageAlerts)
					pageAlerts.Add(alert.Message);
				alert.SetResult(false);
			});
			DailyLogDataRecovery.Clear();
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
			DailyLogDataRecovery.Clear();
			app.Dispose();
		}

		/// <summary>
		/// Weather entries (added by default, required note) whose rainfall shows only when the sky
		/// is "rain"; one active work package.
		/// </summary>
		static APP_DailyLogTemplate Template() => new APP_DailyLogTemplate
		{
			TypeID = 3,
			EntryDateViewPropertyDefinition = new ViewPropertyDefinition { MasterID = DateMasterID, Name = "Date", ValueType = PropertyTypeEnum.Date, IsActive = true },
			DailyLogEntryWorkPackageAssociation = new List<APP_DailyLogEntryWorkPackageAssociation>(),
			Subordinates = new List<APP_DailyLogSubordinate>
			{
				new APP_DailyLogSubordinate { IsActive = true, WritePermission = true, Subordinate = new APP_Subordinate { Role = new APP_Role { RoleID = WorkPackageRoleID, WorkPackageName = "Concrete" }, WorkDescriptionID = 4 } }
			},
			TypeTemplates = new List<APP_DailyLogTypeTemplate>
			{
				new APP_DailyLogTypeTemplate
				{
					ID = WeatherTypeID, Name = "Weather", AddByDefault = true, IsMultiEntry = true,
					Properties = new List<ViewPropertyDefinition>
					{
						new ViewPropertyDefinition
						{
							MasterID = SkyMasterID, Name = "Sky", ValueType = PropertyTypeEnum.Enum, IsActive = true,
							EnumListItems = new List<EnumerationItem> { new EnumerationItem { Key = "sun", Value = "Sun" }, new EnumerationItem { Key = "rain", Value = "Rain" } },
							Children = new List<ViewPropertyDefinition>
							{
								new ViewPropertyDefinition
								{
									MasterID = 21, ValueType = PropertyTypeEnum.Conditional, ValueDefinition = "rain", IsActive = true,
									Children = new List<ViewPropertyDefinition> { new ViewPropertyDefinition { MasterID = RainfallMasterID, Name = "Rainfall", ValueType = PropertyTypeEnum.Text, IsActive = true } }
								}
							}
						},
						new ViewPropertyDefinition { MasterID = NoteMasterID, Name = "Note", ValueType = PropertyTypeEnum.Text, IsActive = true, IsRequired = true },
					}
				}
			}
		};

		static ComposeDailyLogViewModel ViewModelOf(ComposeDailyLogPage page) =>
			(ComposeDailyLogViewModel)typeof(ComposeDailyLogPage).GetField("ViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

		static async Task Until(Func<bool> condition, string what)
		{
			for (var i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), what);
		}

		/// <summary>
		/// The page the dashboard card's footer opens, once its template has loaded.
		/// </summary>
		async Task<(ComposeDailyLogPage, ComposeDailyLogViewModel)> OpenNewLog()
		{
			var page = app.Build(() => new ComposeDailyLogPage());
			var viewModel = ViewModelOf(page);
			await Until(() => viewModel.Template != null && !viewModel.IsBusy, "the daily log template did not load");
			return (page, viewModel);
		}

		static string InstanceOf(ComposeDailyLogViewModel viewModel, int masterID) =>
			viewModel.VisibleEntryInstanceIDs.Concat(viewModel.NewDailyLog.PropertyValues.Select(p => p.InstanceID))
				.First(id => id != null && DailyLogUtilities.ParseInstanceID(id).viewPropertyMasterID == masterID);

		[Fact]
		public async Task ComposedLogIsPostedWithItsDateWorkPackageAndShownEntries()
		{
			var (page, viewModel) = await OpenNewLog();
			var sky = viewModel.Template.TypeTemplates[0].Properties[0];
			var note = viewModel.Template.TypeTemplates[0].Properties[1];
			var rainfall = sky.Children[0].Children[0];

			Assert.Equal(WorkPackageRoleID, viewModel.NewTask.ResponsibleRoleID);
			viewModel.SubmittedDate = new DateTime(2026, 3, 4);
			viewModel.SetPropertyValue("Windy", note, InstanceOf(viewModel, NoteMasterID));
			var rainfallID = InstanceOf(viewModel, RainfallMasterID);
			Assert.DoesNotContain(rainfallID, viewModel.VisibleEntryInstanceIDs);
			viewModel.SetPropertyValue("12 mm", rainfall, rainfallID);

			viewModel.SendCommand.Execute(null);
			await Until(() => app.Sent("CommitTask5").Any(), "the daily log was not posted");

			var task = FieldTestApp.Argument<APP_PostTask>(app.Sent("CommitTask5").Single(), "task");
			Assert.True(task.IsDailyLog);
			Assert.Equal(TaskActionEnum.SubmitDailyLog, task.Action);
			Assert.Equal(3, task.TypeID);
			Assert.Equal(WorkPackageRoleID, task.ResponsibleRoleID);
			Assert.Equal(4, task.WorkDescriptionID);
			Assert.Equal(FieldTestApp.ProjectID, task.ProjectID);
			Assert.Equal(new DateTime(2026, 3, 4), task.Properties.Single(p => p.MasterID == DateMasterID).DateValue.ToDateTime());
			Assert.Equal("Windy", task.Properties.Single(p => p.MasterID == NoteMasterID).StoredValue);
			Assert.DoesNotContain(task.Properties, p => p.MasterID == RainfallMasterID);
			Assert.Empty(pageAlerts);
		}

		[Theory]
		[InlineData(false, true, "• Note")]
		[InlineData(true, true, null)]
		[InlineData(true, false, "• Date")]
		public async Task SendingNeedsTheRequiredFieldsAndADraftOnlyTheDate(bool draft, bool withDate, string missing)
		{
			var (page, viewModel) = await OpenNewLog();
			if (withDate)
				viewModel.SubmittedDate = new DateTime(2026, 3, 4);

			if (draft)
				await viewModel.SaveAsDraft();
			else
				await viewModel.ValidateAndSend();

			if (missing != null)
			{
				var alert = Assert.Single(pageAlerts);
				Assert.Contains(missing, alert);
				Assert.Equal(!draft, alert.Contains("1 Weather:"));
				await Task.Delay(300);
				Assert.Empty(app.Sent("CommitTask5"));
			}
			else
			{
				await Until(() => app.Sent("CommitTask5").Any(), "the draft was not posted");
				var task = FieldTestApp.Argument<APP_PostTask>(app.Sent("CommitTask5").Single(), "task");
				Assert.Equal(TaskActionEnum.SaveDraftDailyLog, task.Action);
				Assert.Empty(pageAlerts);
			}
		}

		[Fact]
		public async Task UnsentLogIsRecoveredAndSentFromTheRecoveryCopy()
		{
			var (page, viewModel) = await OpenNewLog();
			viewModel.SubmittedDate = new DateTime(2026, 3, 4);
			viewModel.SetPropertyValue("Windy", viewModel.Template.TypeTemplates[0].Properties[1], InstanceOf(viewModel, NoteMasterID));
			var recovery = await FieldTestApp.Recovered(() => DailyLogDataRecovery.HasData, DailyLogDataRecovery.Get);
			Assert.Contains(recovery.DailyLog.PropertyValues, p => p.StoredValue == "Windy");

			var recovered = app.Build(() => new ComposeDailyLogPage(recovery));
			var again = ViewModelOf(recovered);
			await Until(() => again.Template != null && !again.IsBusy, "the recovered log did not load");
			Assert.True(again.IsChanged);
			Assert.Equal(new DateTime(2026, 3, 4), again.SubmittedDate);
			Assert.Equal(WorkPackageRoleID, again.NewTask.ResponsibleRoleID);
			again.SendCommand.Execute(null);

			await Until(() => app.Sent("CommitTask5").Any(), "the recovered log was not posted");
			var task = FieldTestApp.Argument<APP_PostTask>(app.Sent("CommitTask5").Single(), "task");
			Assert.Equal("Windy", task.Properties.Single(p => p.MasterID == NoteMasterID).StoredValue);
			Assert.Equal(viewModel.NewTask.Guid, task.Guid);
			await Until(() => !DailyLogDataRecovery.HasData, "the recovery copy stayed after sending");
		}

		[Fact]
		public async Task DashboardOffersTheRecoveryCopyAndDeletesItWhenAsked()
		{
			var (page, viewModel) = await OpenNewLog();
			viewModel.SubmittedDate = new DateTime(2026, 3, 4);
			await Until(() => DailyLogDataRecovery.HasData, "the log was not saved for recovery");

			TaskDataRecovery.Clear();
			var check = DataRecovery.CheckRecoveryData();
			await Until(() => FieldTestApp.Utils.LastButtons != null, "no recovery question was asked");
			Assert.Contains(FieldTestApp.Utils.Alerts, a => a.Contains("daily log"));
			FieldTestApp.Utils.LastButtons.First(b => b.ButtonType == Common.DependencyServices.AlertButton.Type.Neutral).Action();
			await check;

			Assert.False(DailyLogDataRecovery.HasData);
		}

		static APP_DailyLog Existing(DailyLogStateEnum state) => new APP_DailyLog
		{
			DailyLogState = state,
			ResponsibleRoleID = WorkPackageRoleID,
			Attachments = new List<APP_TaskReportEntryAttachment>(),
			RejectedDescription = "Too short",
			PropertyValues = new List<PropertyValue>
			{
				new PropertyValue { MasterID = DateMasterID, DateValue = new SimpleDate { Year = 2026, Month = 3, Day = 2 } },
				new PropertyValue { MasterID = NoteMasterID, InstanceID = DailyLogUtilities.GetInstanceID(WeatherTypeID, NoteMasterID, "20260302080000-0a0b0c0d"), StoredValue = "Calm" },
				new PropertyValue { MasterID = RainfallMasterID, InstanceID = DailyLogUtilities.GetInstanceID(WeatherTypeID, RainfallMasterID, "20260302080000-0a0b0c0d"), StoredValue = "3 mm" },
			}
		};

		async Task<ComposeDailyLogViewModel> OpenExisting(APP_DailyLog log, bool duplicate = false, bool writePermission = true)
		{
			app.Answers["GetDailyLog"] = request => new ResponseAPP_DailyLog { Result = RemoteResponseExecutionResultEnum.Success, Value = log };
			if (!writePermission)
				app.Answers["GetDailyLogTemplate"] = request =>
				{
					var template = Template();
					template.Subordinates[0].WritePermission = false;
					return new ResponseAPP_DailyLogTemplate { Result = RemoteResponseExecutionResultEnum.Success, Value = template };
				};
			var page = app.Build(() => DailyLogUtilities.GetDailyLogComposePage(77, duplicate));
			var viewModel = ViewModelOf(page);
			await Until(() => viewModel.Template != null && !viewModel.IsBusy, "the daily log did not load");
			Assert.Equal(77, FieldTestApp.Argument<int>(app.Sent("GetDailyLog").Single(), "taskID"));
			return viewModel;
		}

		[Theory]
		[InlineData(DailyLogStateEnum.DraftDailyLog, true, false, true)]
		[InlineData(DailyLogStateEnum.RejectedDailyLog, true, false, true)]
		[InlineData(DailyLogStateEnum.SubmittedDailyLog, true, true, true)]
		[InlineData(DailyLogStateEnum.ApprovedDailyLog, true, true, false)]
		[InlineData(DailyLogStateEnum.DraftDailyLog, false, true, false)]
		public async Task ExistingLogCanBeChangedOnlyWhileNotSubmittedOrApproved(DailyLogStateEnum state, bool writePermission, bool readOnly, bool canMoveToDrafts)
		{
			var viewModel = await OpenExisting(Existing(state), writePermission: writePermission);

			Assert.Equal(readOnly, viewModel.IsReadOnlyDailyLog);
			Assert.Equal(!readOnly, viewModel.SendButtonEnabled);
			Assert.Equal(canMoveToDrafts, viewModel.CanCreateDrafts);
			Assert.Equal(77, viewModel.NewTask.TaskID);
		}

		[Fact]
		public async Task SubmittedLogMovedToDraftsKeepsEveryValue()
		{
			var viewModel = await OpenExisting(Existing(DailyLogStateEnum.SubmittedDailyLog));

			await viewModel.SaveAsDraft();

			await Until(() => app.Sent("CommitTask5").Any(), "the log was not moved to drafts");
			var task = FieldTestApp.Argument<APP_PostTask>(app.Sent("CommitTask5").Single(), "task");
			Assert.Equal(TaskActionEnum.SaveDraftDailyLog, task.Action);
			Assert.Equal(77, task.TaskID);
			Assert.Equal(new[] { NoteMasterID, DateMasterID, RainfallMasterID }, task.Properties.Select(p => p.MasterID).OrderBy(x => x));
		}

		[Fact]
		public async Task DuplicateIsANewLogWithoutDateOrRejection()
		{
			var viewModel = await OpenExisting(Existing(DailyLogStateEnum.ApprovedDailyLog), duplicate: true);

			Assert.True(viewModel.IsNew);
			Assert.True(viewModel.IsNewDailyLog);
			Assert.False(viewModel.IsReadOnlyDailyLog);
			Assert.Null(viewModel.SubmittedDate);
			Assert.Equal("", viewModel.NewDailyLog.RejectedDescription);
			Assert.Equal(TaskActionEnum.SubmitDailyLog, viewModel.NewTask.Action);
			Assert.Equal("Calm", viewModel.GetInstancePropertyValue(DailyLogUtilities.GetInstanceID(WeatherTypeID, NoteMasterID, "20260302080000-0a0b0c0d")).StoredValue);
		}
	}
}
