using System;
using System.Linq;
using System.Threading.Tasks;

using Common.Caching;
using Common.DataAccess;
using Common.DependencyServices;
using Common.Models.Attributes;
using Common.Service;
using Common.Service.Requests;
using Common.Utilities;

using Field.Caching;
using Field.Models;
using Field.Service;
using Field.ViewModels;

using Xamarin.Forms;

namespace Field.Utilities
{
    /// <summary>
    /// Analytics for Field
    /// </summary>
    public class FieldAnalytics {

		/// <summary>
		/// Tells whether the analytics manager should track the user or not.
		/// Is changed from <see cref="SetTrackUser(bool)"/>, and stored in <see cref="IAppSettings"/>
		/// </summary>
		private static bool? TrackUser {
			get => AppSettings.GetBooleanNullable(nameof(TrackUser));
			set => AppSettings.SetBooleanNullable(nameof(TrackUser), value);
		}

        /// <summary>
        /// Tells the <see cref="DateTime"/> that the user was (potentially) changed.
        /// Is changed from <see cref="SetTrackUser(bool)"/>, and stored in <see cref="IAppSettings"/>
        /// </summary>
		private static DateTime? TrackUserDateTime {
            get => AppSettings.GetDateTime(nameof(TrackUserDateTime));
            set => AppSettings.SetDateTime(nameof(TrackUserDateTime), value);
        }

		/// <summary>
		/// (only relevant for track user = YES), checks whether we should randomize tracking for the selected user or not 
		/// </summary>
		public static void Initialize(string userGuid) {
			(string analyticsEndpoint, int analyticsSiteID) = GetAnalyticsEndpoint();
            // Analytics must be initialized before SetTrackUser passes the tracking choice to it.
            Analytics.Initialize(analyticsEndpoint, analyticsSiteID, userGuid);
			SetTrackUser();
		}

        /// <summary>
        /// (only relevant for track user = YES), checks whether we should randomize tracking for the selected user or not 
        /// </summary>
        public static void SetTrackUser(bool reset = false) {
            // The choice is redrawn when none is stored, on reset, or when the stored day-of-month
            // differs from today's. Only the day number is compared, so a choice stored on the 3rd
            // of one month is kept if the app next runs on the 3rd of a later month.
            if (!TrackUser.HasValue || reset || TrackUserDateTime?.Day != DateTime.Now.Day) {
                TrackUser = RandomizeUserTracking();
                TrackUserDateTime = DateTime.Now;
            }
             
            // TrackUser is set by the block above whenever it had no value, so Value cannot throw
            // here.
            Analytics.SetTrackUser(TrackUser.Value);
        }

        private static (string, int) GetAnalyticsEndpoint() {
            return ("https://analytics.example/dalsavex.php", 5);
        }

		/// <summary>
		/// App Linking could be seen as a campaign for analytics :)
		/// </summary>
		/// <param name="appLink"></param>
		public static void TrackAppLink(AppLink appLink) {
			// Origins not listed in the switch, including AppLinkOrigin values added later, are
			// reported as "App link".
			string origin = "App link";

			switch(appLink.Origin) {
				case AppLinkOrigin.PushNotification:
					origin = "Push notification";
					break;
				case AppLinkOrigin.Share:
					origin = "Share";
					break;
				case AppLinkOrigin.InternalAppLink:
					origin = "Internal app link";
					break;
			}

			// The event label is the enum name of the link type; GetName returns null for a value
			// with no named member.
			Analytics.TrackEvent(FieldAnalytics.Category.Registration, origin, System.Enum.GetName(typeof(AppLinkTypeEnum), appLink.Type));
		}

		/// <summary>
		/// Decides randomly whether the user is tracked, using the project's down-sample rate in percent
		/// </summary>
		private static bool RandomizeUserTracking() {
			bool trackUser = false;
			int downSampleRatePercent = 5;

			try {
				// A project rate overrides the default of 5; with no cache, no project or no rate,
				// 5 stays.
				downSampleRatePercent = UserCache.Instance?.ProjectItemCache.CurrentProject?.DalsavexDownSampleRatePercent ?? downSampleRatePercent;

				// Next(0, 100) yields 0..99, so a rate of 5 tracks about 5 in 100 users, 100 or
				// more tracks everyone, and zero or a negative rate tracks nobody.
				if (downSampleRatePercent > 0)
					trackUser = new Random().Next(0, 100) < downSampleRatePercent;
			}
			catch(Exception e) {
				// Any failure leaves trackUser false, so an error means the user is not tracked.
				CrashReporting.ReportError(e);
			}

			return trackUser;
		}

		/// <summary>
		/// Contains a list of categories that can fit into the goals setup by the marketing/management team.
		/// </summary>
		public class Category {

			/// <summary>
			/// <see cref="Task"/> and <see cref="Checklist"/>.
			/// </summary>
			public const string Registration = "Registration";

			/// <summary>
			/// Contains data about files recovered after crashes, force-stops, etc. (<see cref="RecoverFile"/> and <see cref="DeleteRecoverFile"/>)
			/// </summary>
			public const string Recovery = "Recovery";

			/// <summary>
			/// Contains data about measuring (meters and axes)
			/// </summary>
			public const string Measure = "Measure";

			/// <summary>
			/// Usage data for a specific user (the application user will always be distributed randomly, if its Random Track User is configured as such)
			/// </summary>
			public const string User = "User";

			/// <summary>
			/// File opening
			/// </summary>
			public const string File = "File";

			/// <summary>
			/// File-store folder browsing
			/// </summary>
			public const string FileFolder = "FileFolder";

