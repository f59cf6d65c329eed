using Field.Models;
using Xunit;

namespace Field.Tests.Qr
{
	public class AppLinkRulesTests
	{
		const string Web = "https://field.example.test/Web/";

		/// <summary>
		/// Which item a web link opens when it names more than one: the page name picks the kind
		/// (in any case), and the parameters are tried in the app's order of precedence.
		/// </summary>
		[Theory]
		[InlineData("checklistredirection.aspx?project=172&checklistID=52&checklistType=1", AppLinkTypeEnum.OpenControlplan, 52)]
		[InlineData("checklistredirection.aspx?project=172&checklistID=52", AppLinkTypeEnum.OpenChecklist, 52)]
		[InlineData("TaskRedirection.aspx?project=172&holdPointChecklistID=9&taskID=6", AppLinkTypeEnum.OpenChecklist, 9)]
		[InlineData("fileredirection.aspx?project=172&areaFileRevisionID=7&uploadID=8", AppLinkTypeEnum.OpenAsset2, 7)]
		[InlineData("redirection.aspx?project=172&comment=5&taskID=6", AppLinkTypeEnum.OpenTask, 5)]
		[InlineData("redirection.aspx?project=172&folderID=3&fileArea=2", AppLinkTypeEnum.OpenFolder, 3)]
		public void WebLinkOpensTheItemThatTakesPrecedence(string page, AppLinkTypeEnum type, int itemID)
		{
			Assert.True(AppLink.TryCreateFromURL(Web + page, out var link));

			Assert.Equal((type, itemID, 172), (link.Type, link.ItemID.Value, link.ProjectID.Value));
		}

		/// <summary>
		/// A link in the Android notification scheme, as the app writes it, reads back as the same
		/// task, marked as coming from a notification.
		/// </summary>
		[Fact]
		public void NotificationLinkReadsBackAsANotification()
		{
			var url = new AppLink(AppLinkTypeEnum.OpenTask, AppLinkOrigin.AppLink) { ItemID = 12, ProjectID = 34 }.NotificationUriString_Android;

			Assert.True(AppLink.TryCreateFromURL(url, out var link));

			Assert.Equal((AppLinkTypeEnum.OpenTask, 12, 34, AppLinkOrigin.PushNotification), (link.Type, link.ItemID.Value, link.ProjectID.Value, link.Origin));
		}

		[Fact]
		public void SharedFileIsUploadedFromItsPath()
		{
			Assert.True(AppLink.TryCreateFromURL("file:///storage/emulated/0/Download/plan.pdf", out var link));

			Assert.Equal((AppLinkTypeEnum.OpenFile, AppLinkOrigin.Share, "/storage/emulated/0/Download/plan.pdf"), (link.Type, link.Origin, link.FileUrl));
		}
	}
}
