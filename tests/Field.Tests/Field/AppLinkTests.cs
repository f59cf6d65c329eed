/*
 * Checks that AppLink turns a task link into an OpenTask link with its task and project IDs, in
 * both the web-redirect form and the custom-scheme form (task ID first, project second). Links
 * that lack the project, carry a non-numeric ID or miss a segment give false and a null link.
 */
using Field.Models;
using Xunit;

namespace Field.Tests.Field
{
    public class AppLinkTests
    {
        [Theory]
        [InlineData("https://field.example.test/Web/taskredirection.aspx?project=172&taskID=52", 52, 172)]
        [InlineData("calbedex:opentask/12/34", 12, 34)]
        public void TaskLinkOpensTheTaskInItsProject(string url, int taskID, int projectID)
        {
            Assert.True(AppLink.TryCreateFromURL(url, out var link));

            Assert.Equal(AppLinkTypeEnum.OpenTask, link.Type);
            Assert.Equal(taskID, link.ItemID);
            Assert.Equal(projectID, link.ProjectID);
        }

        [Theory]
        [InlineData("https://field.example.test/Web/taskredirection.aspx?taskID=52")]
        [InlineData("calbedex:opentask/abc/34")]
        [InlineData("calbedex:opentask/12")]
        public void MalformedLinkGivesNoLink(string url)
        {
            Assert.False(AppLink.TryCreateFromURL(url, out var link));
            Assert.Null(link);
        }
    }
}