			public const string SharedFile = "SharedFile";

			public const string PublishedFile = "PublishedFile";

			public const string PublishedFileFolder = "PublishedFileFolder";

			public const string SharedFileFolder = "SharedFileFolder";

			public const string CustomFilterFolder = "CustomFilterFolder";

			public const string VersionSetFile = "VersionSetFile";

			public const string VersionSetFolder = "VersionSetFolder";

			public const string DistributionListFile = "DistributionListFile";

			public const string DistributionListFolder = "DistributionListFolder";

			/// <summary>
			/// Mostly contains events for displaying, listing, creating etc.
			/// </summary>
			public const string App = "App";

			/// <summary>
			/// Contains analytics data specifically for the Free BIM part of the application.
			/// </summary>
			public const string FreeBIM = "FreeBIM";

			/// <summary>
			/// Photos and 360's
			/// </summary>
			public const string Capture = "Capture";

            public const string DrawingSelectionTreePage = "DrawingSelectionTreePage";

            public const string Safety = "Safety";

			public const string AppUpdateMigration = "AppUpdateMigration";

			public const string FilterBar = "FilterBar";

			/// <summary>
			/// Maps a file-store folder type to the category for a file in it. Types not listed
			/// give an empty string.
			/// </summary>
			public static string GetCategoryForFileStoreFolderTypeFile(APP_FileStoreFolderTypeEnum fileStoreFolderTypeFile) {
				switch(fileStoreFolderTypeFile) {
					case APP_FileStoreFolderTypeEnum.Files:
						return File;
					case APP_FileStoreFolderTypeEnum.PublishedFiles:
						return PublishedFile;
					case APP_FileStoreFolderTypeEnum.SharedFiles:
						return SharedFile;
					case APP_FileStoreFolderTypeEnum.VersionSet:
						return VersionSetFile;
					case APP_FileStoreFolderTypeEnum.DistributionList:
						return DistributionListFile;
				}

				return string.Empty;

			}

			/// <summary>
			/// Same mapping for the folder itself; unlisted types give an empty string.
			/// </summary>
			public static string GetCategoryForFileStoreFolderTypeFolder(APP_FileStoreFolderTypeEnum fileStoreFolderTypeFolder) {
						switch(fileStoreFolderTypeFolder) {
					case APP_FileStoreFolderTypeEnum.Files:
						return FileFolder;
					case APP_FileStoreFolderTypeEnum.PublishedFiles:
						return PublishedFileFolder;
					case APP_FileStoreFolderTypeEnum.SharedFiles:
						return SharedFileFolder;
					case APP_FileStoreFolderTypeEnum.VersionSet:
						return VersionSetFolder;
					case APP_FileStoreFolderTypeEnum.DistributionList:
						return DistributionListFolder;
				}

				return string.Empty;
			}
		}


		public class Action {
			/// <summary>
			/// When some object was created by the user
			/// </summary>
			public const string New = "New";

			/// <summary>
			/// When the user sends an object (task or checklist)
			/// </summary>
			public const string Send = "Send";

			/// <summary>
			/// When something stops
			/// </summary>
			public const string Stop = "Stop";

			/// <summary>
			/// When something starts. <see cref="Measuring"/>.<see cref="Measuring.Start()"/> and <see cref="Measuring"/>.<see cref="Measuring.MeasurementStart()"/>
			/// </summary>
			public const string Start = "Start";

			/// <summary>
			/// Deleting data from the databases in <see cref="CacheDB.Reset"/>
			/// </summary>
			public const string DeleteRecoveryData = "Delete recovery data";

			public const string RecoverData = "Recover data";

			public const string AppLink = "App link";

			public const string PushNotification = "Push notification";

			public const string Share = "Share";

			public const string InternalAppLink  = "Internal app link";

			/// <summary>
			/// Event Action: When a user (app) chooses to visit a specific task based on it being the latest updated task in the system
			/// Event name: <see cref="TaskCompactItem.TaskTitle"/>
			/// </summary>
			public const string LatestTask = "Latest task";

			public const string LogOut = "Log out";

			public const string LogIn = "Log in";

			public const string Click = "Click";

			public const string OpenOutdatedPDF = "Open outdated PDF";

			public const string ShowOnDrawing = "Show on drawing";

			public const string Download = "Download";

			public const string RemoveFromDevice = "RemoveFromDevice";

			public const string Upload = "Upload";

			public const string StartAxisMeasuring = "Start axis measuring";

			public const string StartAxisMeasureCut = "Start axis measure cut";

			public const string CreateSafetyIssueFromObservation = "Created a Safety issue based on an observation";

			public const string DuplicateStartedChecklist = "Duplicate started checklist";
			public const string DuplicateCompletedChecklist = "Duplicate completed checklist";

			public const string UpdateRegistrations = "Update registrations";
		}

		public class Label {
			/// <summary>
			/// Constant for the <see cref="TaskPage"/> analytics views
			/// </summary>
			public const string Task = "Task";

			/// <summary>
			/// Constant for the <see cref="ChecklistPage"/> analytics views
			/// </summary>
			public const string Checklist = "Checklist";

			public const string ChecklistPdf = "ChecklistPdf";

			public const string ControlPlan = "ControlPlan";

			public const string ControlPlanRegistration = "ControlPlanRegistration";

			public const string TwoD = "2D";

			public const string ThreeD = "3D";

			public const string CapturePhoto360 = "CaptureImage360";

			public const string CapturePhotoAlbum = "CapturePhotoAlbum";

            public const string DailyLog = "DailyLog";
        }
    }
}
