using System.Linq;
using System.Threading.Tasks;
using Field.Tests.Server;
using Field.ViewModels;
using Field.Views;
using Xunit;

namespace Field.Tests.Files
{
	public class ActivityChatTests
	{
		const int Project = 1002;
		const int Activity = 3101;

		/// <summary>
		/// A roadblock's chat sends nothing without text or files; with the server gone, the message stays to be sent
		/// again and nothing is added to the chat.
		/// </summary>
		[Fact]
		public async Task NothingIsSentWithoutTextOrFilesAndAFailedSendKeepsTheMessage()
		{
			using var app = new LocalServerApp();
			await app.OpenProject(Project);
			var chat = (ActivityChatViewModel)new ActivityChatPage(Activity, "  ", null, ChatMode.NewRoadblock).BindingContext;
			await LocalServerApp.Until(() => !chat.IsBusy && chat.ChatListItems.Count == 3, "the activity's chat");
			var comments = app.Server.Data.FindProject(Project).Activities.Single(a => a.ID == Activity).Comments;
			var count = comments.Count;

			Assert.False(await chat.SendMessage());
			Assert.Equal(count, comments.Count);

			app.Server.Dispose();
			chat.TextToSend = "Crane broke down";
			Assert.False(await chat.SendMessage());

			Assert.Equal("Crane broke down", chat.TextToSend);
			Assert.True(chat.SendButtonEnabled);
			Assert.Equal(3, chat.ChatListItems.Count);
			Assert.Equal(ChatMode.NewRoadblock, chat.Mode);
		}
	}
}
