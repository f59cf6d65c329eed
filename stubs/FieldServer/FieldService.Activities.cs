// Stands in for the app's service: planning's activities (the user's lists by status, one activity's overview and base
// data, the activities of a zone, setting an activity's status) and each activity's chat (reading it, posting a
// comment with files, opening and closing roadblocks, whom it is sent to).
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace FieldServer
{
	public partial class FieldService
	{
		/// <summary>
		/// The project's activities by status: started, planned and ready to start, planned but not ready, finished.
		/// </summary>
		public ResponseAPP_UserActivities GetUserActivities()
		{
			List<APP_ActivityItem> Where(Func<ServerActivity, bool> rule) => project.Activities.Where(rule).OrderBy(a => a.PlannedStart).Select(ActivityItem).ToList();
			return new ResponseAPP_UserActivities
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_UserActivities
				{
					StartedActivityItemsGroup = Where(a => a.Status == ActivityStatusEnum.Started),
					ReadyActivityItemsGroup = Where(a => a.Status == ActivityStatusEnum.Planned && a.Condition == ActivityConditionEnum.Ready),
					UpcomingActivityItemsGroup = Where(a => a.Status == ActivityStatusEnum.Planned && a.Condition != ActivityConditionEnum.Ready),
					FinishedActivityItemsGroup = Where(a => a.Status == ActivityStatusEnum.Finished),
				},
			};
		}

		/// <summary>
		/// The dashboard's card: the activities that are started or ready to start.
		/// </summary>
		List<APP_ActivityItem> DashboardActivities()
		{
			return project.Activities.Where(a => a.Status == ActivityStatusEnum.Started || a.Status == ActivityStatusEnum.Planned && a.Condition == ActivityConditionEnum.Ready)
				.OrderBy(a => a.PlannedStart).Select(ActivityItem).ToList();
		}

		public ResponseAPP_ActivityBaseData GetActivityBaseData(int activityID)
		{
			return new ResponseAPP_ActivityBaseData { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = BaseData(Activity(activityID)) };
		}

		public ResponseAPP_ActivityOverview GetActivityOverview(int activityID)
		{
			var activity = Activity(activityID);
			return new ResponseAPP_ActivityOverview
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ActivityOverview
				{
					ID = activity.ID,
					ProjectID = project.ID,
					ZoneName = activity.ZoneName,
					Floor = activity.Floor,
					Title = activity.Title,
					PlannedStartDate = activity.PlannedStart.ToString("yyyy-MM-dd"),
					PlannedFinishDate = activity.PlannedFinish.ToString("yyyy-MM-dd"),
					Status = activity.Status,
					Description = activity.Description,
					NumberOfUnreadMessages = activity.Comments.Count(c => c.Author != user) - activity.Comments.Take(activity.Read.GetValueOrDefault(user)).Count(c => c.Author != user),
					RoadBlockItems = activity.Comments.Where(c => c.Type == APP_ActivityCommentTypeEnum.Roadblock && c.RoadblockActive)
						.Select(c => new APP_ActivityRoadBlockItem { ID = c.RoadblockID.Value, ProjectLevelID = c.ProjectRoadblockID.Value, Comment = c.Content }).ToList(),
					SelectedControlItemCounts = new List<APP_ActivityControlPlanItem>(),
					Files = activity.Comments.SelectMany(c => c.Files).ToList(),
					BaseData = BaseData(activity),
				},
			};
		}

		public ResponseAPP_ActivityItemsForZone GetActivitiesForZone(int zoneID)
		{
			var activities = project.Activities.Where(a => a.ZoneID == zoneID).OrderBy(a => a.PlannedStart).ToList();
			return new ResponseAPP_ActivityItemsForZone
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ActivityItemsForZone { ZoneName = activities.FirstOrDefault()?.ZoneName, Activities = activities.Select(ActivityItem).ToList() },
			};
		}

		/// <summary>
		/// Sets the status and writes the change into the activity's chat.
		/// </summary>
		public RemoteResponse SetStatusForActivity(int activityId, ActivityStatusEnum status)
		{
			var activity = Activity(activityId);
			if (!Enum.IsDefined(typeof(ActivityStatusEnum), status))
				throw new CommandFailure(InvalidInput, "unknown status " + status);
			if (activity.Status != status)
			{
				activity.Status = status;
				activity.Comments.Add(new ServerActivityComment { ID = Data.NextCommentID(), Type = APP_ActivityCommentTypeEnum.Change, Content = status.ToString(), Author = user, Created = DateTime.UtcNow });
			}
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		/// <summary>
		/// The chat by day, and whom a new comment may be sent to (the other work packages as the crews, the member's
		/// role as management, chosen). Reading the chat marks it read.
		/// </summary>
		public ResponseAPP_ViewActivityChat GetActivityChatData(int activityId)
		{
			var activity = Activity(activityId);
			activity.Read[user] = activity.Comments.Count;
			APP_ActivityItemNotificationItem Recipient(ServerRole role, int order, bool selected) => new APP_ActivityItemNotificationItem
			{
				RoleID = role.ID,
				Order = order,
				Name = role.Name,
				ResponsibleName = role.Company?.Name,
				UserNames = string.Join(", ", project.Members.Where(m => m.Role == role).Select(m => m.User.DisplayName)),
				IsSelected = selected,
			};
			var crews = project.Roles.Where(r => r != member.Role && r != activity.WorkPackage).ToList();
			return new ResponseAPP_ViewActivityChat
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_ViewActivityChat
				{
					ActivityComments = activity.Comments.GroupBy(c => c.Created.Date).OrderBy(g => g.Key)
						.Select(g => new APP_ViewActivityComments { TimeStamp = g.Key, ActivityComments = g.Select(ViewComment).ToList() }).ToList(),
					NotificationData = new APP_ActivityItemNotificationData
					{
						PreviousCrews = new List<APP_ActivityItemNotificationItem>(),
						NextCrews = crews.Select((r, i) => Recipient(r, i, false)).ToList(),
						Management = new List<APP_ActivityItemNotificationItem> { Recipient(member.Role, 0, true) },
					},
				},
			};
		}

		/// <summary>
		/// A comment with text or files: files sent with their bytes are stored (and served at files/&lt;guid&gt;),
		/// files from the file store are named by their revision. AddRoadBlock opens a roadblock with the comment;
		/// RemoveRoadBlock closes the named one.
		/// </summary>
		public ResponseAPP_ViewActivityComment AddCommentToActivity(APP_PostActivityComment postActivityComment)
		{
			var post = postActivityComment ?? throw new CommandFailure(InvalidInput, "no comment");
			var activity = Activity(post.ActivityID);
			if (string.IsNullOrWhiteSpace(post.Comment) && (post.Files == null || post.Files.Count == 0))
				throw new CommandFailure(InvalidInput, "an empty comment");
			var comment = new ServerActivityComment { ID = Data.NextCommentID(), Type = APP_ActivityCommentTypeEnum.Comment, Content = post.Comment, Author = user, Created = DateTime.UtcNow };
			foreach (var file in post.Files ?? new List<APP_ActivityFile>())
				comment.Files.Add(ActivityFile(file, comment.Files.Count + 1));
			if (post.RemoveRoadBlock)
			{
				var open = activity.Comments.Where(c => c.RoadblockID == post.RoadblockId && c.RoadblockActive).ToList();
				if (open.Count == 0)
					throw new CommandFailure(InvalidInput, "no open roadblock " + post.RoadblockId);
				open.ForEach(c => c.RoadblockActive = false);
				comment.RoadblockID = post.RoadblockId;
				comment.ProjectRoadblockID = open[0].ProjectRoadblockID;
			}
			else if (post.AddRoadBlock)
			{
				comment.Type = APP_ActivityCommentTypeEnum.Roadblock;
				comment.RoadblockID = comment.ID;
				comment.ProjectRoadblockID = project.Activities.SelectMany(a => a.Comments).Count(c => c.Type == APP_ActivityCommentTypeEnum.Roadblock) + 1;
				comment.RoadblockActive = true;
			}
			var notifications = post.Notifications;
			if (notifications != null)
				comment.Notified = new[] { notifications.PreviousCrews, notifications.NextCrews, notifications.Management }
					.Where(l => l != null).SelectMany(l => l).Where(r => r.IsSelected).Select(r => r.Name).ToList();
			activity.Comments.Add(comment);
			activity.Read[user] = activity.Comments.Count;
			return new ResponseAPP_ViewActivityComment { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = ViewComment(comment) };
		}

		APP_ActivityFile ActivityFile(APP_ActivityFile sent, int id)
		{
			if (sent.AreaFileRevisionID != null)
			{
				var stored = project.Files.FirstOrDefault(f => f.RevisionID == sent.AreaFileRevisionID) ?? throw new CommandFailure(InvalidInput, "unknown file revision " + sent.AreaFileRevisionID);
				var url = serviceBaseUrl() + ServerHost.FilesPath + stored.Content.Guid;
				return new APP_ActivityFile { ID = id, FileName = stored.FileName, URL = url, ThumbnailURL = url, Extension = System.IO.Path.GetExtension(stored.FileName), AreaFileRevisionID = stored.RevisionID };
			}
			if (sent.Data == null)
				throw new CommandFailure(InvalidInput, "a file without data: " + sent.FileName);
			var slot = Data.StoreFile(user, sent.FileName, sent.Data);
			var address = serviceBaseUrl() + ServerHost.FilesPath + slot.Guid;
			return new APP_ActivityFile { ID = id, FileName = sent.FileName, Guid = slot.Guid, Extension = sent.Extension, URL = address, ThumbnailURL = address };
		}

		ServerActivity Activity(int activityID)
		{
			return project.Activities.FirstOrDefault(a => a.ID == activityID) ?? throw new CommandFailure(InvalidInput, "unknown activity " + activityID);
		}

		APP_ActivityBaseData BaseData(ServerActivity activity)
		{
			return new APP_ActivityBaseData
			{
				ProjectID = project.ID,
				ActivityType = activity.ActivityType,
				ZoneName = activity.ZoneName,
				ZoneID = activity.ZoneID,
				Floor = activity.Floor,
				Condition = activity.Condition,
				WorkPackage = activity.WorkPackage?.Name,
				Workflow = activity.Workflow,
			};
		}

		static APP_ActivityItem ActivityItem(ServerActivity activity)
		{
			return new APP_ActivityItem
			{
				ID = activity.ID,
				Title = activity.Title,
				ZoneName = activity.ZoneName,
				PlannedStartDate = activity.PlannedStart.ToString("yyyy-MM-dd"),
				PlannedFinishDate = activity.PlannedFinish.ToString("yyyy-MM-dd"),
				HasRoadblock = activity.Comments.Any(c => c.RoadblockActive),
			};
		}

		APP_ViewActivityComment ViewComment(ServerActivityComment comment)
		{
			return new APP_ViewActivityComment
			{
				ID = comment.ID,
				Type = comment.Type,
				Content = comment.Content,
				Username = comment.Author?.DisplayName,
				CreatedTime = comment.Created,
				IsOwnComment = comment.Author == user,
				Files = comment.Files.ToList(),
				RoadblockId = comment.RoadblockID,
				ProjectRoadblockId = comment.ProjectRoadblockID,
				RoadblockIsActive = comment.RoadblockActive,
			};
		}
	}
}
