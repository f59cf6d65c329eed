using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Models;
using Field.ModuleFileStore.Utilities;
using Field.Models;
using Field.Service;
using Field.ViewModels;
using Field.Views;
using RalsaRo.Xml;
using Xunit;
using static Field.Tests.Files.FileStoreTests;

namespace Field.Tests.Files
{
	public class ActivityChatTests
	{
		const int ActivityID = 9;
		readonly List<APP_PostActivityComment> posted = new List<APP_PostActivityComment>();
		bool sendFails;

		static APP_ViewActivityComment Comment(int id, string text, bool own, int? roadblock = null) => new APP_ViewActivityComment
		{
			ID = id, Type = APP_ActivityCommentTypeEnum.Comment, Content = text, Username = own ? "Me" : "Bo",
			IsOwnComment = own, CreatedTime = new DateTime(2024, 5, 2, 8, 30, 0, DateTimeKind.Utc), RoadblockId = roadblock, ProjectRoadblockId = roadblock + 100, RoadblockIsActive = roadblock != null,
			Files = new List<APP_ActivityFile>(),
		};

		string Answer(XElement command)
		{
			switch ((string)command.Attribute("Name"))
			{
				case "GetActivityChatData":
					Assert.Equal(ActivityID.ToString(), Argument(command, "activityId"));
					return Reply(new ResponseAPP_ViewActivityChat { Value = new APP_ViewActivityChat
					{
						ActivityComments = new List<APP_ViewActivityComments>
						{
							new APP_ViewActivityComments { TimeStamp = new DateTime(2024, 5, 2), ActivityComments = new List<APP_ViewActivityComment>
							{
								Comment(1, "Scaffold is late", false, roadblock: 5),
								new APP_ViewActivityComment { ID = 2, Type = APP_ActivityCommentTypeEnum.Change, Content = "Started", Files = new List<APP_ActivityFile>() },
								Comment(3, "On it", true),
							} },
						},
						NotificationData = new APP_ActivityItemNotificationData
						{
							PreviousCrews = new List<APP_ActivityItemNotificationItem>(),
							NextCrews = new List<APP_ActivityItemNotificationItem> { new APP_ActivityItemNotificationItem { Name = "Roofers", IsSelected = true } },
							Management = new List<APP_ActivityItemNotificationItem> { new APP_ActivityItemNotificationItem { Name = "Site manager", IsSelected = true } },
						},
					} });
				case "AddCommentToActivity":
					var post = new Serializer().Deserialize<APP_PostActivityComment>(command.Elements("Argument").Single(a => (string)a.Attribute("Name") == "postActivityComment"));
					posted.Add(post);
					if (sendFails)
						return "<Response Result=\"Error\" Message=\"down\"/>";
					return Reply(new ResponseAPP_ViewActivityComment { Value = Comment(10 + posted.Count, post.Comment, true, post.RoadblockId == 0 ? (int?)null : post.RoadblockId) });
				default:
					return Unknown;
			}
		}

		ActivityChatViewModel OpenChat(TestProject project, Func<ActivityChatPage> open)
		{
			var page = open();
			var chat = (ActivityChatViewModel)page.BindingContext;
			WaitFor(() => chat.ChatListItems.Count == 4 && !chat.IsBusy);
			return chat;
		}

		[Fact]
		public void ChatShowsTheDaysCommentsAndSendsAMessageWithAPhotoAndAStoredFile()
		{
			using var project = new TestProject(Answer);
			var photo = Path.Combine(Path.GetTempPath(), "chat-" + Guid.NewGuid() + ".jpg");
			File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
			var chat = OpenChat(project, () => new ActivityChatPage(ActivityID, "Crane arrives at 10", null));

			Assert.True(chat.ChatListItems[0].IsTimeStamp);
			Assert.Equal("Bo " + new DateTime(2024, 5, 2, 8, 30, 0, DateTimeKind.Utc).ToLocalTime().ToString("t"), chat.ChatListItems[1].DetailText);
			Assert.Equal("Started", chat.ChatListItems[2].StatusText);
			Assert.Equal(new DateTime(2024, 5, 2, 8, 30, 0, DateTimeKind.Utc).ToLocalTime().ToString("t"), chat.ChatListItems[3].DetailText);
			Assert.Equal("Site manager", chat.RecipientText);

			chat.AddAttachments(new List<PhotoFile> { new PhotoFile(photo, null) });
			chat.AddAttachmentsFromBox(new List<DocumentFile> { new DocumentFile { Caption = "plan.pdf", OriginalPath = "https://files.example.test/plan.pdf", Data = FileStoreAttachment.From(77) } });
			Assert.True(chat.SendMessage().Result, string.Join("\n", project.Errors));

			var post = Assert.Single(posted);
			Assert.Equal(ActivityID, post.ActivityID);
			Assert.Equal("Crane arrives at 10", post.Comment);
			Assert.False(post.AddRoadBlock || post.RemoveRoadBlock);
			Assert.Equal(2, post.Files.Count);
			Assert.EndsWith(".jpg", post.Files[0].FileName);
			Assert.Equal(new byte[] { 1, 2, 3 }, post.Files[0].Data);
			Assert.Null(post.Files[0].URL);
			Assert.Equal(77, post.Files[1].AreaFileRevisionID);
			Assert.Null(post.Files[1].FileName);
			Assert.True(post.Notifications.NextCrews.Single().IsSelected);

			Assert.Equal(5, chat.ChatListItems.Count);
			Assert.Equal("Crane arrives at 10", chat.ChatListItems[4].Comment.Content);
			Assert.Empty(chat.Attachments);
			Assert.Equal("", chat.TextToSend);
			Assert.Equal("Choose", chat.RecipientText);
			Assert.Equal(ChatMode.NewComment, chat.Mode);
			File.Delete(photo);
		}

		[Fact]
		public void NothingIsSentWithoutTextOrFilesAndAFailedSendKeepsTheMessage()
		{
			using var project = new TestProject(Answer);
			var chat = OpenChat(project, () => new ActivityChatPage(ActivityID, "  ", null, ChatMode.NewRoadblock));

			Assert.False(chat.SendMessage().Result);
			Assert.Empty(posted);

			sendFails = true;
			chat.TextToSend = "Crane broke down";
			Assert.False(chat.SendMessage().Result);

			Assert.True(Assert.Single(posted).AddRoadBlock);
			Assert.Equal("Crane broke down", chat.TextToSend);
			Assert.True(chat.SendButtonEnabled);
			Assert.Equal(4, chat.ChatListItems.Count);
			Assert.Equal(ChatMode.NewRoadblock, chat.Mode);
		}
	}
}
