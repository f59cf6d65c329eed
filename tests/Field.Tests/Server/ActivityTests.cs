/*
 * Drives the activity screens against LocalServerApp's local server for project 1002 and checks
 * both what the view models show and what app.Server.Data holds. OpenChat builds a chat page only
 * to take its view model, which loads the activity's chat by itself. It then waits until that load
 * settles at an expected item count. The tests also change the server's data directly, so a later
 * refresh can only pass by reading it back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Field.Service;
using Field.ViewModels;
using Field.Views;
using FieldServer;
using Xunit;

namespace Field.Tests.Server
{
	public class ActivityTests
	{
		const int Project = 1002;
		const int Activity = 3101;

		static async Task<ActivityChatViewModel> OpenChat(int count, ChatMode mode = ChatMode.None)
		{
			var chat = (ActivityChatViewModel)new ActivityChatPage(Activity, null, null, mode).BindingContext;
			// Both conditions are needed: the count tells which load is meant, since this
			// activity's chat grows from 3 to 5 items once a message is stored, and IsBusy must be
			// off for the list to be final.
			await LocalServerApp.Until(() => !chat.IsBusy && chat.ChatListItems.Count == count, "the activity's chat");
			return chat;
		}

		/// <summary>
		/// The chat of an activity shows the server's comments by day; a message sent is stored with the activity, for
		/// the management chosen, and shown again when the chat is opened anew.
		/// </summary>
		[Fact]
		public async Task AMessageSentInTheChatIsStoredAndShownWhenTheChatIsOpenedAgain()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var chat = await OpenChat(3);
			Assert.True(chat.ChatListItems[0].IsTimeStamp);
			Assert.Equal("Started", chat.ChatListItems[1].StatusText);
			Assert.Equal("Trays for the east wing are delivered.", chat.ChatListItems[2].Comment.Content);
			Assert.Equal("Site management", chat.RecipientText);

			chat.TextToSend = "Level 1 trays fixed";
			Assert.True(await chat.SendMessage());

			var stored = app.Server.Data.FindProject(Project).Activities.Single(a => a.ID == Activity).Comments.Last();
			// Assert.Single proves the comment notified exactly one management, the one the chat
			// named as its recipient.
			Assert.Equal(("Level 1 trays fixed", ServerData.UserEmail, "Site management"), (stored.Content, stored.Author.Email, Assert.Single(stored.Notified)));
			Assert.Equal("Level 1 trays fixed", chat.ChatListItems.Last().Comment.Content);

			var shown = (await OpenChat(5)).ChatListItems.Last().Comment;
			Assert.Equal(("Level 1 trays fixed", true), (shown.Content, shown.IsOwnComment));
		}

		/// <summary>
		/// A roadblock opened from the chat is listed on the activity until a comment closes it.
		/// </summary>
		[Fact]
		public async Task ARoadblockOpenedInTheChatStaysOnTheActivityUntilClosed()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var chat = await OpenChat(3, ChatMode.NewRoadblock);
			chat.TextToSend = "Scaffold blocks the east wing";
			Assert.True(await chat.SendMessage());

			var activity = new ActivityViewModel(Activity, null);
			await activity.RefreshActivityData();
			var roadblock = Assert.Single(activity.ActivityOverviewData.RoadBlockItems);
			Assert.Equal("Scaffold blocks the east wing", roadblock.Comment);

			// This constructor opens the chat on the roadblock by its level ID and ID; the chat
			// already holds 5 items, because the roadblock message added two.
			var close = (ActivityChatViewModel)new ActivityChatPage(Activity, roadblock.ProjectLevelID, roadblock.ID, null, null).BindingContext;
			await LocalServerApp.Until(() => !close.IsBusy && close.ChatListItems.Count == 5, "the activity's chat");
			close.CloseRoadblockButtonSelected = true;
			close.TextToSend = "Scaffold moved";
			Assert.True(await close.SendMessage());

			await activity.RefreshActivityData();
			Assert.Empty(activity.ActivityOverviewData.RoadBlockItems);
		}

		/// <summary>
		/// A pull to refresh on an activity's details reloads that activity's base data from the server.
		/// </summary>
		[Fact]
		public async Task PullingTheDetailsOfAnActivityReloadsThatActivitysBaseData()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var activity = app.Server.Data.FindProject(Project).Activities.Single(a => a.ID == Activity);
			var details = new ActivityBaseDataViewModel(new APP_ActivityBaseData { ZoneName = activity.ZoneName }, Activity);
			// The details were built from the old zone name, so only the reload can show the new
			// one; Floor is left unchanged on the server and must come back equal.
			activity.ZoneName = "East wing, level 2";

			details.PullToRefreshCommand.Execute(null);
			await LocalServerApp.Until(() => !details.IsBusy && !details.IsPullingToRefresh, "the refreshed details");

			Assert.Equal(("East wing, level 2", activity.Floor), (details.ActivityBaseData.ZoneName, details.ActivityBaseData.Floor));
		}
	}
}
