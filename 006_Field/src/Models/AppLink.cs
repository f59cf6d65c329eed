/*
 * Turns incoming links into AppLink navigation targets, and turns some targets back into URLs.
 * TryCreateFromURL is the entry point for strings. File paths become OpenFile links. Absolute
 * https URLs go through CreateUniversalAppLink, which reads the last path segment and the query
 * parameters. Anything else goes through CreateEmailAppLink, which reads a scheme:type/id/...
 * form. CreateFromNotificationData builds the same objects from a push payload dictionary, and
 * ToUrl writes the scheme:type/id form for OpenTask and OpenOutbox, so those two round-trip
 * through CreateEmailAppLink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Common.Utilities;
using Common.Utilities.ExtensionMethods;
using Field.Models;
using Field.Utilities;
using Newtonsoft.Json;

namespace Field.Models
{
	/// <summary>
	/// Plain data holder: which ID fields are filled depends on Type, and the parsers leave the IDs
	/// a link type does not use as null.
	/// </summary>
	public class AppLink
	{
		/// <summary>
		/// Used by ToUrl when no scheme is passed in.
		/// </summary>
		public const string DefaultDataScheme = "calbedex";
		public const string FreeBIMDataScheme = "daluxviewer";
		public const string DebugNotificationDataScheme_Android = "daluxfielddebugnotification";
		public const string AlphaNotificationDataScheme_Android = "daluxfieldalphanotification";
		public const string BetaNotificationDataScheme_Android = "daluxfieldbetanotification";
		public const string ReleaseNotificationDataScheme_Android = "daluxfieldnotification";

		/// <summary>
		/// Type tokens that follow the colon in scheme links. CreateEmailAppLink matches them
		/// ignoring case, and ToUrl writes OPEN_TASK and OPEN_OUTBOX.
		/// </summary>
		private const string OPEN_TASK = "opentask";
		private const string OPEN_CHECKLIST = "openchecklist";
		private const string OPEN_ASSET = "openasset";
		private const string OPEN_ASSET2 = "openasset2";
		private const string OPEN_PREFERENCES = "openpref";
		private const string OPEN_OUTBOX = "openoutbox";
		private const string OPEN_ANNOUNCEMENT = "openannouncement";
		private const string OPEN_ACTIVITY = "openactivity";
		private const string OPEN_PRODUCT_ITEM = "openproductitem";
		private const string OPEN_SOLDUNITISSUE = "opensoldunitissue";
		private const string OPEN_SOLDUNIT = "opensoldunit";
		private const string OPEN_CONTROLPLAN = "opencontrolplanregistration";

		/// <summary>
		/// Page names compared with the last path segment of https links after that segment is
		/// lowercased, so a differently cased page name still matches.
		/// </summary>
		private const string CHECKLIST_REDIRECTION = "checklistredirection.aspx";
		private const string TASK_REDIRECTION = "taskredirection.aspx";
		private const string SOLDUNIT_REDIRECTION = "soldunitredirection.aspx";
		private const string ACTIVITY_REDIRECTION = "activityredirection.aspx";
		private const string FILE_REDIRECTION = "fileredirection.aspx";
		private const string REDIRECTION = "redirection.aspx";


		/// <summary>
		/// ItemID holds the task, checklist, asset, activity, announcement or folder ID, depending
		/// on Type. SoldUnitID is filled only by the sold-unit variants.
		/// </summary>
		public int? ItemID;
		public int? ProjectID;
		public int? SoldUnitID;

		/// <summary>
		/// Filled only for OpenFolder links built from https redirection pages.
		/// </summary>
		public int? FileAreaID;
		/// <summary>
		/// Filled only by the file constructor, for OpenFile links.
		/// </summary>
		public string FileUrl;

		public string ExternalAuth;

		public AppLinkTypeEnum Type;

		public AppLinkOrigin Origin;

		public object QRObject;

		//
		// NotificationUriString_ADR
		//
		public string NotificationUriString_Android
		{
			// Goes through ToUrl, so it throws for any Type other than OpenTask and OpenOutbox.
			get { return this.ToUrl(NotificationDataScheme_Android); }
		}

		//
		// NotificationDataScheme_ADR
		//

		public static string NotificationDataScheme_Android
		{
			// Always the release scheme. CreateEmailAppLink compares link prefixes with this value
			// to decide whether a link came from a push notification.
			get{
				return ReleaseNotificationDataScheme_Android;
			}
		}

		//
		// Constructor
		//

		public AppLink(AppLinkTypeEnum type, AppLinkOrigin origin)
		{
			this.Type = type;
			this.Origin = origin;
		}

		public AppLink(string fileUrl, AppLinkTypeEnum type, AppLinkOrigin origin)
		{
			this.Type = type;
			this.Origin = origin;
			this.FileUrl = FileUtilities.RemoveFileProtocol(fileUrl);
		}

		//
		// Create App Link
		//

		private static AppLink CreateAppLink(string appLinkUrl)
		{
			// Only absolute https URLs count as web links. An http URL or a relative string falls
			// through to the scheme parser, which returns null unless the string has the
			// scheme:type/... shape.
			AppLink appLink;

			// If the url is a web url, let's use the universal app link creator
			if (Uri.TryCreate(appLinkUrl, UriKind.Absolute, out Uri uri)
				&& uri.Scheme == Uri.UriSchemeHttps)
			{
				appLink = CreateUniversalAppLink(appLinkUrl);
			}else{
				appLink = CreateEmailAppLink(appLinkUrl);
			}

			return appLink;
		}

		private static AppLink CreateUniversalAppLink(string appLinkUrl)
		{
			AppLink appLink = null;
			var uri = new Uri(appLinkUrl);
			// Segments.Last() is the final path piece, so a path ending in
			// "/site/checklistredirection.aspx" gives "checklistredirection.aspx". The query
			// string is not part of it.
			var redirectionType = uri.Segments.Last();

			// ParseQueryString returns null for a missing key, and int.TryParse(null) fails, so an
			// absent parameter behaves like an unparsable one.
			var queryParameters = HttpUtility.ParseQueryString(uri.Query);

			if(!int.TryParse(queryParameters["project"], out int projectID))
			{
				// We extract and check project id before type of redirect, because if we have no project, we don't have enough information to start a project flow

				return null;
			}

			// Determine which url type was clicked
			switch (redirectionType.ToLower())
			{
				// A checklistID with checklistType 1 gives OpenControlplan. A checklistID with any
				// other or missing checklistType gives OpenChecklist. Without a checklistID the
				// result stays null.
				case CHECKLIST_REDIRECTION:
					//checklistredirection.aspx?project=172&checklistID=52760&checklistType=1
					bool isControlPlan = int.TryParse(queryParameters["checklistType"], out int checklistType) && checklistType == 1;

					if (isControlPlan && int.TryParse(queryParameters["checklistID"], out int controlPlanID))
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenControlplan, AppLinkOrigin.AppLink)
						{
							ItemID = controlPlanID,
							ProjectID = projectID
						};
					}
					else if (int.TryParse(queryParameters["checklistID"], out int checklistID))
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenChecklist, AppLinkOrigin.AppLink)
						{
							ItemID = checklistID,
							ProjectID = projectID
						};
					}

					break;

				case TASK_REDIRECTION:
					// Two versions of this ( SoldUnit Task and Task )

					bool projectIsSoldUnit = int.TryParse(queryParameters["soldunit"], out int soldUnitId1);
					// holdPointChecklistID is checked first, so a link carrying both it and taskID
					// opens the checklist, and soldunit is ignored in that case.
					if (int.TryParse(queryParameters["holdPointChecklistID"], out int holdpointChecklistID))
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenChecklist, AppLinkOrigin.AppLink)
						{
							ItemID = holdpointChecklistID,
							ProjectID = projectID
						};
					}
					else if (int.TryParse(queryParameters["taskID"], out int taskID))
					{
						// With soldunit=5, taskID=9 and project=172, the result is OpenTask with
						// ItemID 9, ProjectID 172 and SoldUnitID 5.
						if (projectIsSoldUnit)
							appLink = new AppLink(AppLinkTypeEnum.OpenTask, AppLinkOrigin.AppLink)
							{
								ItemID = taskID,
								ProjectID = projectID,
								SoldUnitID = soldUnitId1
							};
						else
							appLink = new AppLink(AppLinkTypeEnum.OpenTask, AppLinkOrigin.AppLink)
							{
								ItemID = taskID,
								ProjectID = projectID
							};
					}
					break;
				case ACTIVITY_REDIRECTION:
					if (int.TryParse(queryParameters["activityID"], out int activityID))
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenActivity, AppLinkOrigin.AppLink)
						{
							ProjectID = projectID,
							ItemID = activityID
						};
					}

					break;

				case SOLDUNIT_REDIRECTION:
					if (int.TryParse(queryParameters["soldunit"], out int soldUnitId2))
					{
						// A sold-unit page becomes OpenProductItem with SoldUnitID set and ItemID
						// left null.
						appLink = new AppLink(AppLinkTypeEnum.OpenProductItem, AppLinkOrigin.AppLink)
						{
							ProjectID = projectID,
							SoldUnitID = soldUnitId2
						};
					}

					break;

				case FILE_REDIRECTION:
					// Can contain either AreaFileRevisionID or UploadID, AreaFileRevisionID takes president
					bool canOpenAreaFileRevisionID = int.TryParse(queryParameters["areaFileRevisionID"], out int areaFileRevisionID);
					bool canOpenFileUploadID = int.TryParse(queryParameters["uploadID"], out int uploadID);

					// Revision IDs map to OpenAsset2, while upload IDs map to OpenAsset.
					if (canOpenAreaFileRevisionID)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenAsset2, AppLinkOrigin.AppLink)
						{
							ItemID = areaFileRevisionID,
							ProjectID = projectID
						};
					}
					else if(canOpenFileUploadID)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenAsset, AppLinkOrigin.AppLink)
						{
							ItemID = uploadID,
							ProjectID = projectID
						};
					}

					break;

				case REDIRECTION:

					// Check for comment/task
					var commentIsTask = int.TryParse(queryParameters["comment"], out int commentTaskID);

					// There are two differen tasks ( taskID & comment)
					if (!commentIsTask)
					{
						commentIsTask = int.TryParse(queryParameters["taskID"], out commentTaskID);
					}

					// Is comment an Old file
					bool commentIsOldFile = int.TryParse(queryParameters["isOld"],out int oldAssetId);

					// Is comment an new file
					bool commentIsNewFile = int.TryParse(queryParameters["uploadID"], out int newAssetId);

					// Open preferences
					bool openPreferences = int.TryParse(queryParameters["emailPref"], out int emailPref);

					// Open folder
					bool canOpenFolderInFiles = int.TryParse(queryParameters["folderID"], out int folderId);
					bool canOpenFileAreaInFiles = int.TryParse(queryParameters["fileArea"], out int folderFileArea);

					// Checked in this order: comment or taskID, isOld, uploadID, emailPref, then
					// folderID together with fileArea. The first one that parses decides the
					// result. A folder needs both of its values. For isOld, the parsed isOld value
					// itself becomes ItemID.
					if (commentIsTask)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenTask, AppLinkOrigin.AppLink)
						{
							ItemID = commentTaskID,
							ProjectID = projectID
						};
					}
					else if (commentIsOldFile)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenAsset, AppLinkOrigin.AppLink)
						{
							ItemID = oldAssetId,
							ProjectID = projectID
						};
					}
					else if (commentIsNewFile)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenAsset, AppLinkOrigin.AppLink)
						{
							ItemID = newAssetId,
							ProjectID = projectID
						};
					}
					else if (openPreferences)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenPreferences, AppLinkOrigin.AppLink)
						{
							ProjectID = projectID
						};
					} else if (canOpenFolderInFiles && canOpenFileAreaInFiles)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenFolder, AppLinkOrigin.AppLink)
						{
							ProjectID = projectID,
							ItemID = folderId,
							FileAreaID = folderFileArea
						};
					}

					break;
				default:
					// Nothing
					break;
			}

			// Null when the page name is unknown or when the IDs that page needs are missing.
			return appLink;
		}

		private static AppLink CreateEmailAppLink(string appLinkUrl)
		{
			AppLink appLink = null;
			// Expected form is scheme:type/id/projectID[/soldUnitID]. For
			// "calbedex:opentask/12/34", parts is ["calbedex:opentask", "12", "34"], so the type
			// comes from parts[0] and the IDs from later parts.
			string[] parts = appLinkUrl.Split('/');

			// This only guarantees parts[1]. Missing later segments are padded with null, so
			// branches that read parts[2] or parts[3] fail to parse instead of throwing.
			if (parts.Length > 1)
			{
				Array.Resize(ref parts, Math.Max(parts.Length, 4));
				// parts[0] must split into exactly two pieces on ':', the link prefix and the type
				// token. A prefix or type that contains another colon yields null.
				string[] schemeAndType = parts[0].Split(':');
				if (schemeAndType.Length == 2)
				{
					// scheme holds the text after the colon, for example "opentask", and that text
					// is what the branches below compare.
					string scheme = schemeAndType[1];
					if (scheme.Equals(OPEN_TASK, StringComparison.OrdinalIgnoreCase))
					{
						string taskIDString = parts[1];
						string projectIDString = parts[2];

						if (int.TryParse(taskIDString, out int taskID) && int.TryParse(projectIDString, out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenTask,AppLinkOrigin.AppLink)
							{
								ItemID = taskID,
								ProjectID = projectID
							};
						}
					}
					else if (scheme.Equals(OPEN_SOLDUNITISSUE, StringComparison.OrdinalIgnoreCase))
					{

						// opensoldunitissue needs all three IDs, in task, project, soldUnit order,
						// and yields an OpenTask with SoldUnitID set.
						string taskIDString = parts[1];
						string projectIDString = parts[2];
						string soldUnitIDString = parts[3];

						if (int.TryParse(taskIDString, out int taskID) && int.TryParse(projectIDString, out int projectID) && int.TryParse(soldUnitIDString, out int soldUnitID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenTask,AppLinkOrigin.AppLink)
							{
								ItemID = taskID,
								ProjectID = projectID,
								SoldUnitID = soldUnitID
							};
						}
					}
					else if (scheme.Equals(OPEN_CHECKLIST, StringComparison.OrdinalIgnoreCase))
					{
						string checklistIDString = parts[1];
						string projectIDString = parts[2];

						if (int.TryParse(checklistIDString, out int checklistID) && int.TryParse(projectIDString, out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenChecklist,AppLinkOrigin.AppLink)
							{
								ItemID = checklistID,
								ProjectID = projectID
							};
						}
					}
					else if (scheme.Equals(OPEN_ASSET, StringComparison.OrdinalIgnoreCase))
					{
						string assetIDString = parts[1];
						string projectIDString = parts[2];

						if (int.TryParse(assetIDString, out int assetID) && int.TryParse(projectIDString, out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenAsset,AppLinkOrigin.AppLink)
							{
								ItemID = assetID,
								ProjectID = projectID
							};
						}
					}
					else if (scheme.Equals(OPEN_ASSET2, StringComparison.OrdinalIgnoreCase))
					{
						string assetIDString = parts[1];
						string projectIDString = parts[2];

						if (int.TryParse(assetIDString, out int assetID) && int.TryParse(projectIDString, out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenAsset2, AppLinkOrigin.AppLink)
							{
								ItemID = assetID,
								ProjectID = projectID
							};
						}
					}
					else if (scheme.Equals(OPEN_PREFERENCES, StringComparison.OrdinalIgnoreCase))
					{
						// openpref, openoutbox and openproductitem carry only a project ID, in
						// parts[1]. Any later parts are ignored.
						if (int.TryParse(parts[1], out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenPreferences, AppLinkOrigin.AppLink)
							{
								ProjectID = projectID
							};
						}
					}
					else if (scheme.Equals(OPEN_OUTBOX, StringComparison.OrdinalIgnoreCase))
					{
						if (int.TryParse(parts[1], out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenOutbox, AppLinkOrigin.AppLink)
							{
								ProjectID = projectID
							};
						}
					}
					else if (scheme.Equals(OPEN_PRODUCT_ITEM, StringComparison.OrdinalIgnoreCase))
					{
						if (int.TryParse(parts[1], out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenProductItem, AppLinkOrigin.AppLink)
							{
								ProjectID = projectID
							};
						}
					}
					else if (scheme.Equals(OPEN_SOLDUNIT, StringComparison.OrdinalIgnoreCase))
					{
						// Here the project ID comes first and the sold unit ID second, whereas the
						// other types put the item ID first.
						string projectIDString = parts[1];
						string soldUnitIDString = parts[2];

						if (int.TryParse(projectIDString, out int projectID) && int.TryParse(soldUnitIDString, out int soldUnitID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenProductItem, AppLinkOrigin.AppLink)
							{
								ProjectID = projectID,
								SoldUnitID = soldUnitID
							};
						}
					}
					else if (scheme.Equals(OPEN_ACTIVITY, StringComparison.OrdinalIgnoreCase))
					{
						string activityIDString = parts[1];
						string projectIDString = parts[2];

						if (int.TryParse(activityIDString, out int activityID) && int.TryParse(projectIDString, out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenActivity,AppLinkOrigin.AppLink)
							{
								ProjectID = projectID,
								ItemID = activityID
							};
						}
					}
					else if (scheme.Equals(OPEN_CONTROLPLAN, StringComparison.OrdinalIgnoreCase))
					{
						string checklistIDString = parts[1];
						string projectIDString = parts[2];

						if (int.TryParse(checklistIDString, out int checklistID) && int.TryParse(projectIDString, out int projectID))
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenControlplan, AppLinkOrigin.AppLink)
							{
								ItemID = checklistID,
								ProjectID = projectID
							};
						}
					}

					// The prefix comparison is exact and case-sensitive. A link produced by
					// NotificationUriString_Android for task 12 in project 34 parses back to
					// OpenTask 12 in project 34 and is then marked PushNotification. Links with
					// any other prefix keep the AppLink origin.
					if (schemeAndType[0] == NotificationDataScheme_Android && appLink != null)
					{
						appLink.Origin = AppLinkOrigin.PushNotification;
					}
				}
			}

			return appLink;
		}

		//
		// Try Create From URL
		//

		public static bool TryCreateFromURL(string appLinkUrl, out AppLink appLink)
		{
			// Null or whitespace input gives false without any parsing.
			if (string.IsNullOrWhiteSpace(appLinkUrl))
			{
				appLink = null;
			}
			else
			{
                // File detection runs before URL parsing, so a string that FileUtilities.IsFile
                // accepts becomes OpenFile with Share origin and never reaches the link parsers.
                if (FileUtilities.IsFile(appLinkUrl))
				{
					appLink = new AppLink(appLinkUrl, AppLinkTypeEnum.OpenFile,AppLinkOrigin.Share);
				}else{
					appLink = CreateAppLink(appLinkUrl);
				}
			}

			// True exactly when some parser built a link.
			return appLink != null;
		}

		public static AppLink CreateFromNotificationData(IDictionary<string, string> data)
		{
			// A missing action leaves action null, and the switch then takes the default case.
			string action;
			data.TryGetValue("action", out action);

			var projectID = 0;
			// project_id and soldunit_id are parsed once, up front. A missing or non-numeric value
			// only clears the flag and leaves the ID at 0.
			var canParseProjectID = data.TryGetValue("project_id", out string projectIDString) && int.TryParse(projectIDString, out projectID);

			var soldUnitID = 0;
			var hasSoldUnitID = data.TryGetValue("soldunit_id", out string soldUnitIDString) && int.TryParse(soldUnitIDString, out soldUnitID);

			AppLink appLink = null;

			switch (action)
			{
				case "open_task":
					var taskID = 0;
					var canParseTaskID = data.TryGetValue("task_id", out string taskIDString) && int.TryParse(taskIDString, out taskID);

					// Both task_id and project_id must parse. soldunit_id is optional and only
					// adds SoldUnitID.
					if (canParseTaskID && canParseProjectID)
					{
						if (hasSoldUnitID)
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenTask,AppLinkOrigin.PushNotification)
							{
								ItemID = taskID,
								ProjectID = projectID,
								SoldUnitID = soldUnitID
							};
						}
						else
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenTask,AppLinkOrigin.PushNotification)
							{
								ItemID = taskID,
								ProjectID = projectID
							};
						}
					}
					break;

				case "open_checklist":
					var checklistID = 0;
					var canParseChecklistID = data.TryGetValue("checklist_id", out string checklistIDString) && int.TryParse(checklistIDString, out checklistID);

					if (canParseChecklistID && canParseProjectID)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenChecklist,AppLinkOrigin.PushNotification)
						{
							ItemID = checklistID,
							ProjectID = projectID
						};
					}
					break;

				case "open_outbox":
					if (canParseProjectID)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenOutbox, AppLinkOrigin.PushNotification)
						{
							ProjectID = projectID
						};
					}
					break;

				case "open_announcement":
					// With a parsable soldunit_id the announcement carries SoldUnitID. Otherwise
					// the same announcement_id check runs without it.
					if (hasSoldUnitID && canParseProjectID)
					{
						var announcementID = 0;
						var canParseAnnouncementID = data.TryGetValue("announcement_id", out string announcementIDString) && int.TryParse(announcementIDString, out announcementID);

						if (canParseAnnouncementID)
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenAnnouncement,AppLinkOrigin.PushNotification)
							{
								ProjectID = projectID,
								ItemID = announcementID,
								SoldUnitID = soldUnitID
							};
						}
					}
					else if (canParseProjectID)
					{
						var announcementID = 0;
						var canParseAnnouncementID = data.TryGetValue("announcement_id", out string announcementIDString) && int.TryParse(announcementIDString, out announcementID);

						if (canParseAnnouncementID)
						{
							appLink = new AppLink(AppLinkTypeEnum.OpenAnnouncement,AppLinkOrigin.PushNotification)
							{
								ProjectID = projectID,
								ItemID = announcementID
							};
						}
					}

					break;
				case "open_activity":
					var activityID = 0;
					var canParseActivityID = data.TryGetValue("activity_id", out string activityIDString) && int.TryParse(activityIDString, out activityID);

					if (canParseActivityID && canParseProjectID)
					{
						appLink = new AppLink(AppLinkTypeEnum.OpenActivity,AppLinkOrigin.PushNotification)
						{
							ProjectID = projectID,
							ItemID = activityID
						};
					}
					break;
				default:
					//Don't do anything is user chose Dismiss
					break;
			}

			// Every null result is reported, including an unknown or missing action, with the
			// whole dictionary serialized as JSON.
			if (appLink == null)
			{
				var dataString = JsonConvert.SerializeObject(data);
				CrashReporting.ReportError("Failed to parse and convert notification data to AppLink. Data dictionary: " + dataString);
			}

			return appLink;
		}

		//
		// URL
		//

		public string ToUrl(string dataScheme = null)
		{
			// A null or empty scheme falls back to DefaultDataScheme.
			if (string.IsNullOrEmpty(dataScheme))
			{
				dataScheme = DefaultDataScheme;
			}

			switch (this.Type)
			{
				case AppLinkTypeEnum.OpenTask:
					// Reads ItemID.Value and ProjectID.Value, so both must be set. With ItemID 12
					// and ProjectID 34 the result is scheme:opentask/12/34, which
					// CreateEmailAppLink parses back.
					return $"{dataScheme}:{OPEN_TASK}/{this.ItemID.Value}/{this.ProjectID.Value}";
                case AppLinkTypeEnum.OpenOutbox:
                    return $"{dataScheme}:{OPEN_OUTBOX}/{this.ProjectID.Value}";
            }

			// Every other Type reaches this throw.
			throw new NotImplementedException($"ToUrl() needs to implement {Enum.GetName(typeof(AppLinkTypeEnum), this.Type)}.");
		}
	}
}
