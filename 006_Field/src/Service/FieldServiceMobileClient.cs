/*
 * Wraps a remote command service as typed C# calls, offering each command in three parallel forms:
 * a blocking method that returns the response, a Begin method that takes an error handler and a
 * result callback and returns nothing, and an Async method that returns a task. Every method first
 * calls NewCommand, which names the command, stamps it with _version and adds the request info,
 * project ID and sold unit ID captured by the constructor. The method then appends its own named
 * arguments and hands the builder to SendCommand, BeginSendCommand or SendCommandAsync from
 * BaseClient. The only state the methods share is those four protected fields, read fresh each
 * time a command is built. No method here changes them, so on the client side calls are
 * independent of one another and can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;
using RalsaRo.RPC;
using RalsaRo.Serialization;

namespace Field.Service
{


    /// <summary>
    /// Each public command appears three times, once per calling style, and all three copies build
    /// the same argument list. The command name and every argument name are string literals
    /// repeated in each copy, so renaming a command or an argument means editing three places in
    /// step. Renaming only the C# method leaves the request unchanged. Ints, longs, bools and
    /// strings are added with AddArgumentSimple, while enums, lists, nullable ints, DateTime, byte
    /// arrays and request objects go through AddArgument.
    /// </summary>
    public class FieldServiceMobileClient : BaseClient
    {

        /// <summary>
        /// Sent under the name requestInfo as the first argument of every command. The constructor
        /// sets it once and NewCommand reads it on each call, so a subclass that replaces it
        /// affects only the commands built after the change.
        /// </summary>
        protected BasicRequestInfo _requestInfo;
        /// <summary>
        /// Sent as projectID straight after requestInfo on every command. It is separate from the
        /// requestedProjectID that GetProjectServiceBaseUrl adds, so that command carries two
        /// project numbers.
        /// </summary>
        protected int _projectID;
        /// <summary>
        /// Sent as soldUnitID, the third context argument of every command. Commands such as
        /// GetSoldUnitFiles add nothing of their own, so apart from requestInfo and projectID this
        /// value is all they send.
        /// </summary>
        protected int _soldUnitID;
        /// <summary>
        /// Given to each new CommandBuilder as its version number. It starts at 1 and nothing in
        /// this class reassigns it, but it is protected, so a subclass could change it before
        /// building commands.
        /// </summary>
        protected int _version = 1;

        /// <summary>
        /// Stores the three context values without checking them and passes serviceurl and false to
        /// the BaseClient constructor. A null requestInfo is kept as it is and handed to
        /// AddArgument on every later command. No command is built here.
        /// </summary>
        public FieldServiceMobileClient(BasicRequestInfo requestInfo,int projectID,int soldUnitID,string serviceurl) : base(serviceurl,false)
        {
            _requestInfo = requestInfo;
            _projectID = projectID;
            _soldUnitID = soldUnitID;
        }

        /// <summary>
        /// Builds the common start of every request, which each public method then extends with its
        /// own arguments. For example, AddGroupUsers ends up with six arguments: the three added
        /// here, then siteUserIDs, groupID and groupType.
        /// </summary>
        protected CommandBuilder NewCommand(string name)
        {
            // The name given here is the command the server receives. _version is read at this
            // moment, so each command carries whatever the field holds when it is built.
            CommandBuilder cb = new CommandBuilder(name,_version);

            // The context arguments are added before any caller argument, in the sequence
            // requestInfo, projectID, soldUnitID. The values these Add calls return are ignored.
            cb.AddArgument<BasicRequestInfo>("requestInfo",_requestInfo);
            cb.AddArgumentSimple<int>("projectID",_projectID);
            cb.AddArgumentSimple<int>("soldUnitID",_soldUnitID);
            // Returns the builder created above, which the public methods keep chaining onto
            // before sending it.
            return cb;
        }
        
        
	/// <summary>
	/// Sends only the three context arguments, since this command adds none of its own, and returns
	/// the RemoteResponse that SendCommand yields. RejectInvitation has the same shape and differs
	/// only in the command name.
	/// </summary>
	public RemoteResponse AcceptInvitation()
	{
		CommandBuilder cb = NewCommand("AcceptInvitation");
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends four arguments, the three context values and then the comment object under
	/// postActivityComment. The reply comes back as ResponseAPP_ViewActivityComment rather than a
	/// plain RemoteResponse.
	/// </summary>
	public ResponseAPP_ViewActivityComment AddCommentToActivity(APP_PostActivityComment postActivityComment)
	{
		CommandBuilder cb = NewCommand("AddCommentToActivity")
		.AddArgument<APP_PostActivityComment>("postActivityComment", postActivityComment);
		return base.SendCommand<ResponseAPP_ViewActivityComment>(cb);
	}
	
	/// <summary>
	/// Sends six arguments: the three context values, then the user ID list, the group ID and the
	/// group type enum. Duplicate or empty ID lists are passed through exactly as given, with no
	/// filtering on the client.
	/// </summary>
	public ResponseAddUserResult AddGroupUsers(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType)
	{
		CommandBuilder cb = NewCommand("AddGroupUsers")
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("groupID", groupID)
		.AddArgument<GroupsTypeEnum>("groupType", groupType);
		return base.SendCommand<ResponseAddUserResult>(cb);
	}
	
	/// <summary>
	/// Takes the same parameters, in the same order, as AddGroupUsers. It differs only in the
	/// command name and in expecting a ResponseAPP_Group back instead of ResponseAddUserResult.
	/// </summary>
	public ResponseAPP_Group AddGroupUsersWithLicenses(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType)
	{
		CommandBuilder cb = NewCommand("AddGroupUsersWithLicenses")
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("groupID", groupID)
		.AddArgument<GroupsTypeEnum>("groupType", groupType);
		return base.SendCommand<ResponseAPP_Group>(cb);
	}
	
	/// <summary>
	/// Sends six arguments, ending with the whole byte array added as one value, so the entire file
	/// travels in this single command. Neither the folder name nor the file name is checked here.
	/// </summary>
	public RemoteResponse BackupFile2(string folderName, string fileName, byte[] fileBytes)
	{
		CommandBuilder cb = NewCommand("BackupFile2")
		.AddArgumentSimple("folderName", folderName)
		.AddArgumentSimple("fileName", fileName)
		.AddArgument<byte[]>("fileBytes", fileBytes);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the location point object as the fourth argument and returns only a RemoteResponse.
	/// CommitCaptureLocationPoint2 sends the same object but receives a compact item back.
	/// </summary>
	public RemoteResponse CommitCaptureLocationPoint(APP_PostCaptureLocationPoint postCaptureLocationPoint)
	{
		CommandBuilder cb = NewCommand("CommitCaptureLocationPoint")
		.AddArgument<APP_PostCaptureLocationPoint>("postCaptureLocationPoint", postCaptureLocationPoint);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends exactly the same argument list as CommitCaptureLocationPoint under a different command
	/// name, and deserialises the reply as ResponseAPP_CaptureCompactItem.
	/// </summary>
	public ResponseAPP_CaptureCompactItem CommitCaptureLocationPoint2(APP_PostCaptureLocationPoint postCaptureLocationPoint)
	{
		CommandBuilder cb = NewCommand("CommitCaptureLocationPoint2")
		.AddArgument<APP_PostCaptureLocationPoint>("postCaptureLocationPoint", postCaptureLocationPoint);
		return base.SendCommand<ResponseAPP_CaptureCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends the site walk object as the fourth and last argument and returns a RemoteResponse.
	/// </summary>
	public RemoteResponse CommitCaptureSiteWalk2(APP_PostCaptureSiteWalk postCaptureSiteWalk)
	{
		CommandBuilder cb = NewCommand("CommitCaptureSiteWalk2")
		.AddArgument<APP_PostCaptureSiteWalk>("postCaptureSiteWalk", postCaptureSiteWalk);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends five arguments: the context values, the checklist object, and the hold points flag as
	/// a plain bool.
	/// </summary>
	public ResponseChecklistCompactItem CommitChecklist7(APP_PostChecklist checklist, bool isHoldPointsChecklist)
	{
		CommandBuilder cb = NewCommand("CommitChecklist7")
		.AddArgument<APP_PostChecklist>("checklist", checklist)
		.AddArgumentSimple<bool>("isHoldPointsChecklist", isHoldPointsChecklist);
		return base.SendCommand<ResponseChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends the registration object as the single caller argument after the context values, and
	/// returns a RemoteResponse.
	/// </summary>
	public RemoteResponse CommitControlPlanRegistration(APP_PostControlPlanRegistration controlPlanRegistration)
	{
		CommandBuilder cb = NewCommand("CommitControlPlanRegistration")
		.AddArgument<APP_PostControlPlanRegistration>("controlPlanRegistration", controlPlanRegistration);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the task object under the argument name task and returns the task response. SaveDraft3
	/// sends the same type under the name draft.
	/// </summary>
	public ResponseAPP_Task CommitTask5(APP_PostTask task)
	{
		CommandBuilder cb = NewCommand("CommitTask5")
		.AddArgument<APP_PostTask>("task", task);
		return base.SendCommand<ResponseAPP_Task>(cb);
	}
	
	/// <summary>
	/// Sends the profile object under the name data; GetUserProfile reads the same kind of data
	/// back as ResponseUserProfileData.
	/// </summary>
	public RemoteResponse CommitUserProfile(UserProfileData data)
	{
		CommandBuilder cb = NewCommand("CommitUserProfile")
		.AddArgument<UserProfileData>("data", data);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the requested slot count as a plain int and returns a list of strings. No range check
	/// happens here, so zero or negative counts reach the server exactly as given.
	/// </summary>
	public ResponseListString CreateBinaryStoreUploadSlots2(int numberOfSlots)
	{
		CommandBuilder cb = NewCommand("CreateBinaryStoreUploadSlots2")
		.AddArgumentSimple<int>("numberOfSlots", numberOfSlots);
		return base.SendCommand<ResponseListString>(cb);
	}
	
	/// <summary>
	/// Identifies the draft by a string under draftGuid, whereas GetDraft identifies one by an int
	/// draftID. Both are sent exactly as passed.
	/// </summary>
	public RemoteResponse DeleteDraft(string draftGuid)
	{
		CommandBuilder cb = NewCommand("DeleteDraft")
		.AddArgumentSimple("draftGuid", draftGuid);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends six arguments, the last being the file length as a long through
	/// AddArgumentSimple&lt;long&gt;, and returns a ResponseBoolean. It uses the same siteWalkGuid
	/// argument name as UploadCaptureSiteWalkFilePart.
	/// </summary>
	public ResponseBoolean DoesCaptureSiteWalkFilePartExist(string siteWalkGuid, string fileName, long fileLength)
	{
		CommandBuilder cb = NewCommand("DoesCaptureSiteWalkFilePartExist")
		.AddArgumentSimple("siteWalkGuid", siteWalkGuid)
		.AddArgumentSimple("fileName", fileName)
		.AddArgumentSimple<long>("fileLength", fileLength);
		return base.SendCommand<ResponseBoolean>(cb);
	}
	
	/// <summary>
	/// Sends the distribution list ID as the fourth argument and returns the same file list type as
	/// FileStoreGetFiles2.
	/// </summary>
	public ResponseListAPP_FileStoreFile FileStoreGetDistributionListFiles2(int distributionListID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetDistributionListFiles2")
		.AddArgumentSimple<int>("distributionListID", distributionListID);
		return base.SendCommand<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments, so the request carries only the three context values.
	/// </summary>
	public ResponseListAPP_DistributionList FileStoreGetDistributionLists2()
	{
		CommandBuilder cb = NewCommand("FileStoreGetDistributionLists2");
		return base.SendCommand<ResponseListAPP_DistributionList>(cb);
	}
	
	/// <summary>
	/// Sends the drawing ID list as one argument through AddArgument; an empty list is sent as it
	/// is.
	/// </summary>
	public ResponseListDrawingFileMapping FileStoreGetDrawingFileMappings(List<int> drawingIDs)
	{
		CommandBuilder cb = NewCommand("FileStoreGetDrawingFileMappings")
		.AddArgument<List<int>>("drawingIDs", drawingIDs);
		return base.SendCommand<ResponseListDrawingFileMapping>(cb);
	}
	
	/// <summary>
	/// Sends six arguments: upload ID, folder type enum, and the nullable list ID through
	/// AddArgument&lt;int?&gt;, so a null listID is passed on rather than replaced. How a null is
	/// encoded is left to CommandBuilder.
	/// </summary>
	public ResponseAPP_FileInformation FileStoreGetFileInformation3(int uploadID, APP_FileStoreFolderTypeEnum type, int? listID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFileInformation3")
		.AddArgumentSimple<int>("uploadID", uploadID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		return base.SendCommand<ResponseAPP_FileInformation>(cb);
	}
	
	/// <summary>
	/// Has the same shape as FileStoreGetFileInformation3, but the first caller argument is named
	/// areaFileRevisionID, and both return ResponseAPP_FileInformation.
	/// </summary>
	public ResponseAPP_FileInformation FileStoreGetFileInformation4(int areaFileRevisionID, APP_FileStoreFolderTypeEnum type, int? listID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFileInformation4")
		.AddArgumentSimple<int>("areaFileRevisionID", areaFileRevisionID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		return base.SendCommand<ResponseAPP_FileInformation>(cb);
	}
	
	/// <summary>
	/// The enum goes before the folder ID here, and FileStoreGetFilesByViewID follows the same
	/// order.
	/// </summary>
	public ResponseListAPP_FileStoreFile FileStoreGetFiles2(APP_FileStoreFolderTypeEnum type, int folderID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFiles2")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("folderID", folderID);
		return base.SendCommand<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Sends the folder type enum and then the view ID, giving five arguments in all, and returns
	/// the same file list type as FileStoreGetFiles2.
	/// </summary>
	public ResponseListAPP_FileStoreFile FileStoreGetFilesByViewID(APP_FileStoreFolderTypeEnum type, int viewID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFilesByViewID")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("viewID", viewID);
		return base.SendCommand<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Sends the folder type and latestLogID and returns a ResponseResult. The client does not
	/// compare the log ID with anything before sending it.
	/// </summary>
	public ResponseResult FileStoreGetFolders2(APP_FileStoreFolderTypeEnum type, int latestLogID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFolders2")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("latestLogID", latestLogID);
		return base.SendCommand<ResponseResult>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the log ID wrapped in a ResponseInt.
	/// </summary>
	public ResponseInt FileStoreGetLatestLogID()
	{
		CommandBuilder cb = NewCommand("FileStoreGetLatestLogID");
		return base.SendCommand<ResponseInt>(cb);
	}
	
	/// <summary>
	/// Sends a single data object as the fourth argument and returns
	/// ResponseAPP_FileStoreUpdatedFiles.
	/// </summary>
	public ResponseAPP_FileStoreUpdatedFiles FileStoreGetUpdatedFiles4(APP_FileStoreUpdatedFilesData data)
	{
		CommandBuilder cb = NewCommand("FileStoreGetUpdatedFiles4")
		.AddArgument<APP_FileStoreUpdatedFilesData>("data", data);
		return base.SendCommand<ResponseAPP_FileStoreUpdatedFiles>(cb);
	}
	
	/// <summary>
	/// Sends the file name string under filename, all lower case, and returns
	/// ResponseAPP_FileUpload.
	/// </summary>
	public ResponseAPP_FileUpload FileStoreGetUploadInfo3(string filename)
	{
		CommandBuilder cb = NewCommand("FileStoreGetUploadInfo3")
		.AddArgumentSimple("filename", filename);
		return base.SendCommand<ResponseAPP_FileUpload>(cb);
	}
	
	/// <summary>
	/// Sends the version set ID as the fourth argument; FileStoreGetVersionSets lists the sets
	/// themselves.
	/// </summary>
	public ResponseListAPP_FileStoreFile FileStoreGetVersionSetFiles(int versionSetID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetVersionSetFiles")
		.AddArgumentSimple<int>("versionSetID", versionSetID);
		return base.SendCommand<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the version set list.
	/// </summary>
	public ResponseListAPP_VersionSet FileStoreGetVersionSets()
	{
		CommandBuilder cb = NewCommand("FileStoreGetVersionSets");
		return base.SendCommand<ResponseListAPP_VersionSet>(cb);
	}
	
	/// <summary>
	/// Sends seven arguments: search text, folder type enum, container ID and the onlyThisFolder
	/// flag. An empty search string is passed on unchanged.
	/// </summary>
	public ResponseAPP_FileStoreSearch FileStoreSearch2(string search, APP_FileStoreFolderTypeEnum type, int containerID, bool onlyThisFolder)
	{
		CommandBuilder cb = NewCommand("FileStoreSearch2")
		.AddArgumentSimple("search", search)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("containerID", containerID)
		.AddArgumentSimple<bool>("onlyThisFolder", onlyThisFolder);
		return base.SendCommand<ResponseAPP_FileStoreSearch>(cb);
	}
	
	/// <summary>
	/// Sends the same seven arguments as FileStoreSearch2 plus searchInDocuments appended last,
	/// eight in all, and returns the same result type.
	/// </summary>
	public ResponseAPP_FileStoreSearch FileStoreSearch3(string search, APP_FileStoreFolderTypeEnum type, int containerID, bool onlyThisFolder, bool searchInDocuments)
	{
		CommandBuilder cb = NewCommand("FileStoreSearch3")
		.AddArgumentSimple("search", search)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("containerID", containerID)
		.AddArgumentSimple<bool>("onlyThisFolder", onlyThisFolder)
		.AddArgumentSimple<bool>("searchInDocuments", searchInDocuments);
		return base.SendCommand<ResponseAPP_FileStoreSearch>(cb);
	}
	
	/// <summary>
	/// Sends the upload data object as one argument and returns a RemoteResponse.
	/// </summary>
	public RemoteResponse FileStoreUpload(APP_FileUploadData data)
	{
		CommandBuilder cb = NewCommand("FileStoreUpload")
		.AddArgument<APP_FileUploadData>("data", data);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Adds the DateTime through AddArgument exactly as given; no conversion to UTC or local time
	/// happens in this method.
	/// </summary>
	public ResponseInt GetActiveAnnouncementCountSinceDateTime(DateTime fromDate)
	{
		CommandBuilder cb = NewCommand("GetActiveAnnouncementCountSinceDateTime")
		.AddArgument<DateTime>("fromDate", fromDate);
		return base.SendCommand<ResponseInt>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the announcement list.
	/// </summary>
	public ResponseListAPP_Announcement GetActiveAnnouncements()
	{
		CommandBuilder cb = NewCommand("GetActiveAnnouncements");
		return base.SendCommand<ResponseListAPP_Announcement>(cb);
	}
	
	/// <summary>
	/// Identifies the zone by an int zoneID, whereas the GetChecklistItemsForZone and
	/// GetTaskItemsForZone commands use a string zoneName.
	/// </summary>
	public ResponseAPP_ActivityItemsForZone GetActivitiesForZone(int zoneID)
	{
		CommandBuilder cb = NewCommand("GetActivitiesForZone")
		.AddArgumentSimple<int>("zoneID", zoneID);
		return base.SendCommand<ResponseAPP_ActivityItemsForZone>(cb);
	}
	
	/// <summary>
	/// Sends the activity ID under activityID, with an upper-case D.
	/// </summary>
	public ResponseAPP_ActivityBaseData GetActivityBaseData(int activityID)
	{
		CommandBuilder cb = NewCommand("GetActivityBaseData")
		.AddArgumentSimple<int>("activityID", activityID);
		return base.SendCommand<ResponseAPP_ActivityBaseData>(cb);
	}
	
	/// <summary>
	/// The argument name is activityId with a lower-case d, unlike activityID in
	/// GetActivityBaseData. Name strings are sent as written, so the two spellings must not be
	/// merged.
	/// </summary>
	public ResponseAPP_ViewActivityChat GetActivityChatData(int activityId)
	{
		CommandBuilder cb = NewCommand("GetActivityChatData")
		.AddArgumentSimple<int>("activityId", activityId);
		return base.SendCommand<ResponseAPP_ViewActivityChat>(cb);
	}
	
	/// <summary>
	/// Sends activityID, upper-case D, and returns the overview response.
	/// </summary>
	public ResponseAPP_ActivityOverview GetActivityOverview(int activityID)
	{
		CommandBuilder cb = NewCommand("GetActivityOverview")
		.AddArgumentSimple<int>("activityID", activityID);
		return base.SendCommand<ResponseAPP_ActivityOverview>(cb);
	}
	
	/// <summary>
	/// Sends the announcement ID as the fourth argument and returns a single announcement.
	/// </summary>
	public ResponseAPP_Announcement GetAnnouncement(int announcementID)
	{
		CommandBuilder cb = NewCommand("GetAnnouncement")
		.AddArgumentSimple<int>("announcementID", announcementID);
		return base.SendCommand<ResponseAPP_Announcement>(cb);
	}
	
	/// <summary>
	/// Sends nine arguments in this order: the context values, then building ID, room external ID,
	/// building base ID, and three room name strings. Null or empty strings are passed on
	/// unchanged.
	/// </summary>
	public ResponseAPP_DrawingBottomSheetItemDetails GetBottomSheetDetailsForRoom(int buildingID, string roomExternalID, int buildingBaseID, string roomDisplayName, string roomNumber, string roomName)
	{
		CommandBuilder cb = NewCommand("GetBottomSheetDetailsForRoom")
		.AddArgumentSimple<int>("buildingID", buildingID)
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("roomDisplayName", roomDisplayName)
		.AddArgumentSimple("roomNumber", roomNumber)
		.AddArgumentSimple("roomName", roomName);
		return base.SendCommand<ResponseAPP_DrawingBottomSheetItemDetails>(cb);
	}
	
	/// <summary>
	/// Sends the zone name list as one argument and returns a list of the same detail type that
	/// GetBottomSheetDetailsForRoom returns singly.
	/// </summary>
	public ResponseListAPP_DrawingBottomSheetItemDetails GetBottomSheetDetailsForZones(List<string> zoneNames)
	{
		CommandBuilder cb = NewCommand("GetBottomSheetDetailsForZones")
		.AddArgument<List<string>>("zoneNames", zoneNames);
		return base.SendCommand<ResponseListAPP_DrawingBottomSheetItemDetails>(cb);
	}

	
	/// <summary>
	/// Sends buildingBaseID before elementUniqueID and returns ResponseConditionalFolderImageTuple.
	/// </summary>
	public ResponseConditionalFolderImageTuple GetBuildingElementLandingDataContainsFiles(int buildingBaseID, string elementUniqueID)
	{
		CommandBuilder cb = NewCommand("GetBuildingElementLandingDataContainsFiles")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("elementUniqueID", elementUniqueID);
		return base.SendCommand<ResponseConditionalFolderImageTuple>(cb);
	}
	
	/// <summary>
	/// Sends the same two arguments in the same order as
	/// GetBuildingElementLandingDataContainsFiles, but returns ResponseAPP_LandingData.
	/// </summary>
	public ResponseAPP_LandingData GetBuildingElementLandingDataQR(int buildingBaseID, string elementUniqueID)
	{
		CommandBuilder cb = NewCommand("GetBuildingElementLandingDataQR")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("elementUniqueID", elementUniqueID);
		return base.SendCommand<ResponseAPP_LandingData>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the capture compact item list.
	/// </summary>
	public ResponseListAPP_CaptureCompactItem GetCaptureCompactItems()
	{
		CommandBuilder cb = NewCommand("GetCaptureCompactItems");
		return base.SendCommand<ResponseListAPP_CaptureCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends the point ID as the fourth argument and returns a single capture location point.
	/// </summary>
	public ResponseAPP_CaptureLocationPoint GetCaptureLocationPoint(int captureLocationPointID)
	{
		CommandBuilder cb = NewCommand("GetCaptureLocationPoint")
		.AddArgumentSimple<int>("captureLocationPointID", captureLocationPointID);
		return base.SendCommand<ResponseAPP_CaptureLocationPoint>(cb);
	}
	
	/// <summary>
	/// Sends one checklist ID and returns a single checklist view; GetChecklists2 fetches several
	/// at once.
	/// </summary>
	public ResponseAPP_ViewChecklist GetChecklist2(int checklistID)
	{
		CommandBuilder cb = NewCommand("GetChecklist2")
		.AddArgumentSimple<int>("checklistID", checklistID);
		return base.SendCommand<ResponseAPP_ViewChecklist>(cb);
	}
	
	/// <summary>
	/// Sends the identifier list as one argument and returns checklist compact items.
	/// </summary>
	public ResponseListChecklistCompactItem GetChecklistCompactItems5(List<ChecklistTypeIdentifier> identifiers)
	{
		CommandBuilder cb = NewCommand("GetChecklistCompactItems5")
		.AddArgument<List<ChecklistTypeIdentifier>>("identifiers", identifiers);
		return base.SendCommand<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends five arguments, the checklist ID list and then typeID, and returns the same type as
	/// GetChecklistCompactItems5.
	/// </summary>
	public ResponseListChecklistCompactItem GetChecklistCompactItemsByIDs(List<int> checklistIDs, int typeID)
	{
		CommandBuilder cb = NewCommand("GetChecklistCompactItemsByIDs")
		.AddArgument<List<int>>("checklistIDs", checklistIDs)
		.AddArgumentSimple<int>("typeID", typeID);
		return base.SendCommand<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the checklist configuration.
	/// </summary>
	public ResponseAPP_ChecklistConfiguration GetChecklistConfiguration()
	{
		CommandBuilder cb = NewCommand("GetChecklistConfiguration");
		return base.SendCommand<ResponseAPP_ChecklistConfiguration>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the checklist folder result.
	/// </summary>
	public ResponseAPP_ChecklistFolderResult GetChecklistFolders3()
	{
		CommandBuilder cb = NewCommand("GetChecklistFolders3");
		return base.SendCommand<ResponseAPP_ChecklistFolderResult>(cb);
	}
	
	/// <summary>
	/// Sends elementUniqueID before buildingBaseID, the reverse of the order used by the landing
	/// data commands.
	/// </summary>
	public ResponseListChecklistCompactItem GetChecklistItemsForElement(string elementUniqueID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForElement")
		.AddArgumentSimple("elementUniqueID", elementUniqueID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return base.SendCommand<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends roomExternalID before buildingBaseID, the reverse of GetRoomLandingDataQR.
	/// </summary>
	public ResponseListChecklistCompactItem GetChecklistItemsForRoom2(string roomExternalID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForRoom2")
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return base.SendCommand<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends a single view ID and returns checklist compact items.
	/// </summary>
	public ResponseListChecklistCompactItem GetChecklistItemsForViewID(int viewID)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForViewID")
		.AddArgumentSimple<int>("viewID", viewID);
		return base.SendCommand<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends a zone name string and returns checklist compact items.
	/// </summary>
	public ResponseListChecklistCompactItem GetChecklistItemsForZone(string zoneName)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForZone")
		.AddArgumentSimple("zoneName", zoneName);
		return base.SendCommand<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends the ID list as one argument and returns a list of checklist views.
	/// </summary>
	public ResponseListAPP_ViewChecklist GetChecklists2(List<int> checklistIDs)
	{
		CommandBuilder cb = NewCommand("GetChecklists2")
		.AddArgument<List<int>>("checklistIDs", checklistIDs);
		return base.SendCommand<ResponseListAPP_ViewChecklist>(cb);
	}
	
	/// <summary>
	/// Sends the template ID list as one argument and returns the template list.
	/// </summary>
	public ResponseListAPP_ChecklistTemplate GetChecklistTemplates(List<int> templateIDs)
	{
		CommandBuilder cb = NewCommand("GetChecklistTemplates")
		.AddArgument<List<int>>("templateIDs", templateIDs);
		return base.SendCommand<ResponseListAPP_ChecklistTemplate>(cb);
	}
	
	/// <summary>
	/// Uses the argument name activityId with a lower-case d, like GetActivityChatData.
	/// </summary>
	public ResponseListAPP_ViewActivityComments GetCommentsForActivity(int activityId)
	{
		CommandBuilder cb = NewCommand("GetCommentsForActivity")
		.AddArgumentSimple<int>("activityId", activityId);
		return base.SendCommand<ResponseListAPP_ViewActivityComments>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the control plan configuration.
	/// </summary>
	public ResponseAPP_ControlPlanConfiguration GetControlPlanConfiguration()
	{
		CommandBuilder cb = NewCommand("GetControlPlanConfiguration");
		return base.SendCommand<ResponseAPP_ControlPlanConfiguration>(cb);
	}
	
	/// <summary>
	/// Sends a list of ints under the singular name controlPlanItemID, exactly as written.
	/// </summary>
	public ResponseListAPP_ControlPlanItemExtentData GetControlPlanItemExtentData(List<int> controlPlanItemID)
	{
		CommandBuilder cb = NewCommand("GetControlPlanItemExtentData")
		.AddArgument<List<int>>("controlPlanItemID", controlPlanItemID);
		return base.SendCommand<ResponseListAPP_ControlPlanItemExtentData>(cb);
	}
	
	/// <summary>
	/// Sends activityID, upper-case D, and returns the activity's control plan items.
	/// </summary>
	public ResponseListAPP_ActivityControlPlanItem GetControlPlanItems(int activityID)
	{
		CommandBuilder cb = NewCommand("GetControlPlanItems")
		.AddArgumentSimple<int>("activityID", activityID);
		return base.SendCommand<ResponseListAPP_ActivityControlPlanItem>(cb);
	}
	
	/// <summary>
	/// Sends one reflected checklist ID; GetControlPlanRegistrations takes a list of them.
	/// </summary>
	public ResponseAPP_ControlPlanRegistration GetControlPlanRegistration(int reflectedChecklistID)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistration")
		.AddArgumentSimple<int>("reflectedChecklistID", reflectedChecklistID);
		return base.SendCommand<ResponseAPP_ControlPlanRegistration>(cb);
	}
	
	/// <summary>
	/// Sends the list under planItemIds and returns a list, although the command name is singular.
	/// </summary>
	public ResponseListControlPlanRegistrationCompactItem GetControlPlanRegistrationCompactItem(List<int> planItemIds)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrationCompactItem")
		.AddArgument<List<int>>("planItemIds", planItemIds);
		return base.SendCommand<ResponseListControlPlanRegistrationCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends five arguments, the registration ID list and then the registration type enum.
	/// </summary>
	public ResponseListControlPlanRegistrationCompactItem GetControlPlanRegistrationCompactItemsByIDs(List<int> registrationIDs, ControlPlanRegistrationTypeEnum type)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrationCompactItemsByIDs")
		.AddArgument<List<int>>("registrationIDs", registrationIDs)
		.AddArgument<ControlPlanRegistrationTypeEnum>("type", type);
		return base.SendCommand<ResponseListControlPlanRegistrationCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends the list of reflected checklist IDs and returns a registration list.
	/// </summary>
	public ResponseListAPP_ControlPlanRegistration GetControlPlanRegistrations(List<int> reflectedChecklistIDs)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrations")
		.AddArgument<List<int>>("reflectedChecklistIDs", reflectedChecklistIDs);
		return base.SendCommand<ResponseListAPP_ControlPlanRegistration>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns a list of strings.
	/// </summary>
	public ResponseListString GetCountriesForTrialRequest()
	{
		CommandBuilder cb = NewCommand("GetCountriesForTrialRequest");
		return base.SendCommand<ResponseListString>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns a list of waypoints.
	/// </summary>
	public ResponseListDroneWaypoint GetCurrentDronePath()
	{
		CommandBuilder cb = NewCommand("GetCurrentDronePath");
		return base.SendCommand<ResponseListDroneWaypoint>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the custom map type list.
	/// </summary>
	public ResponseListAPP_CustomMapType GetCustomMapTypes()
	{
		CommandBuilder cb = NewCommand("GetCustomMapTypes");
		return base.SendCommand<ResponseListAPP_CustomMapType>(cb);
	}
	
	/// <summary>
	/// Sends the ID under taskID, the same name that GetTask uses.
	/// </summary>
	public ResponseAPP_DailyLog GetDailyLog(int taskID)
	{
		CommandBuilder cb = NewCommand("GetDailyLog")
		.AddArgumentSimple<int>("taskID", taskID);
		return base.SendCommand<ResponseAPP_DailyLog>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the daily log list.
	/// </summary>
	public ResponseAPP_DailyLogList GetDailyLogList()
	{
		CommandBuilder cb = NewCommand("GetDailyLogList");
		return base.SendCommand<ResponseAPP_DailyLogList>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the daily log template.
	/// </summary>
	public ResponseAPP_DailyLogTemplate GetDailyLogTemplate()
	{
		CommandBuilder cb = NewCommand("GetDailyLogTemplate");
		return base.SendCommand<ResponseAPP_DailyLogTemplate>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments, like the other dashboard card commands except the latest files
	/// card.
	/// </summary>
	public ResponseAPP_DashboardActivitiesCard GetDashboardActivitiesCard()
	{
		CommandBuilder cb = NewCommand("GetDashboardActivitiesCard");
		return base.SendCommand<ResponseAPP_DashboardActivitiesCard>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the announcement card.
	/// </summary>
	public ResponseAPP_DashboardAnnouncementCard GetDashboardAnnouncementCard()
	{
		CommandBuilder cb = NewCommand("GetDashboardAnnouncementCard");
		return base.SendCommand<ResponseAPP_DashboardAnnouncementCard>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the daily log card.
	/// </summary>
	public ResponseAPP_DashboardDailyLogCard GetDashboardDailyLogCard()
	{
		CommandBuilder cb = NewCommand("GetDashboardDailyLogCard");
		return base.SendCommand<ResponseAPP_DashboardDailyLogCard>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the inbox card.
	/// </summary>
	public ResponseAPP_DashboardInboxCard GetDashboardInboxCard()
	{
		CommandBuilder cb = NewCommand("GetDashboardInboxCard");
		return base.SendCommand<ResponseAPP_DashboardInboxCard>(cb);
	}
	
	/// <summary>
	/// The only dashboard card command with a caller argument, a single bool.
	/// </summary>
	public ResponseAPP_DashboardLatestFilesCard GetDashboardLatestFilesCard(bool isBoxOnlyProject)
	{
		CommandBuilder cb = NewCommand("GetDashboardLatestFilesCard")
		.AddArgumentSimple<bool>("isBoxOnlyProject", isBoxOnlyProject);
		return base.SendCommand<ResponseAPP_DashboardLatestFilesCard>(cb);
	}
	
	/// <summary>
	/// Sends an int draftID and returns a ResponseData rather than a draft-specific type.
	/// </summary>
	public ResponseData GetDraft(int draftID)
	{
		CommandBuilder cb = NewCommand("GetDraft")
		.AddArgumentSimple<int>("draftID", draftID);
		return base.SendCommand<ResponseData>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the draft list.
	/// </summary>
	public ResponseListAPP_Draft GetDrafts2()
	{
		CommandBuilder cb = NewCommand("GetDrafts2");
		return base.SendCommand<ResponseListAPP_Draft>(cb);
	}
	
	/// <summary>
	/// Sends the draft ID list and returns a ResponseListData, the list counterpart of GetDraft's
	/// ResponseData.
	/// </summary>
	public ResponseListData GetDraftsData(List<int> draftIDs)
	{
		CommandBuilder cb = NewCommand("GetDraftsData")
		.AddArgument<List<int>>("draftIDs", draftIDs);
		return base.SendCommand<ResponseListData>(cb);
	}
	
	/// <summary>
	/// Sends six arguments, including the nullable listID through AddArgument&lt;int?&gt;, in the
	/// same style as FileStoreGetFileInformation3.
	/// </summary>
	public ResponseListAPP_DrawingLink GetDrawingLinks3(int drawingID, APP_FileStoreFolderTypeEnum type, int? listID)
	{
		CommandBuilder cb = NewCommand("GetDrawingLinks3")
		.AddArgumentSimple<int>("drawingID", drawingID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		return base.SendCommand<ResponseListAPP_DrawingLink>(cb);
	}
	
	/// <summary>
	/// Sends an area file revision ID and returns the same markup list type as
	/// GetDrawingMarkupsByDrawingID.
	/// </summary>
	public ResponseListAPP_DrawingMarkup GetDrawingMarkupsByAreaFileRevisionID(int areaFileRevisionID)
	{
		CommandBuilder cb = NewCommand("GetDrawingMarkupsByAreaFileRevisionID")
		.AddArgumentSimple<int>("areaFileRevisionID", areaFileRevisionID);
		return base.SendCommand<ResponseListAPP_DrawingMarkup>(cb);
	}
	
	/// <summary>
	/// Sends a drawing ID and returns the markup list.
	/// </summary>
	public ResponseListAPP_DrawingMarkup GetDrawingMarkupsByDrawingID(int drawingID)
	{
		CommandBuilder cb = NewCommand("GetDrawingMarkupsByDrawingID")
		.AddArgumentSimple<int>("drawingID", drawingID);
		return base.SendCommand<ResponseListAPP_DrawingMarkup>(cb);
	}
	
	/// <summary>
	/// Sends buildingBaseID as the only caller argument.
	/// </summary>
	public ResponseAPP_ElementFilters GetElementFilters(int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetElementFilters")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return base.SendCommand<ResponseAPP_ElementFilters>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the grid as a byte array response, which is not
	/// interpreted here.
	/// </summary>
	public ResponseArrayByte GetEPSGGrid()
	{
		CommandBuilder cb = NewCommand("GetEPSGGrid");
		return base.SendCommand<ResponseArrayByte>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns address book users.
	/// </summary>
	public ResponseListAPP_AddressBookUser GetFreeBimProjectUsers2()
	{
		CommandBuilder cb = NewCommand("GetFreeBimProjectUsers2");
		return base.SendCommand<ResponseListAPP_AddressBookUser>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments; SendFreeBimPromotionRequest is the matching write command.
	/// </summary>
	public ResponseAPP_FreeBimPromotion GetFreeBimPromotion()
	{
		CommandBuilder cb = NewCommand("GetFreeBimPromotion");
		return base.SendCommand<ResponseAPP_FreeBimPromotion>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the GIS compact item list.
	/// </summary>
	public ResponseListAPP_GisCompactItem GetGISCompactItems()
	{
		CommandBuilder cb = NewCommand("GetGISCompactItems");
		return base.SendCommand<ResponseListAPP_GisCompactItem>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the group list.
	/// </summary>
	public ResponseListAPP_Group GetGroups()
	{
		CommandBuilder cb = NewCommand("GetGroups");
		return base.SendCommand<ResponseListAPP_Group>(cb);
	}
	
	/// <summary>
	/// Takes a single int sent under the name areaFileIDs, placed between the folder type and the
	/// nullable listID, and returns one file.
	/// </summary>
	public ResponseAPP_FileStoreFile GetLatestFilesByAreaFileID(APP_FileStoreFolderTypeEnum type, int areaFileIDs, int? listID)
	{
		CommandBuilder cb = NewCommand("GetLatestFilesByAreaFileID")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("areaFileIDs", areaFileIDs)
		.AddArgument<int?>("listID", listID);
		return base.SendCommand<ResponseAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Sends six arguments, two ID lists and a template ID. NotifyTaskUsers takes the same first
	/// two lists plus the returned PDFs.
	/// </summary>
	public ResponseListTaskNotificationTemplatePDF GetNotifyTaskUserAttachmentUrls(List<int> taskIDs, List<int> siteUserIDs, int frontPageTemplateID)
	{
		CommandBuilder cb = NewCommand("GetNotifyTaskUserAttachmentUrls")
		.AddArgument<List<int>>("taskIDs", taskIDs)
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("frontPageTemplateID", frontPageTemplateID);
		return base.SendCommand<ResponseListTaskNotificationTemplatePDF>(cb);
	}
	
	/// <summary>
	/// Sends the IDs as a list of strings, not ints.
	/// </summary>
	public ResponseListAPP_PlannedChecklist GetPlannedChecklists(List<string> plannedChecklistIDs)
	{
		CommandBuilder cb = NewCommand("GetPlannedChecklists")
		.AddArgument<List<string>>("plannedChecklistIDs", plannedChecklistIDs);
		return base.SendCommand<ResponseListAPP_PlannedChecklist>(cb);
	}
	
	/// <summary>
	/// Sends a list of strings under plannedIDs and returns the same registration list type as
	/// GetControlPlanRegistrations.
	/// </summary>
	public ResponseListAPP_ControlPlanRegistration GetPlannedControlPlanRegistrations(List<string> plannedIDs)
	{
		CommandBuilder cb = NewCommand("GetPlannedControlPlanRegistrations")
		.AddArgument<List<string>>("plannedIDs", plannedIDs);
		return base.SendCommand<ResponseListAPP_ControlPlanRegistration>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns a string response.
	/// </summary>
	public ResponseString GetPrintServiceAddress()
	{
		CommandBuilder cb = NewCommand("GetPrintServiceAddress");
		return base.SendCommand<ResponseString>(cb);
	}
	
	/// <summary>
	/// The command name ends in 3 while the response type ends in 2. Each is used exactly as
	/// written.
	/// </summary>
	public ResponseProject2 GetProject3()
	{
		CommandBuilder cb = NewCommand("GetProject3");
		return base.SendCommand<ResponseProject2>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the project compact item list.
	/// </summary>
	public ResponseListProjectCompactItem3 GetProjectCompactItems3()
	{
		CommandBuilder cb = NewCommand("GetProjectCompactItems3");
		return base.SendCommand<ResponseListProjectCompactItem3>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the project configuration.
	/// </summary>
	public ResponseAPP_ProjectConfiguration GetProjectConfiguration()
	{
		CommandBuilder cb = NewCommand("GetProjectConfiguration");
		return base.SendCommand<ResponseAPP_ProjectConfiguration>(cb);
	}
	
	/// <summary>
	/// Sends requestedProjectID in addition to the projectID from NewCommand, so the two values may
	/// differ in one request.
	/// </summary>
	public ResponseString GetProjectServiceBaseUrl(int requestedProjectID)
	{
		CommandBuilder cb = NewCommand("GetProjectServiceBaseUrl")
		.AddArgumentSimple<int>("requestedProjectID", requestedProjectID);
		return base.SendCommand<ResponseString>(cb);
	}
	
	/// <summary>
	/// Sends the URL string unchanged; nothing is parsed or validated on the client.
	/// </summary>
	public ResponseAPP_DrawingQRInfo GetQRDrawingInfo(string url)
	{
		CommandBuilder cb = NewCommand("GetQRDrawingInfo")
		.AddArgumentSimple("url", url);
		return base.SendCommand<ResponseAPP_DrawingQRInfo>(cb);
	}
	
	/// <summary>
	/// Sends the role ID and returns the responsible details.
	/// </summary>
	public ResponseAPP_ResponsibleDetails GetResponsibleDetails(int roleID)
	{
		CommandBuilder cb = NewCommand("GetResponsibleDetails")
		.AddArgumentSimple<int>("roleID", roleID);
		return base.SendCommand<ResponseAPP_ResponsibleDetails>(cb);
	}
	
	/// <summary>
	/// Sends buildingBaseID before roomExternalID and returns the same landing data type as the
	/// element and zone variants.
	/// </summary>
	public ResponseAPP_LandingData GetRoomLandingDataQR(int buildingBaseID, string roomExternalID)
	{
		CommandBuilder cb = NewCommand("GetRoomLandingDataQR")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("roomExternalID", roomExternalID);
		return base.SendCommand<ResponseAPP_LandingData>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the site walk compact item list.
	/// </summary>
	public ResponseListAPP_SiteWalkCompactItem GetSiteWalkCaptureCompactItems()
	{
		CommandBuilder cb = NewCommand("GetSiteWalkCaptureCompactItems");
		return base.SendCommand<ResponseListAPP_SiteWalkCompactItem>(cb);
	}
	
	/// <summary>
	/// The single argument is named just id.
	/// </summary>
	public ResponseAPP_SiteWalk GetSiteWalkCapturePath2(int id)
	{
		CommandBuilder cb = NewCommand("GetSiteWalkCapturePath2")
		.AddArgumentSimple<int>("id", id);
		return base.SendCommand<ResponseAPP_SiteWalk>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments, so the sold unit comes only from the soldUnitID added by
	/// NewCommand.
	/// </summary>
	public ResponseListAPP_FileStoreFile GetSoldUnitFiles()
	{
		CommandBuilder cb = NewCommand("GetSoldUnitFiles");
		return base.SendCommand<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Sends one task ID; GetTasks fetches several at once.
	/// </summary>
	public ResponseAPP_Task GetTask(int taskID)
	{
		CommandBuilder cb = NewCommand("GetTask")
		.AddArgumentSimple<int>("taskID", taskID);
		return base.SendCommand<ResponseAPP_Task>(cb);
	}
	
	/// <summary>
	/// Sends a list of filter enums as one argument.
	/// </summary>
	public ResponseListTaskCompactItem GetTaskCompactItems4(List<FolderFilterKindEnum> filters)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItems4")
		.AddArgument<List<FolderFilterKindEnum>>("filters", filters);
		return base.SendCommand<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends the task ID list and returns compact items rather than the full tasks that GetTasks
	/// returns.
	/// </summary>
	public ResponseListTaskCompactItem GetTaskCompactItemsByTaskIDs(List<int> taskIDs)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItemsByTaskIDs")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		return base.SendCommand<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends one view ID and returns task compact items.
	/// </summary>
	public ResponseListTaskCompactItem GetTaskCompactItemsByViewID(int viewID)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItemsByViewID")
		.AddArgumentSimple<int>("viewID", viewID);
		return base.SendCommand<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the task configuration.
	/// </summary>
	public ResponseAPP_TaskConfiguration GetTaskConfiguration()
	{
		CommandBuilder cb = NewCommand("GetTaskConfiguration");
		return base.SendCommand<ResponseAPP_TaskConfiguration>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the task folder result.
	/// </summary>
	public ResponseAPP_TaskFolderResult GetTaskFolders2()
	{
		CommandBuilder cb = NewCommand("GetTaskFolders2");
		return base.SendCommand<ResponseAPP_TaskFolderResult>(cb);
	}
	
	/// <summary>
	/// Sends elementUniqueID before buildingBaseID, like GetChecklistItemsForElement.
	/// </summary>
	public ResponseListTaskCompactItem GetTaskItemsForBuildingElement(string elementUniqueID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForBuildingElement")
		.AddArgumentSimple("elementUniqueID", elementUniqueID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return base.SendCommand<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends roomExternalID before buildingBaseID, like GetChecklistItemsForRoom2.
	/// </summary>
	public ResponseListTaskCompactItem GetTaskItemsForRoom2(string roomExternalID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForRoom2")
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return base.SendCommand<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends one zone name string and returns task compact items.
	/// </summary>
	public ResponseListTaskCompactItem GetTaskItemsForZone(string zoneName)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForZone")
		.AddArgumentSimple("zoneName", zoneName);
		return base.SendCommand<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Sends the task ID list and returns full tasks.
	/// </summary>
	public ResponseListAPP_Task GetTasks(List<int> taskIDs)
	{
		CommandBuilder cb = NewCommand("GetTasks")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		return base.SendCommand<ResponseListAPP_Task>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments and returns the user activities.
	/// </summary>
	public ResponseAPP_UserActivities GetUserActivities()
	{
		CommandBuilder cb = NewCommand("GetUserActivities");
		return base.SendCommand<ResponseAPP_UserActivities>(cb);
	}
	
	/// <summary>
	/// Takes no caller arguments; CommitUserProfile is the matching write command.
	/// </summary>
	public ResponseUserProfileData GetUserProfile()
	{
		CommandBuilder cb = NewCommand("GetUserProfile");
		return base.SendCommand<ResponseUserProfileData>(cb);
	}
	
	/// <summary>
	/// Sends the task ID list and returns a single reminder response.
	/// </summary>
	public ResponseViewTaskReminder GetViewTaskReminder(List<int> taskIDs)
	{
		CommandBuilder cb = NewCommand("GetViewTaskReminder")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		return base.SendCommand<ResponseViewTaskReminder>(cb);
	}
	
	/// <summary>
	/// Sends one zone name string and returns landing data.
	/// </summary>
	public ResponseAPP_LandingData GetZoneLandingData(string zoneName)
	{
		CommandBuilder cb = NewCommand("GetZoneLandingData")
		.AddArgumentSimple("zoneName", zoneName);
		return base.SendCommand<ResponseAPP_LandingData>(cb);
	}
	
	/// <summary>
	/// Sends the email string as given; no format check is made here.
	/// </summary>
	public RemoteResponse InviteFreeBimUser(string invitationEmail)
	{
		CommandBuilder cb = NewCommand("InviteFreeBimUser")
		.AddArgumentSimple("invitationEmail", invitationEmail);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends fromTaskID and then toTaskID. Swapping the two values changes the request.
	/// </summary>
	public RemoteResponse LinkToExistingTask(int fromTaskID, int toTaskID)
	{
		CommandBuilder cb = NewCommand("LinkToExistingTask")
		.AddArgumentSimple<int>("fromTaskID", fromTaskID)
		.AddArgumentSimple<int>("toTaskID", toTaskID);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the database name and the whole file as one byte array argument, like BackupFile2.
	/// </summary>
	public RemoteResponse MigrationBackupDatabase(string databaseName, byte[] databaseFileBytes)
	{
		CommandBuilder cb = NewCommand("MigrationBackupDatabase")
		.AddArgumentSimple("databaseName", databaseName)
		.AddArgument<byte[]>("databaseFileBytes", databaseFileBytes);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends ten arguments: the context values, then two ID lists, the message, two flags, the PDF
	/// list and the template ID. The useFrontPageTemplate flag and the PDF list are sent
	/// independently of each other.
	/// </summary>
	public RemoteResponse NotifyTaskUsers(List<int> taskIDs, List<int> siteUserIDs, string message, bool logToTask, bool useFrontPageTemplate, List<TaskNotificationTemplatePDF> frontPagePDFs, int frontPageTemplateID)
	{
		CommandBuilder cb = NewCommand("NotifyTaskUsers")
		.AddArgument<List<int>>("taskIDs", taskIDs)
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple("message", message)
		.AddArgumentSimple<bool>("logToTask", logToTask)
		.AddArgumentSimple<bool>("useFrontPageTemplate", useFrontPageTemplate)
		.AddArgument<List<TaskNotificationTemplatePDF>>("frontPagePDFs", frontPagePDFs)
		.AddArgumentSimple<int>("frontPageTemplateID", frontPageTemplateID);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the checklist ID and the settings object, and returns a string response.
	/// </summary>
	public ResponseString PrintChecklist(int checklistID, ChecklistExportSettings settings)
	{
		CommandBuilder cb = NewCommand("PrintChecklist")
		.AddArgumentSimple<int>("checklistID", checklistID)
		.AddArgument<ChecklistExportSettings>("settings", settings);
		return base.SendCommand<ResponseString>(cb);
	}
	
	/// <summary>
	/// Sends six arguments, the task ID and two bools, and returns a string response.
	/// </summary>
	public ResponseString PrintPdfReport(int taskID, bool includeAttachments, bool largeImages)
	{
		CommandBuilder cb = NewCommand("PrintPdfReport")
		.AddArgumentSimple<int>("taskID", taskID)
		.AddArgumentSimple<bool>("includeAttachments", includeAttachments)
		.AddArgumentSimple<bool>("largeImages", largeImages);
		return base.SendCommand<ResponseString>(cb);
	}
	
	/// <summary>
	/// Like AcceptInvitation, sends only the context arguments.
	/// </summary>
	public RemoteResponse RejectInvitation()
	{
		CommandBuilder cb = NewCommand("RejectInvitation");
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the message string as given and returns a RemoteResponse.
	/// </summary>
	public RemoteResponse ReportError(string message)
	{
		CommandBuilder cb = NewCommand("ReportError")
		.AddArgumentSimple("message", message);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends eight arguments: the task ID, then four strings. None of them is checked here.
	/// </summary>
	public RemoteResponse RequestExternalInputForTask(int taskID, string email, string name, string companyName, string message)
	{
		CommandBuilder cb = NewCommand("RequestExternalInputForTask")
		.AddArgumentSimple<int>("taskID", taskID)
		.AddArgumentSimple("email", email)
		.AddArgumentSimple("name", name)
		.AddArgumentSimple("companyName", companyName)
		.AddArgumentSimple("message", message);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends an APP_PostTask under the name draft and returns the saved draft.
	/// </summary>
	public ResponseAPP_Draft SaveDraft3(APP_PostTask draft)
	{
		CommandBuilder cb = NewCommand("SaveDraft3")
		.AddArgument<APP_PostTask>("draft", draft);
		return base.SendCommand<ResponseAPP_Draft>(cb);
	}
	
	/// <summary>
	/// Sends the request object and returns a RemoteResponse.
	/// </summary>
	public RemoteResponse SendFreeBimPromotionRequest(APP_FreeBimPromotionRequest request)
	{
		CommandBuilder cb = NewCommand("SendFreeBimPromotionRequest")
		.AddArgument<APP_FreeBimPromotionRequest>("request", request);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends activityId, lower-case d, and the status enum through AddArgument.
	/// </summary>
	public RemoteResponse SetStatusForActivity(int activityId, ActivityStatusEnum status)
	{
		CommandBuilder cb = NewCommand("SetStatusForActivity")
		.AddArgumentSimple<int>("activityId", activityId)
		.AddArgument<ActivityStatusEnum>("status", status);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the ID under id and the new title string.
	/// </summary>
	public RemoteResponse UpdateQuickField2(int id, string title)
	{
		CommandBuilder cb = NewCommand("UpdateQuickField2")
		.AddArgumentSimple<int>("id", id)
		.AddArgumentSimple("title", title);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Sends the site walk GUID and the file part object. DoesCaptureSiteWalkFilePartExist uses the
	/// same GUID argument name.
	/// </summary>
	public RemoteResponse UploadCaptureSiteWalkFilePart(string siteWalkGuid, APP_CaptureSiteWalkFilePart filePart)
	{
		CommandBuilder cb = NewCommand("UploadCaptureSiteWalkFilePart")
		.AddArgumentSimple("siteWalkGuid", siteWalkGuid)
		.AddArgument<APP_CaptureSiteWalkFilePart>("filePart", filePart);
		return base.SendCommand<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// First of the Begin forms: each builds the same command as its blocking counterpart and
	/// passes the builder with errorhandler and callback to BeginSendCommand. Nothing is returned,
	/// so the result reaches the caller only through whichever handler BeginSendCommand calls. The
	/// error handler's XElement parameter is filled by the base class.
	/// </summary>
	public void BeginAcceptInvitation(Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("AcceptInvitation");
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Builds the same four-argument command as AddCommentToActivity; the callback is typed for
	/// ResponseAPP_ViewActivityComment.
	/// </summary>
	public void BeginAddCommentToActivity(APP_PostActivityComment postActivityComment, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ViewActivityComment> callback)
	{
		CommandBuilder cb = NewCommand("AddCommentToActivity")
		.AddArgument<APP_PostActivityComment>("postActivityComment", postActivityComment);
		this.BeginSendCommand<ResponseAPP_ViewActivityComment>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Builds the same six-argument command as AddGroupUsers before passing both handlers on.
	/// </summary>
	public void BeginAddGroupUsers(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType, Action<Exception, XElement> errorhandler, Action<ResponseAddUserResult> callback)
	{
		CommandBuilder cb = NewCommand("AddGroupUsers")
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("groupID", groupID)
		.AddArgument<GroupsTypeEnum>("groupType", groupType);
		this.BeginSendCommand<ResponseAddUserResult>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same arguments as BeginAddGroupUsers; only the command name and the callback's response type
	/// differ.
	/// </summary>
	public void BeginAddGroupUsersWithLicenses(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType, Action<Exception, XElement> errorhandler, Action<ResponseAPP_Group> callback)
	{
		CommandBuilder cb = NewCommand("AddGroupUsersWithLicenses")
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("groupID", groupID)
		.AddArgument<GroupsTypeEnum>("groupType", groupType);
		this.BeginSendCommand<ResponseAPP_Group>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Builds the same command as BackupFile2, with the whole byte array as one argument.
	/// </summary>
	public void BeginBackupFile2(string folderName, string fileName, byte[] fileBytes, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("BackupFile2")
		.AddArgumentSimple("folderName", folderName)
		.AddArgumentSimple("fileName", fileName)
		.AddArgument<byte[]>("fileBytes", fileBytes);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as CommitCaptureLocationPoint; the callback receives a RemoteResponse.
	/// </summary>
	public void BeginCommitCaptureLocationPoint(APP_PostCaptureLocationPoint postCaptureLocationPoint, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("CommitCaptureLocationPoint")
		.AddArgument<APP_PostCaptureLocationPoint>("postCaptureLocationPoint", postCaptureLocationPoint);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same arguments as BeginCommitCaptureLocationPoint; the callback is typed for the compact
	/// item reply.
	/// </summary>
	public void BeginCommitCaptureLocationPoint2(APP_PostCaptureLocationPoint postCaptureLocationPoint, Action<Exception, XElement> errorhandler, Action<ResponseAPP_CaptureCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("CommitCaptureLocationPoint2")
		.AddArgument<APP_PostCaptureLocationPoint>("postCaptureLocationPoint", postCaptureLocationPoint);
		this.BeginSendCommand<ResponseAPP_CaptureCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as CommitCaptureSiteWalk2, handed to BeginSendCommand with both handlers.
	/// </summary>
	public void BeginCommitCaptureSiteWalk2(APP_PostCaptureSiteWalk postCaptureSiteWalk, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("CommitCaptureSiteWalk2")
		.AddArgument<APP_PostCaptureSiteWalk>("postCaptureSiteWalk", postCaptureSiteWalk);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same five-argument command as CommitChecklist7.
	/// </summary>
	public void BeginCommitChecklist7(APP_PostChecklist checklist, bool isHoldPointsChecklist, Action<Exception, XElement> errorhandler, Action<ResponseChecklistCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("CommitChecklist7")
		.AddArgument<APP_PostChecklist>("checklist", checklist)
		.AddArgumentSimple<bool>("isHoldPointsChecklist", isHoldPointsChecklist);
		this.BeginSendCommand<ResponseChecklistCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as CommitControlPlanRegistration, handed on with both handlers.
	/// </summary>
	public void BeginCommitControlPlanRegistration(APP_PostControlPlanRegistration controlPlanRegistration, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("CommitControlPlanRegistration")
		.AddArgument<APP_PostControlPlanRegistration>("controlPlanRegistration", controlPlanRegistration);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as CommitTask5; the callback is typed for ResponseAPP_Task.
	/// </summary>
	public void BeginCommitTask5(APP_PostTask task, Action<Exception, XElement> errorhandler, Action<ResponseAPP_Task> callback)
	{
		CommandBuilder cb = NewCommand("CommitTask5")
		.AddArgument<APP_PostTask>("task", task);
		this.BeginSendCommand<ResponseAPP_Task>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as CommitUserProfile, handed on with both handlers.
	/// </summary>
	public void BeginCommitUserProfile(UserProfileData data, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("CommitUserProfile")
		.AddArgument<UserProfileData>("data", data);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as CreateBinaryStoreUploadSlots2; the slot count is not checked here either.
	/// </summary>
	public void BeginCreateBinaryStoreUploadSlots2(int numberOfSlots, Action<Exception, XElement> errorhandler, Action<ResponseListString> callback)
	{
		CommandBuilder cb = NewCommand("CreateBinaryStoreUploadSlots2")
		.AddArgumentSimple<int>("numberOfSlots", numberOfSlots);
		this.BeginSendCommand<ResponseListString>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as DeleteDraft, with the draft identified by a string.
	/// </summary>
	public void BeginDeleteDraft(string draftGuid, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("DeleteDraft")
		.AddArgumentSimple("draftGuid", draftGuid);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same six-argument command as DoesCaptureSiteWalkFilePartExist, with the length sent as a
	/// long.
	/// </summary>
	public void BeginDoesCaptureSiteWalkFilePartExist(string siteWalkGuid, string fileName, long fileLength, Action<Exception, XElement> errorhandler, Action<ResponseBoolean> callback)
	{
		CommandBuilder cb = NewCommand("DoesCaptureSiteWalkFilePartExist")
		.AddArgumentSimple("siteWalkGuid", siteWalkGuid)
		.AddArgumentSimple("fileName", fileName)
		.AddArgumentSimple<long>("fileLength", fileLength);
		this.BeginSendCommand<ResponseBoolean>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetDistributionListFiles2, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetDistributionListFiles2(int distributionListID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_FileStoreFile> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetDistributionListFiles2")
		.AddArgumentSimple<int>("distributionListID", distributionListID);
		this.BeginSendCommand<ResponseListAPP_FileStoreFile>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetDistributionLists2(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_DistributionList> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetDistributionLists2");
		this.BeginSendCommand<ResponseListAPP_DistributionList>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetDrawingFileMappings, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetDrawingFileMappings(List<int> drawingIDs, Action<Exception, XElement> errorhandler, Action<ResponseListDrawingFileMapping> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetDrawingFileMappings")
		.AddArgument<List<int>>("drawingIDs", drawingIDs);
		this.BeginSendCommand<ResponseListDrawingFileMapping>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFileInformation3, including the nullable listID.
	/// </summary>
	public void BeginFileStoreGetFileInformation3(int uploadID, APP_FileStoreFolderTypeEnum type, int? listID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_FileInformation> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFileInformation3")
		.AddArgumentSimple<int>("uploadID", uploadID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		this.BeginSendCommand<ResponseAPP_FileInformation>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFileInformation4, including the nullable listID.
	/// </summary>
	public void BeginFileStoreGetFileInformation4(int areaFileRevisionID, APP_FileStoreFolderTypeEnum type, int? listID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_FileInformation> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFileInformation4")
		.AddArgumentSimple<int>("areaFileRevisionID", areaFileRevisionID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		this.BeginSendCommand<ResponseAPP_FileInformation>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFiles2, with the enum first.
	/// </summary>
	public void BeginFileStoreGetFiles2(APP_FileStoreFolderTypeEnum type, int folderID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_FileStoreFile> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFiles2")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("folderID", folderID);
		this.BeginSendCommand<ResponseListAPP_FileStoreFile>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFilesByViewID, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetFilesByViewID(APP_FileStoreFolderTypeEnum type, int viewID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_FileStoreFile> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFilesByViewID")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("viewID", viewID);
		this.BeginSendCommand<ResponseListAPP_FileStoreFile>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFolders2, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetFolders2(APP_FileStoreFolderTypeEnum type, int latestLogID, Action<Exception, XElement> errorhandler, Action<ResponseResult> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFolders2")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("latestLogID", latestLogID);
		this.BeginSendCommand<ResponseResult>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only; the callback receives a ResponseInt.
	/// </summary>
	public void BeginFileStoreGetLatestLogID(Action<Exception, XElement> errorhandler, Action<ResponseInt> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetLatestLogID");
		this.BeginSendCommand<ResponseInt>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetUpdatedFiles4, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetUpdatedFiles4(APP_FileStoreUpdatedFilesData data, Action<Exception, XElement> errorhandler, Action<ResponseAPP_FileStoreUpdatedFiles> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetUpdatedFiles4")
		.AddArgument<APP_FileStoreUpdatedFilesData>("data", data);
		this.BeginSendCommand<ResponseAPP_FileStoreUpdatedFiles>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetUploadInfo3, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetUploadInfo3(string filename, Action<Exception, XElement> errorhandler, Action<ResponseAPP_FileUpload> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetUploadInfo3")
		.AddArgumentSimple("filename", filename);
		this.BeginSendCommand<ResponseAPP_FileUpload>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreGetVersionSetFiles, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetVersionSetFiles(int versionSetID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_FileStoreFile> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetVersionSetFiles")
		.AddArgumentSimple<int>("versionSetID", versionSetID);
		this.BeginSendCommand<ResponseListAPP_FileStoreFile>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginFileStoreGetVersionSets(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_VersionSet> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreGetVersionSets");
		this.BeginSendCommand<ResponseListAPP_VersionSet>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same seven-argument command as FileStoreSearch2.
	/// </summary>
	public void BeginFileStoreSearch2(string search, APP_FileStoreFolderTypeEnum type, int containerID, bool onlyThisFolder, Action<Exception, XElement> errorhandler, Action<ResponseAPP_FileStoreSearch> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreSearch2")
		.AddArgumentSimple("search", search)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("containerID", containerID)
		.AddArgumentSimple<bool>("onlyThisFolder", onlyThisFolder);
		this.BeginSendCommand<ResponseAPP_FileStoreSearch>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same eight-argument command as FileStoreSearch3.
	/// </summary>
	public void BeginFileStoreSearch3(string search, APP_FileStoreFolderTypeEnum type, int containerID, bool onlyThisFolder, bool searchInDocuments, Action<Exception, XElement> errorhandler, Action<ResponseAPP_FileStoreSearch> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreSearch3")
		.AddArgumentSimple("search", search)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("containerID", containerID)
		.AddArgumentSimple<bool>("onlyThisFolder", onlyThisFolder)
		.AddArgumentSimple<bool>("searchInDocuments", searchInDocuments);
		this.BeginSendCommand<ResponseAPP_FileStoreSearch>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as FileStoreUpload, handed on with both handlers.
	/// </summary>
	public void BeginFileStoreUpload(APP_FileUploadData data, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("FileStoreUpload")
		.AddArgument<APP_FileUploadData>("data", data);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetActiveAnnouncementCountSinceDateTime, with the DateTime left unconverted.
	/// </summary>
	public void BeginGetActiveAnnouncementCountSinceDateTime(DateTime fromDate, Action<Exception, XElement> errorhandler, Action<ResponseInt> callback)
	{
		CommandBuilder cb = NewCommand("GetActiveAnnouncementCountSinceDateTime")
		.AddArgument<DateTime>("fromDate", fromDate);
		this.BeginSendCommand<ResponseInt>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetActiveAnnouncements(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_Announcement> callback)
	{
		CommandBuilder cb = NewCommand("GetActiveAnnouncements");
		this.BeginSendCommand<ResponseListAPP_Announcement>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetActivitiesForZone, with an int zone ID.
	/// </summary>
	public void BeginGetActivitiesForZone(int zoneID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ActivityItemsForZone> callback)
	{
		CommandBuilder cb = NewCommand("GetActivitiesForZone")
		.AddArgumentSimple<int>("zoneID", zoneID);
		this.BeginSendCommand<ResponseAPP_ActivityItemsForZone>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetActivityBaseData, handed on with both handlers.
	/// </summary>
	public void BeginGetActivityBaseData(int activityID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ActivityBaseData> callback)
	{
		CommandBuilder cb = NewCommand("GetActivityBaseData")
		.AddArgumentSimple<int>("activityID", activityID);
		this.BeginSendCommand<ResponseAPP_ActivityBaseData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetActivityChatData, keeping the lower-case activityId name.
	/// </summary>
	public void BeginGetActivityChatData(int activityId, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ViewActivityChat> callback)
	{
		CommandBuilder cb = NewCommand("GetActivityChatData")
		.AddArgumentSimple<int>("activityId", activityId);
		this.BeginSendCommand<ResponseAPP_ViewActivityChat>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetActivityOverview, handed on with both handlers.
	/// </summary>
	public void BeginGetActivityOverview(int activityID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ActivityOverview> callback)
	{
		CommandBuilder cb = NewCommand("GetActivityOverview")
		.AddArgumentSimple<int>("activityID", activityID);
		this.BeginSendCommand<ResponseAPP_ActivityOverview>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetAnnouncement, handed on with both handlers.
	/// </summary>
	public void BeginGetAnnouncement(int announcementID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_Announcement> callback)
	{
		CommandBuilder cb = NewCommand("GetAnnouncement")
		.AddArgumentSimple<int>("announcementID", announcementID);
		this.BeginSendCommand<ResponseAPP_Announcement>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same nine-argument command, in the same order, as GetBottomSheetDetailsForRoom.
	/// </summary>
	public void BeginGetBottomSheetDetailsForRoom(int buildingID, string roomExternalID, int buildingBaseID, string roomDisplayName, string roomNumber, string roomName, Action<Exception, XElement> errorhandler, Action<ResponseAPP_DrawingBottomSheetItemDetails> callback)
	{
		CommandBuilder cb = NewCommand("GetBottomSheetDetailsForRoom")
		.AddArgumentSimple<int>("buildingID", buildingID)
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("roomDisplayName", roomDisplayName)
		.AddArgumentSimple("roomNumber", roomNumber)
		.AddArgumentSimple("roomName", roomName);
		this.BeginSendCommand<ResponseAPP_DrawingBottomSheetItemDetails>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetBottomSheetDetailsForZones, handed on with both handlers.
	/// </summary>
	public void BeginGetBottomSheetDetailsForZones(List<string> zoneNames, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_DrawingBottomSheetItemDetails> callback)
	{
		CommandBuilder cb = NewCommand("GetBottomSheetDetailsForZones")
		.AddArgument<List<string>>("zoneNames", zoneNames);
		this.BeginSendCommand<ResponseListAPP_DrawingBottomSheetItemDetails>(cb, errorhandler, callback);
	}



	/// <summary>
	/// Same command as GetBuildingElementLandingDataContainsFiles, handed on with both handlers.
	/// </summary>
	public void BeginGetBuildingElementLandingDataContainsFiles(int buildingBaseID, string elementUniqueID, Action<Exception, XElement> errorhandler, Action<ResponseConditionalFolderImageTuple> callback)
	{
		CommandBuilder cb = NewCommand("GetBuildingElementLandingDataContainsFiles")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("elementUniqueID", elementUniqueID);
		this.BeginSendCommand<ResponseConditionalFolderImageTuple>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetBuildingElementLandingDataQR, handed on with both handlers.
	/// </summary>
	public void BeginGetBuildingElementLandingDataQR(int buildingBaseID, string elementUniqueID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_LandingData> callback)
	{
		CommandBuilder cb = NewCommand("GetBuildingElementLandingDataQR")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("elementUniqueID", elementUniqueID);
		this.BeginSendCommand<ResponseAPP_LandingData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetCaptureCompactItems(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_CaptureCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetCaptureCompactItems");
		this.BeginSendCommand<ResponseListAPP_CaptureCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetCaptureLocationPoint, handed on with both handlers.
	/// </summary>
	public void BeginGetCaptureLocationPoint(int captureLocationPointID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_CaptureLocationPoint> callback)
	{
		CommandBuilder cb = NewCommand("GetCaptureLocationPoint")
		.AddArgumentSimple<int>("captureLocationPointID", captureLocationPointID);
		this.BeginSendCommand<ResponseAPP_CaptureLocationPoint>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklist2, handed on with both handlers.
	/// </summary>
	public void BeginGetChecklist2(int checklistID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ViewChecklist> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklist2")
		.AddArgumentSimple<int>("checklistID", checklistID);
		this.BeginSendCommand<ResponseAPP_ViewChecklist>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklistCompactItems5, handed on with both handlers.
	/// </summary>
	public void BeginGetChecklistCompactItems5(List<ChecklistTypeIdentifier> identifiers, Action<Exception, XElement> errorhandler, Action<ResponseListChecklistCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistCompactItems5")
		.AddArgument<List<ChecklistTypeIdentifier>>("identifiers", identifiers);
		this.BeginSendCommand<ResponseListChecklistCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same five-argument command as GetChecklistCompactItemsByIDs.
	/// </summary>
	public void BeginGetChecklistCompactItemsByIDs(List<int> checklistIDs, int typeID, Action<Exception, XElement> errorhandler, Action<ResponseListChecklistCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistCompactItemsByIDs")
		.AddArgument<List<int>>("checklistIDs", checklistIDs)
		.AddArgumentSimple<int>("typeID", typeID);
		this.BeginSendCommand<ResponseListChecklistCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetChecklistConfiguration(Action<Exception, XElement> errorhandler, Action<ResponseAPP_ChecklistConfiguration> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistConfiguration");
		this.BeginSendCommand<ResponseAPP_ChecklistConfiguration>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetChecklistFolders3(Action<Exception, XElement> errorhandler, Action<ResponseAPP_ChecklistFolderResult> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistFolders3");
		this.BeginSendCommand<ResponseAPP_ChecklistFolderResult>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForElement, with the element ID first.
	/// </summary>
	public void BeginGetChecklistItemsForElement(string elementUniqueID, int buildingBaseID, Action<Exception, XElement> errorhandler, Action<ResponseListChecklistCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForElement")
		.AddArgumentSimple("elementUniqueID", elementUniqueID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		this.BeginSendCommand<ResponseListChecklistCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForRoom2, with the room ID first.
	/// </summary>
	public void BeginGetChecklistItemsForRoom2(string roomExternalID, int buildingBaseID, Action<Exception, XElement> errorhandler, Action<ResponseListChecklistCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForRoom2")
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		this.BeginSendCommand<ResponseListChecklistCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForViewID, handed on with both handlers.
	/// </summary>
	public void BeginGetChecklistItemsForViewID(int viewID, Action<Exception, XElement> errorhandler, Action<ResponseListChecklistCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForViewID")
		.AddArgumentSimple<int>("viewID", viewID);
		this.BeginSendCommand<ResponseListChecklistCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForZone, handed on with both handlers.
	/// </summary>
	public void BeginGetChecklistItemsForZone(string zoneName, Action<Exception, XElement> errorhandler, Action<ResponseListChecklistCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForZone")
		.AddArgumentSimple("zoneName", zoneName);
		this.BeginSendCommand<ResponseListChecklistCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklists2, handed on with both handlers.
	/// </summary>
	public void BeginGetChecklists2(List<int> checklistIDs, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_ViewChecklist> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklists2")
		.AddArgument<List<int>>("checklistIDs", checklistIDs);
		this.BeginSendCommand<ResponseListAPP_ViewChecklist>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetChecklistTemplates, handed on with both handlers.
	/// </summary>
	public void BeginGetChecklistTemplates(List<int> templateIDs, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_ChecklistTemplate> callback)
	{
		CommandBuilder cb = NewCommand("GetChecklistTemplates")
		.AddArgument<List<int>>("templateIDs", templateIDs);
		this.BeginSendCommand<ResponseListAPP_ChecklistTemplate>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetCommentsForActivity, keeping the lower-case activityId name.
	/// </summary>
	public void BeginGetCommentsForActivity(int activityId, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_ViewActivityComments> callback)
	{
		CommandBuilder cb = NewCommand("GetCommentsForActivity")
		.AddArgumentSimple<int>("activityId", activityId);
		this.BeginSendCommand<ResponseListAPP_ViewActivityComments>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetControlPlanConfiguration(Action<Exception, XElement> errorhandler, Action<ResponseAPP_ControlPlanConfiguration> callback)
	{
		CommandBuilder cb = NewCommand("GetControlPlanConfiguration");
		this.BeginSendCommand<ResponseAPP_ControlPlanConfiguration>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetControlPlanItemExtentData, with the list under the singular name.
	/// </summary>
	public void BeginGetControlPlanItemExtentData(List<int> controlPlanItemID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_ControlPlanItemExtentData> callback)
	{
		CommandBuilder cb = NewCommand("GetControlPlanItemExtentData")
		.AddArgument<List<int>>("controlPlanItemID", controlPlanItemID);
		this.BeginSendCommand<ResponseListAPP_ControlPlanItemExtentData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetControlPlanItems, handed on with both handlers.
	/// </summary>
	public void BeginGetControlPlanItems(int activityID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_ActivityControlPlanItem> callback)
	{
		CommandBuilder cb = NewCommand("GetControlPlanItems")
		.AddArgumentSimple<int>("activityID", activityID);
		this.BeginSendCommand<ResponseListAPP_ActivityControlPlanItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetControlPlanRegistration, handed on with both handlers.
	/// </summary>
	public void BeginGetControlPlanRegistration(int reflectedChecklistID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ControlPlanRegistration> callback)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistration")
		.AddArgumentSimple<int>("reflectedChecklistID", reflectedChecklistID);
		this.BeginSendCommand<ResponseAPP_ControlPlanRegistration>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetControlPlanRegistrationCompactItem, handed on with both handlers.
	/// </summary>
	public void BeginGetControlPlanRegistrationCompactItem(List<int> planItemIds, Action<Exception, XElement> errorhandler, Action<ResponseListControlPlanRegistrationCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrationCompactItem")
		.AddArgument<List<int>>("planItemIds", planItemIds);
		this.BeginSendCommand<ResponseListControlPlanRegistrationCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same five-argument command as GetControlPlanRegistrationCompactItemsByIDs.
	/// </summary>
	public void BeginGetControlPlanRegistrationCompactItemsByIDs(List<int> registrationIDs, ControlPlanRegistrationTypeEnum type, Action<Exception, XElement> errorhandler, Action<ResponseListControlPlanRegistrationCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrationCompactItemsByIDs")
		.AddArgument<List<int>>("registrationIDs", registrationIDs)
		.AddArgument<ControlPlanRegistrationTypeEnum>("type", type);
		this.BeginSendCommand<ResponseListControlPlanRegistrationCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetControlPlanRegistrations, handed on with both handlers.
	/// </summary>
	public void BeginGetControlPlanRegistrations(List<int> reflectedChecklistIDs, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_ControlPlanRegistration> callback)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrations")
		.AddArgument<List<int>>("reflectedChecklistIDs", reflectedChecklistIDs);
		this.BeginSendCommand<ResponseListAPP_ControlPlanRegistration>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetCountriesForTrialRequest(Action<Exception, XElement> errorhandler, Action<ResponseListString> callback)
	{
		CommandBuilder cb = NewCommand("GetCountriesForTrialRequest");
		this.BeginSendCommand<ResponseListString>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetCurrentDronePath(Action<Exception, XElement> errorhandler, Action<ResponseListDroneWaypoint> callback)
	{
		CommandBuilder cb = NewCommand("GetCurrentDronePath");
		this.BeginSendCommand<ResponseListDroneWaypoint>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetCustomMapTypes(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_CustomMapType> callback)
	{
		CommandBuilder cb = NewCommand("GetCustomMapTypes");
		this.BeginSendCommand<ResponseListAPP_CustomMapType>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetDailyLog, handed on with both handlers.
	/// </summary>
	public void BeginGetDailyLog(int taskID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_DailyLog> callback)
	{
		CommandBuilder cb = NewCommand("GetDailyLog")
		.AddArgumentSimple<int>("taskID", taskID);
		this.BeginSendCommand<ResponseAPP_DailyLog>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetDailyLogList(Action<Exception, XElement> errorhandler, Action<ResponseAPP_DailyLogList> callback)
	{
		CommandBuilder cb = NewCommand("GetDailyLogList");
		this.BeginSendCommand<ResponseAPP_DailyLogList>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetDailyLogTemplate(Action<Exception, XElement> errorhandler, Action<ResponseAPP_DailyLogTemplate> callback)
	{
		CommandBuilder cb = NewCommand("GetDailyLogTemplate");
		this.BeginSendCommand<ResponseAPP_DailyLogTemplate>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, like the other dashboard card Begin forms apart from the latest
	/// files card.
	/// </summary>
	public void BeginGetDashboardActivitiesCard(Action<Exception, XElement> errorhandler, Action<ResponseAPP_DashboardActivitiesCard> callback)
	{
		CommandBuilder cb = NewCommand("GetDashboardActivitiesCard");
		this.BeginSendCommand<ResponseAPP_DashboardActivitiesCard>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetDashboardAnnouncementCard(Action<Exception, XElement> errorhandler, Action<ResponseAPP_DashboardAnnouncementCard> callback)
	{
		CommandBuilder cb = NewCommand("GetDashboardAnnouncementCard");
		this.BeginSendCommand<ResponseAPP_DashboardAnnouncementCard>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetDashboardDailyLogCard(Action<Exception, XElement> errorhandler, Action<ResponseAPP_DashboardDailyLogCard> callback)
	{
		CommandBuilder cb = NewCommand("GetDashboardDailyLogCard");
		this.BeginSendCommand<ResponseAPP_DashboardDailyLogCard>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetDashboardInboxCard(Action<Exception, XElement> errorhandler, Action<ResponseAPP_DashboardInboxCard> callback)
	{
		CommandBuilder cb = NewCommand("GetDashboardInboxCard");
		this.BeginSendCommand<ResponseAPP_DashboardInboxCard>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetDashboardLatestFilesCard, with its single bool.
	/// </summary>
	public void BeginGetDashboardLatestFilesCard(bool isBoxOnlyProject, Action<Exception, XElement> errorhandler, Action<ResponseAPP_DashboardLatestFilesCard> callback)
	{
		CommandBuilder cb = NewCommand("GetDashboardLatestFilesCard")
		.AddArgumentSimple<bool>("isBoxOnlyProject", isBoxOnlyProject);
		this.BeginSendCommand<ResponseAPP_DashboardLatestFilesCard>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetDraft; the callback receives a ResponseData.
	/// </summary>
	public void BeginGetDraft(int draftID, Action<Exception, XElement> errorhandler, Action<ResponseData> callback)
	{
		CommandBuilder cb = NewCommand("GetDraft")
		.AddArgumentSimple<int>("draftID", draftID);
		this.BeginSendCommand<ResponseData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetDrafts2(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_Draft> callback)
	{
		CommandBuilder cb = NewCommand("GetDrafts2");
		this.BeginSendCommand<ResponseListAPP_Draft>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetDraftsData, handed on with both handlers.
	/// </summary>
	public void BeginGetDraftsData(List<int> draftIDs, Action<Exception, XElement> errorhandler, Action<ResponseListData> callback)
	{
		CommandBuilder cb = NewCommand("GetDraftsData")
		.AddArgument<List<int>>("draftIDs", draftIDs);
		this.BeginSendCommand<ResponseListData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same six-argument command as GetDrawingLinks3, including the nullable listID.
	/// </summary>
	public void BeginGetDrawingLinks3(int drawingID, APP_FileStoreFolderTypeEnum type, int? listID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_DrawingLink> callback)
	{
		CommandBuilder cb = NewCommand("GetDrawingLinks3")
		.AddArgumentSimple<int>("drawingID", drawingID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		this.BeginSendCommand<ResponseListAPP_DrawingLink>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetDrawingMarkupsByAreaFileRevisionID, handed on with both handlers.
	/// </summary>
	public void BeginGetDrawingMarkupsByAreaFileRevisionID(int areaFileRevisionID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_DrawingMarkup> callback)
	{
		CommandBuilder cb = NewCommand("GetDrawingMarkupsByAreaFileRevisionID")
		.AddArgumentSimple<int>("areaFileRevisionID", areaFileRevisionID);
		this.BeginSendCommand<ResponseListAPP_DrawingMarkup>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetDrawingMarkupsByDrawingID, handed on with both handlers.
	/// </summary>
	public void BeginGetDrawingMarkupsByDrawingID(int drawingID, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_DrawingMarkup> callback)
	{
		CommandBuilder cb = NewCommand("GetDrawingMarkupsByDrawingID")
		.AddArgumentSimple<int>("drawingID", drawingID);
		this.BeginSendCommand<ResponseListAPP_DrawingMarkup>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetElementFilters, handed on with both handlers.
	/// </summary>
	public void BeginGetElementFilters(int buildingBaseID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ElementFilters> callback)
	{
		CommandBuilder cb = NewCommand("GetElementFilters")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		this.BeginSendCommand<ResponseAPP_ElementFilters>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only; the callback receives the byte array response.
	/// </summary>
	public void BeginGetEPSGGrid(Action<Exception, XElement> errorhandler, Action<ResponseArrayByte> callback)
	{
		CommandBuilder cb = NewCommand("GetEPSGGrid");
		this.BeginSendCommand<ResponseArrayByte>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetFreeBimProjectUsers2(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_AddressBookUser> callback)
	{
		CommandBuilder cb = NewCommand("GetFreeBimProjectUsers2");
		this.BeginSendCommand<ResponseListAPP_AddressBookUser>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetFreeBimPromotion(Action<Exception, XElement> errorhandler, Action<ResponseAPP_FreeBimPromotion> callback)
	{
		CommandBuilder cb = NewCommand("GetFreeBimPromotion");
		this.BeginSendCommand<ResponseAPP_FreeBimPromotion>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetGISCompactItems(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_GisCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetGISCompactItems");
		this.BeginSendCommand<ResponseListAPP_GisCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetGroups(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_Group> callback)
	{
		CommandBuilder cb = NewCommand("GetGroups");
		this.BeginSendCommand<ResponseListAPP_Group>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetLatestFilesByAreaFileID, with the single int under areaFileIDs.
	/// </summary>
	public void BeginGetLatestFilesByAreaFileID(APP_FileStoreFolderTypeEnum type, int areaFileIDs, int? listID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_FileStoreFile> callback)
	{
		CommandBuilder cb = NewCommand("GetLatestFilesByAreaFileID")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("areaFileIDs", areaFileIDs)
		.AddArgument<int?>("listID", listID);
		this.BeginSendCommand<ResponseAPP_FileStoreFile>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same six-argument command as GetNotifyTaskUserAttachmentUrls.
	/// </summary>
	public void BeginGetNotifyTaskUserAttachmentUrls(List<int> taskIDs, List<int> siteUserIDs, int frontPageTemplateID, Action<Exception, XElement> errorhandler, Action<ResponseListTaskNotificationTemplatePDF> callback)
	{
		CommandBuilder cb = NewCommand("GetNotifyTaskUserAttachmentUrls")
		.AddArgument<List<int>>("taskIDs", taskIDs)
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("frontPageTemplateID", frontPageTemplateID);
		this.BeginSendCommand<ResponseListTaskNotificationTemplatePDF>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetPlannedChecklists, with string IDs.
	/// </summary>
	public void BeginGetPlannedChecklists(List<string> plannedChecklistIDs, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_PlannedChecklist> callback)
	{
		CommandBuilder cb = NewCommand("GetPlannedChecklists")
		.AddArgument<List<string>>("plannedChecklistIDs", plannedChecklistIDs);
		this.BeginSendCommand<ResponseListAPP_PlannedChecklist>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetPlannedControlPlanRegistrations, handed on with both handlers.
	/// </summary>
	public void BeginGetPlannedControlPlanRegistrations(List<string> plannedIDs, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_ControlPlanRegistration> callback)
	{
		CommandBuilder cb = NewCommand("GetPlannedControlPlanRegistrations")
		.AddArgument<List<string>>("plannedIDs", plannedIDs);
		this.BeginSendCommand<ResponseListAPP_ControlPlanRegistration>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only; the callback receives a string response.
	/// </summary>
	public void BeginGetPrintServiceAddress(Action<Exception, XElement> errorhandler, Action<ResponseString> callback)
	{
		CommandBuilder cb = NewCommand("GetPrintServiceAddress");
		this.BeginSendCommand<ResponseString>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only; the callback is typed for ResponseProject2.
	/// </summary>
	public void BeginGetProject3(Action<Exception, XElement> errorhandler, Action<ResponseProject2> callback)
	{
		CommandBuilder cb = NewCommand("GetProject3");
		this.BeginSendCommand<ResponseProject2>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetProjectCompactItems3(Action<Exception, XElement> errorhandler, Action<ResponseListProjectCompactItem3> callback)
	{
		CommandBuilder cb = NewCommand("GetProjectCompactItems3");
		this.BeginSendCommand<ResponseListProjectCompactItem3>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetProjectConfiguration(Action<Exception, XElement> errorhandler, Action<ResponseAPP_ProjectConfiguration> callback)
	{
		CommandBuilder cb = NewCommand("GetProjectConfiguration");
		this.BeginSendCommand<ResponseAPP_ProjectConfiguration>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetProjectServiceBaseUrl, carrying both project numbers.
	/// </summary>
	public void BeginGetProjectServiceBaseUrl(int requestedProjectID, Action<Exception, XElement> errorhandler, Action<ResponseString> callback)
	{
		CommandBuilder cb = NewCommand("GetProjectServiceBaseUrl")
		.AddArgumentSimple<int>("requestedProjectID", requestedProjectID);
		this.BeginSendCommand<ResponseString>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetQRDrawingInfo, with the URL sent unchanged.
	/// </summary>
	public void BeginGetQRDrawingInfo(string url, Action<Exception, XElement> errorhandler, Action<ResponseAPP_DrawingQRInfo> callback)
	{
		CommandBuilder cb = NewCommand("GetQRDrawingInfo")
		.AddArgumentSimple("url", url);
		this.BeginSendCommand<ResponseAPP_DrawingQRInfo>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetResponsibleDetails, handed on with both handlers.
	/// </summary>
	public void BeginGetResponsibleDetails(int roleID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_ResponsibleDetails> callback)
	{
		CommandBuilder cb = NewCommand("GetResponsibleDetails")
		.AddArgumentSimple<int>("roleID", roleID);
		this.BeginSendCommand<ResponseAPP_ResponsibleDetails>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetRoomLandingDataQR, with the building base ID first.
	/// </summary>
	public void BeginGetRoomLandingDataQR(int buildingBaseID, string roomExternalID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_LandingData> callback)
	{
		CommandBuilder cb = NewCommand("GetRoomLandingDataQR")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("roomExternalID", roomExternalID);
		this.BeginSendCommand<ResponseAPP_LandingData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetSiteWalkCaptureCompactItems(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_SiteWalkCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetSiteWalkCaptureCompactItems");
		this.BeginSendCommand<ResponseListAPP_SiteWalkCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetSiteWalkCapturePath2, handed on with both handlers.
	/// </summary>
	public void BeginGetSiteWalkCapturePath2(int id, Action<Exception, XElement> errorhandler, Action<ResponseAPP_SiteWalk> callback)
	{
		CommandBuilder cb = NewCommand("GetSiteWalkCapturePath2")
		.AddArgumentSimple<int>("id", id);
		this.BeginSendCommand<ResponseAPP_SiteWalk>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only; the sold unit comes from NewCommand.
	/// </summary>
	public void BeginGetSoldUnitFiles(Action<Exception, XElement> errorhandler, Action<ResponseListAPP_FileStoreFile> callback)
	{
		CommandBuilder cb = NewCommand("GetSoldUnitFiles");
		this.BeginSendCommand<ResponseListAPP_FileStoreFile>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTask, handed on with both handlers.
	/// </summary>
	public void BeginGetTask(int taskID, Action<Exception, XElement> errorhandler, Action<ResponseAPP_Task> callback)
	{
		CommandBuilder cb = NewCommand("GetTask")
		.AddArgumentSimple<int>("taskID", taskID);
		this.BeginSendCommand<ResponseAPP_Task>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTaskCompactItems4, handed on with both handlers.
	/// </summary>
	public void BeginGetTaskCompactItems4(List<FolderFilterKindEnum> filters, Action<Exception, XElement> errorhandler, Action<ResponseListTaskCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItems4")
		.AddArgument<List<FolderFilterKindEnum>>("filters", filters);
		this.BeginSendCommand<ResponseListTaskCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTaskCompactItemsByTaskIDs, handed on with both handlers.
	/// </summary>
	public void BeginGetTaskCompactItemsByTaskIDs(List<int> taskIDs, Action<Exception, XElement> errorhandler, Action<ResponseListTaskCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItemsByTaskIDs")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		this.BeginSendCommand<ResponseListTaskCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTaskCompactItemsByViewID, handed on with both handlers.
	/// </summary>
	public void BeginGetTaskCompactItemsByViewID(int viewID, Action<Exception, XElement> errorhandler, Action<ResponseListTaskCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItemsByViewID")
		.AddArgumentSimple<int>("viewID", viewID);
		this.BeginSendCommand<ResponseListTaskCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetTaskConfiguration(Action<Exception, XElement> errorhandler, Action<ResponseAPP_TaskConfiguration> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskConfiguration");
		this.BeginSendCommand<ResponseAPP_TaskConfiguration>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetTaskFolders2(Action<Exception, XElement> errorhandler, Action<ResponseAPP_TaskFolderResult> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskFolders2");
		this.BeginSendCommand<ResponseAPP_TaskFolderResult>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTaskItemsForBuildingElement, with the element ID first.
	/// </summary>
	public void BeginGetTaskItemsForBuildingElement(string elementUniqueID, int buildingBaseID, Action<Exception, XElement> errorhandler, Action<ResponseListTaskCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForBuildingElement")
		.AddArgumentSimple("elementUniqueID", elementUniqueID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		this.BeginSendCommand<ResponseListTaskCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTaskItemsForRoom2, with the room ID first.
	/// </summary>
	public void BeginGetTaskItemsForRoom2(string roomExternalID, int buildingBaseID, Action<Exception, XElement> errorhandler, Action<ResponseListTaskCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForRoom2")
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		this.BeginSendCommand<ResponseListTaskCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTaskItemsForZone, handed on with both handlers.
	/// </summary>
	public void BeginGetTaskItemsForZone(string zoneName, Action<Exception, XElement> errorhandler, Action<ResponseListTaskCompactItem> callback)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForZone")
		.AddArgumentSimple("zoneName", zoneName);
		this.BeginSendCommand<ResponseListTaskCompactItem>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetTasks, handed on with both handlers.
	/// </summary>
	public void BeginGetTasks(List<int> taskIDs, Action<Exception, XElement> errorhandler, Action<ResponseListAPP_Task> callback)
	{
		CommandBuilder cb = NewCommand("GetTasks")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		this.BeginSendCommand<ResponseListAPP_Task>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetUserActivities(Action<Exception, XElement> errorhandler, Action<ResponseAPP_UserActivities> callback)
	{
		CommandBuilder cb = NewCommand("GetUserActivities");
		this.BeginSendCommand<ResponseAPP_UserActivities>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, passed on with both handlers.
	/// </summary>
	public void BeginGetUserProfile(Action<Exception, XElement> errorhandler, Action<ResponseUserProfileData> callback)
	{
		CommandBuilder cb = NewCommand("GetUserProfile");
		this.BeginSendCommand<ResponseUserProfileData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetViewTaskReminder, handed on with both handlers.
	/// </summary>
	public void BeginGetViewTaskReminder(List<int> taskIDs, Action<Exception, XElement> errorhandler, Action<ResponseViewTaskReminder> callback)
	{
		CommandBuilder cb = NewCommand("GetViewTaskReminder")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		this.BeginSendCommand<ResponseViewTaskReminder>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as GetZoneLandingData, handed on with both handlers.
	/// </summary>
	public void BeginGetZoneLandingData(string zoneName, Action<Exception, XElement> errorhandler, Action<ResponseAPP_LandingData> callback)
	{
		CommandBuilder cb = NewCommand("GetZoneLandingData")
		.AddArgumentSimple("zoneName", zoneName);
		this.BeginSendCommand<ResponseAPP_LandingData>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as InviteFreeBimUser, with the email unchecked.
	/// </summary>
	public void BeginInviteFreeBimUser(string invitationEmail, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("InviteFreeBimUser")
		.AddArgumentSimple("invitationEmail", invitationEmail);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as LinkToExistingTask, keeping the from-then-to order.
	/// </summary>
	public void BeginLinkToExistingTask(int fromTaskID, int toTaskID, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("LinkToExistingTask")
		.AddArgumentSimple<int>("fromTaskID", fromTaskID)
		.AddArgumentSimple<int>("toTaskID", toTaskID);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as MigrationBackupDatabase, with the whole file as one argument.
	/// </summary>
	public void BeginMigrationBackupDatabase(string databaseName, byte[] databaseFileBytes, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("MigrationBackupDatabase")
		.AddArgumentSimple("databaseName", databaseName)
		.AddArgument<byte[]>("databaseFileBytes", databaseFileBytes);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same ten-argument command, in the same order, as NotifyTaskUsers.
	/// </summary>
	public void BeginNotifyTaskUsers(List<int> taskIDs, List<int> siteUserIDs, string message, bool logToTask, bool useFrontPageTemplate, List<TaskNotificationTemplatePDF> frontPagePDFs, int frontPageTemplateID, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("NotifyTaskUsers")
		.AddArgument<List<int>>("taskIDs", taskIDs)
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple("message", message)
		.AddArgumentSimple<bool>("logToTask", logToTask)
		.AddArgumentSimple<bool>("useFrontPageTemplate", useFrontPageTemplate)
		.AddArgument<List<TaskNotificationTemplatePDF>>("frontPagePDFs", frontPagePDFs)
		.AddArgumentSimple<int>("frontPageTemplateID", frontPageTemplateID);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as PrintChecklist, handed on with both handlers.
	/// </summary>
	public void BeginPrintChecklist(int checklistID, ChecklistExportSettings settings, Action<Exception, XElement> errorhandler, Action<ResponseString> callback)
	{
		CommandBuilder cb = NewCommand("PrintChecklist")
		.AddArgumentSimple<int>("checklistID", checklistID)
		.AddArgument<ChecklistExportSettings>("settings", settings);
		this.BeginSendCommand<ResponseString>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same six-argument command as PrintPdfReport.
	/// </summary>
	public void BeginPrintPdfReport(int taskID, bool includeAttachments, bool largeImages, Action<Exception, XElement> errorhandler, Action<ResponseString> callback)
	{
		CommandBuilder cb = NewCommand("PrintPdfReport")
		.AddArgumentSimple<int>("taskID", taskID)
		.AddArgumentSimple<bool>("includeAttachments", includeAttachments)
		.AddArgumentSimple<bool>("largeImages", largeImages);
		this.BeginSendCommand<ResponseString>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Context arguments only, like BeginAcceptInvitation.
	/// </summary>
	public void BeginRejectInvitation(Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("RejectInvitation");
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as ReportError, handed on with both handlers.
	/// </summary>
	public void BeginReportError(string message, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("ReportError")
		.AddArgumentSimple("message", message);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same eight-argument command as RequestExternalInputForTask.
	/// </summary>
	public void BeginRequestExternalInputForTask(int taskID, string email, string name, string companyName, string message, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("RequestExternalInputForTask")
		.AddArgumentSimple<int>("taskID", taskID)
		.AddArgumentSimple("email", email)
		.AddArgumentSimple("name", name)
		.AddArgumentSimple("companyName", companyName)
		.AddArgumentSimple("message", message);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as SaveDraft3, with the task object under the name draft.
	/// </summary>
	public void BeginSaveDraft3(APP_PostTask draft, Action<Exception, XElement> errorhandler, Action<ResponseAPP_Draft> callback)
	{
		CommandBuilder cb = NewCommand("SaveDraft3")
		.AddArgument<APP_PostTask>("draft", draft);
		this.BeginSendCommand<ResponseAPP_Draft>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as SendFreeBimPromotionRequest, handed on with both handlers.
	/// </summary>
	public void BeginSendFreeBimPromotionRequest(APP_FreeBimPromotionRequest request, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("SendFreeBimPromotionRequest")
		.AddArgument<APP_FreeBimPromotionRequest>("request", request);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as SetStatusForActivity, keeping the lower-case activityId name.
	/// </summary>
	public void BeginSetStatusForActivity(int activityId, ActivityStatusEnum status, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("SetStatusForActivity")
		.AddArgumentSimple<int>("activityId", activityId)
		.AddArgument<ActivityStatusEnum>("status", status);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as UpdateQuickField2, handed on with both handlers.
	/// </summary>
	public void BeginUpdateQuickField2(int id, string title, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("UpdateQuickField2")
		.AddArgumentSimple<int>("id", id)
		.AddArgumentSimple("title", title);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}
	
	/// <summary>
	/// Same command as UploadCaptureSiteWalkFilePart, handed on with both handlers.
	/// </summary>
	public void BeginUploadCaptureSiteWalkFilePart(string siteWalkGuid, APP_CaptureSiteWalkFilePart filePart, Action<Exception, XElement> errorhandler, Action<RemoteResponse> callback)
	{
		CommandBuilder cb = NewCommand("UploadCaptureSiteWalkFilePart")
		.AddArgumentSimple("siteWalkGuid", siteWalkGuid)
		.AddArgument<APP_CaptureSiteWalkFilePart>("filePart", filePart);
		this.BeginSendCommand<RemoteResponse>(cb, errorhandler, callback);
	}


	/// <summary>
	/// First of the Async forms: each builds the same command as its blocking counterpart and
	/// awaits SendCommandAsync. If that task faults, await rethrows its exception, and it reaches
	/// the caller through the task this method returns.
	/// </summary>
	public async Task<RemoteResponse> AcceptInvitationAsync()
	{
		CommandBuilder cb = NewCommand("AcceptInvitation");
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same four-argument command as AddCommentToActivity, returned through a task.
	/// </summary>
	public async Task<ResponseAPP_ViewActivityComment> AddCommentToActivityAsync(APP_PostActivityComment postActivityComment)
	{
		CommandBuilder cb = NewCommand("AddCommentToActivity")
		.AddArgument<APP_PostActivityComment>("postActivityComment", postActivityComment);
		return await base.SendCommandAsync<ResponseAPP_ViewActivityComment>(cb);
	}
	
	/// <summary>
	/// Same six-argument command as AddGroupUsers, awaited.
	/// </summary>
	public async Task<ResponseAddUserResult> AddGroupUsersAsync(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType)
	{
		CommandBuilder cb = NewCommand("AddGroupUsers")
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("groupID", groupID)
		.AddArgument<GroupsTypeEnum>("groupType", groupType);
		return await base.SendCommandAsync<ResponseAddUserResult>(cb);
	}
	
	/// <summary>
	/// Same arguments as AddGroupUsersAsync; only the command name and the result type differ.
	/// </summary>
	public async Task<ResponseAPP_Group> AddGroupUsersWithLicensesAsync(List<int> siteUserIDs, int groupID, GroupsTypeEnum groupType)
	{
		CommandBuilder cb = NewCommand("AddGroupUsersWithLicenses")
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("groupID", groupID)
		.AddArgument<GroupsTypeEnum>("groupType", groupType);
		return await base.SendCommandAsync<ResponseAPP_Group>(cb);
	}
	
	/// <summary>
	/// Same command as BackupFile2, with the whole byte array as one argument.
	/// </summary>
	public async Task<RemoteResponse> BackupFile2Async(string folderName, string fileName, byte[] fileBytes)
	{
		CommandBuilder cb = NewCommand("BackupFile2")
		.AddArgumentSimple("folderName", folderName)
		.AddArgumentSimple("fileName", fileName)
		.AddArgument<byte[]>("fileBytes", fileBytes);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as CommitCaptureLocationPoint, awaited.
	/// </summary>
	public async Task<RemoteResponse> CommitCaptureLocationPointAsync(APP_PostCaptureLocationPoint postCaptureLocationPoint)
	{
		CommandBuilder cb = NewCommand("CommitCaptureLocationPoint")
		.AddArgument<APP_PostCaptureLocationPoint>("postCaptureLocationPoint", postCaptureLocationPoint);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same arguments as CommitCaptureLocationPointAsync, but the result is a compact item.
	/// </summary>
	public async Task<ResponseAPP_CaptureCompactItem> CommitCaptureLocationPoint2Async(APP_PostCaptureLocationPoint postCaptureLocationPoint)
	{
		CommandBuilder cb = NewCommand("CommitCaptureLocationPoint2")
		.AddArgument<APP_PostCaptureLocationPoint>("postCaptureLocationPoint", postCaptureLocationPoint);
		return await base.SendCommandAsync<ResponseAPP_CaptureCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as CommitCaptureSiteWalk2, awaited.
	/// </summary>
	public async Task<RemoteResponse> CommitCaptureSiteWalk2Async(APP_PostCaptureSiteWalk postCaptureSiteWalk)
	{
		CommandBuilder cb = NewCommand("CommitCaptureSiteWalk2")
		.AddArgument<APP_PostCaptureSiteWalk>("postCaptureSiteWalk", postCaptureSiteWalk);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same five-argument command as CommitChecklist7, awaited.
	/// </summary>
	public async Task<ResponseChecklistCompactItem> CommitChecklist7Async(APP_PostChecklist checklist, bool isHoldPointsChecklist)
	{
		CommandBuilder cb = NewCommand("CommitChecklist7")
		.AddArgument<APP_PostChecklist>("checklist", checklist)
		.AddArgumentSimple<bool>("isHoldPointsChecklist", isHoldPointsChecklist);
		return await base.SendCommandAsync<ResponseChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as CommitControlPlanRegistration, awaited.
	/// </summary>
	public async Task<RemoteResponse> CommitControlPlanRegistrationAsync(APP_PostControlPlanRegistration controlPlanRegistration)
	{
		CommandBuilder cb = NewCommand("CommitControlPlanRegistration")
		.AddArgument<APP_PostControlPlanRegistration>("controlPlanRegistration", controlPlanRegistration);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as CommitTask5, awaited.
	/// </summary>
	public async Task<ResponseAPP_Task> CommitTask5Async(APP_PostTask task)
	{
		CommandBuilder cb = NewCommand("CommitTask5")
		.AddArgument<APP_PostTask>("task", task);
		return await base.SendCommandAsync<ResponseAPP_Task>(cb);
	}
	
	/// <summary>
	/// Same command as CommitUserProfile, awaited.
	/// </summary>
	public async Task<RemoteResponse> CommitUserProfileAsync(UserProfileData data)
	{
		CommandBuilder cb = NewCommand("CommitUserProfile")
		.AddArgument<UserProfileData>("data", data);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as CreateBinaryStoreUploadSlots2; the slot count is not checked.
	/// </summary>
	public async Task<ResponseListString> CreateBinaryStoreUploadSlots2Async(int numberOfSlots)
	{
		CommandBuilder cb = NewCommand("CreateBinaryStoreUploadSlots2")
		.AddArgumentSimple<int>("numberOfSlots", numberOfSlots);
		return await base.SendCommandAsync<ResponseListString>(cb);
	}
	
	/// <summary>
	/// Same command as DeleteDraft, with the draft identified by a string.
	/// </summary>
	public async Task<RemoteResponse> DeleteDraftAsync(string draftGuid)
	{
		CommandBuilder cb = NewCommand("DeleteDraft")
		.AddArgumentSimple("draftGuid", draftGuid);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same six-argument command as DoesCaptureSiteWalkFilePartExist, with the length as a long.
	/// </summary>
	public async Task<ResponseBoolean> DoesCaptureSiteWalkFilePartExistAsync(string siteWalkGuid, string fileName, long fileLength)
	{
		CommandBuilder cb = NewCommand("DoesCaptureSiteWalkFilePartExist")
		.AddArgumentSimple("siteWalkGuid", siteWalkGuid)
		.AddArgumentSimple("fileName", fileName)
		.AddArgumentSimple<long>("fileLength", fileLength);
		return await base.SendCommandAsync<ResponseBoolean>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetDistributionListFiles2, awaited.
	/// </summary>
	public async Task<ResponseListAPP_FileStoreFile> FileStoreGetDistributionListFiles2Async(int distributionListID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetDistributionListFiles2")
		.AddArgumentSimple<int>("distributionListID", distributionListID);
		return await base.SendCommandAsync<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_DistributionList> FileStoreGetDistributionLists2Async()
	{
		CommandBuilder cb = NewCommand("FileStoreGetDistributionLists2");
		return await base.SendCommandAsync<ResponseListAPP_DistributionList>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetDrawingFileMappings, awaited.
	/// </summary>
	public async Task<ResponseListDrawingFileMapping> FileStoreGetDrawingFileMappingsAsync(List<int> drawingIDs)
	{
		CommandBuilder cb = NewCommand("FileStoreGetDrawingFileMappings")
		.AddArgument<List<int>>("drawingIDs", drawingIDs);
		return await base.SendCommandAsync<ResponseListDrawingFileMapping>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFileInformation3, including the nullable listID.
	/// </summary>
	public async Task<ResponseAPP_FileInformation> FileStoreGetFileInformation3Async(int uploadID, APP_FileStoreFolderTypeEnum type, int? listID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFileInformation3")
		.AddArgumentSimple<int>("uploadID", uploadID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		return await base.SendCommandAsync<ResponseAPP_FileInformation>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFileInformation4, including the nullable listID.
	/// </summary>
	public async Task<ResponseAPP_FileInformation> FileStoreGetFileInformation4Async(int areaFileRevisionID, APP_FileStoreFolderTypeEnum type, int? listID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFileInformation4")
		.AddArgumentSimple<int>("areaFileRevisionID", areaFileRevisionID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		return await base.SendCommandAsync<ResponseAPP_FileInformation>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFiles2, with the enum first.
	/// </summary>
	public async Task<ResponseListAPP_FileStoreFile> FileStoreGetFiles2Async(APP_FileStoreFolderTypeEnum type, int folderID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFiles2")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("folderID", folderID);
		return await base.SendCommandAsync<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFilesByViewID, awaited.
	/// </summary>
	public async Task<ResponseListAPP_FileStoreFile> FileStoreGetFilesByViewIDAsync(APP_FileStoreFolderTypeEnum type, int viewID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFilesByViewID")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("viewID", viewID);
		return await base.SendCommandAsync<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetFolders2, awaited.
	/// </summary>
	public async Task<ResponseResult> FileStoreGetFolders2Async(APP_FileStoreFolderTypeEnum type, int latestLogID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetFolders2")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("latestLogID", latestLogID);
		return await base.SendCommandAsync<ResponseResult>(cb);
	}
	
	/// <summary>
	/// Context arguments only; the task yields a ResponseInt.
	/// </summary>
	public async Task<ResponseInt> FileStoreGetLatestLogIDAsync()
	{
		CommandBuilder cb = NewCommand("FileStoreGetLatestLogID");
		return await base.SendCommandAsync<ResponseInt>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetUpdatedFiles4, awaited.
	/// </summary>
	public async Task<ResponseAPP_FileStoreUpdatedFiles> FileStoreGetUpdatedFiles4Async(APP_FileStoreUpdatedFilesData data)
	{
		CommandBuilder cb = NewCommand("FileStoreGetUpdatedFiles4")
		.AddArgument<APP_FileStoreUpdatedFilesData>("data", data);
		return await base.SendCommandAsync<ResponseAPP_FileStoreUpdatedFiles>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetUploadInfo3, awaited.
	/// </summary>
	public async Task<ResponseAPP_FileUpload> FileStoreGetUploadInfo3Async(string filename)
	{
		CommandBuilder cb = NewCommand("FileStoreGetUploadInfo3")
		.AddArgumentSimple("filename", filename);
		return await base.SendCommandAsync<ResponseAPP_FileUpload>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreGetVersionSetFiles, awaited.
	/// </summary>
	public async Task<ResponseListAPP_FileStoreFile> FileStoreGetVersionSetFilesAsync(int versionSetID)
	{
		CommandBuilder cb = NewCommand("FileStoreGetVersionSetFiles")
		.AddArgumentSimple<int>("versionSetID", versionSetID);
		return await base.SendCommandAsync<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_VersionSet> FileStoreGetVersionSetsAsync()
	{
		CommandBuilder cb = NewCommand("FileStoreGetVersionSets");
		return await base.SendCommandAsync<ResponseListAPP_VersionSet>(cb);
	}
	
	/// <summary>
	/// Same seven-argument command as FileStoreSearch2, awaited.
	/// </summary>
	public async Task<ResponseAPP_FileStoreSearch> FileStoreSearch2Async(string search, APP_FileStoreFolderTypeEnum type, int containerID, bool onlyThisFolder)
	{
		CommandBuilder cb = NewCommand("FileStoreSearch2")
		.AddArgumentSimple("search", search)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("containerID", containerID)
		.AddArgumentSimple<bool>("onlyThisFolder", onlyThisFolder);
		return await base.SendCommandAsync<ResponseAPP_FileStoreSearch>(cb);
	}
	
	/// <summary>
	/// Same eight-argument command as FileStoreSearch3, awaited.
	/// </summary>
	public async Task<ResponseAPP_FileStoreSearch> FileStoreSearch3Async(string search, APP_FileStoreFolderTypeEnum type, int containerID, bool onlyThisFolder, bool searchInDocuments)
	{
		CommandBuilder cb = NewCommand("FileStoreSearch3")
		.AddArgumentSimple("search", search)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("containerID", containerID)
		.AddArgumentSimple<bool>("onlyThisFolder", onlyThisFolder)
		.AddArgumentSimple<bool>("searchInDocuments", searchInDocuments);
		return await base.SendCommandAsync<ResponseAPP_FileStoreSearch>(cb);
	}
	
	/// <summary>
	/// Same command as FileStoreUpload, awaited.
	/// </summary>
	public async Task<RemoteResponse> FileStoreUploadAsync(APP_FileUploadData data)
	{
		CommandBuilder cb = NewCommand("FileStoreUpload")
		.AddArgument<APP_FileUploadData>("data", data);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as GetActiveAnnouncementCountSinceDateTime, with the DateTime left unconverted.
	/// </summary>
	public async Task<ResponseInt> GetActiveAnnouncementCountSinceDateTimeAsync(DateTime fromDate)
	{
		CommandBuilder cb = NewCommand("GetActiveAnnouncementCountSinceDateTime")
		.AddArgument<DateTime>("fromDate", fromDate);
		return await base.SendCommandAsync<ResponseInt>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_Announcement> GetActiveAnnouncementsAsync()
	{
		CommandBuilder cb = NewCommand("GetActiveAnnouncements");
		return await base.SendCommandAsync<ResponseListAPP_Announcement>(cb);
	}
	
	/// <summary>
	/// Same command as GetActivitiesForZone, with an int zone ID.
	/// </summary>
	public async Task<ResponseAPP_ActivityItemsForZone> GetActivitiesForZoneAsync(int zoneID)
	{
		CommandBuilder cb = NewCommand("GetActivitiesForZone")
		.AddArgumentSimple<int>("zoneID", zoneID);
		return await base.SendCommandAsync<ResponseAPP_ActivityItemsForZone>(cb);
	}
	
	/// <summary>
	/// Same command as GetActivityBaseData, awaited.
	/// </summary>
	public async Task<ResponseAPP_ActivityBaseData> GetActivityBaseDataAsync(int activityID)
	{
		CommandBuilder cb = NewCommand("GetActivityBaseData")
		.AddArgumentSimple<int>("activityID", activityID);
		return await base.SendCommandAsync<ResponseAPP_ActivityBaseData>(cb);
	}
	
	/// <summary>
	/// Same command as GetActivityChatData, keeping the lower-case activityId name.
	/// </summary>
	public async Task<ResponseAPP_ViewActivityChat> GetActivityChatDataAsync(int activityId)
	{
		CommandBuilder cb = NewCommand("GetActivityChatData")
		.AddArgumentSimple<int>("activityId", activityId);
		return await base.SendCommandAsync<ResponseAPP_ViewActivityChat>(cb);
	}
	
	/// <summary>
	/// Same command as GetActivityOverview, awaited.
	/// </summary>
	public async Task<ResponseAPP_ActivityOverview> GetActivityOverviewAsync(int activityID)
	{
		CommandBuilder cb = NewCommand("GetActivityOverview")
		.AddArgumentSimple<int>("activityID", activityID);
		return await base.SendCommandAsync<ResponseAPP_ActivityOverview>(cb);
	}
	
	/// <summary>
	/// Same command as GetAnnouncement, awaited.
	/// </summary>
	public async Task<ResponseAPP_Announcement> GetAnnouncementAsync(int announcementID)
	{
		CommandBuilder cb = NewCommand("GetAnnouncement")
		.AddArgumentSimple<int>("announcementID", announcementID);
		return await base.SendCommandAsync<ResponseAPP_Announcement>(cb);
	}
	
	/// <summary>
	/// Same nine-argument command, in the same order, as GetBottomSheetDetailsForRoom.
	/// </summary>
	public async Task<ResponseAPP_DrawingBottomSheetItemDetails> GetBottomSheetDetailsForRoomAsync(int buildingID, string roomExternalID, int buildingBaseID, string roomDisplayName, string roomNumber, string roomName)
	{
		CommandBuilder cb = NewCommand("GetBottomSheetDetailsForRoom")
		.AddArgumentSimple<int>("buildingID", buildingID)
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("roomDisplayName", roomDisplayName)
		.AddArgumentSimple("roomNumber", roomNumber)
		.AddArgumentSimple("roomName", roomName);
		return await base.SendCommandAsync<ResponseAPP_DrawingBottomSheetItemDetails>(cb);
	}
	
	/// <summary>
	/// Same command as GetBottomSheetDetailsForZones, awaited.
	/// </summary>
	public async Task<ResponseListAPP_DrawingBottomSheetItemDetails> GetBottomSheetDetailsForZonesAsync(List<string> zoneNames)
	{
		CommandBuilder cb = NewCommand("GetBottomSheetDetailsForZones")
		.AddArgument<List<string>>("zoneNames", zoneNames);
		return await base.SendCommandAsync<ResponseListAPP_DrawingBottomSheetItemDetails>(cb);
	}

	
	/// <summary>
	/// Same command as GetBuildingElementLandingDataContainsFiles, awaited.
	/// </summary>
	public async Task<ResponseConditionalFolderImageTuple> GetBuildingElementLandingDataContainsFilesAsync(int buildingBaseID, string elementUniqueID)
	{
		CommandBuilder cb = NewCommand("GetBuildingElementLandingDataContainsFiles")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("elementUniqueID", elementUniqueID);
		return await base.SendCommandAsync<ResponseConditionalFolderImageTuple>(cb);
	}
	
	/// <summary>
	/// Same command as GetBuildingElementLandingDataQR, awaited.
	/// </summary>
	public async Task<ResponseAPP_LandingData> GetBuildingElementLandingDataQRAsync(int buildingBaseID, string elementUniqueID)
	{
		CommandBuilder cb = NewCommand("GetBuildingElementLandingDataQR")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("elementUniqueID", elementUniqueID);
		return await base.SendCommandAsync<ResponseAPP_LandingData>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_CaptureCompactItem> GetCaptureCompactItemsAsync()
	{
		CommandBuilder cb = NewCommand("GetCaptureCompactItems");
		return await base.SendCommandAsync<ResponseListAPP_CaptureCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetCaptureLocationPoint, awaited.
	/// </summary>
	public async Task<ResponseAPP_CaptureLocationPoint> GetCaptureLocationPointAsync(int captureLocationPointID)
	{
		CommandBuilder cb = NewCommand("GetCaptureLocationPoint")
		.AddArgumentSimple<int>("captureLocationPointID", captureLocationPointID);
		return await base.SendCommandAsync<ResponseAPP_CaptureLocationPoint>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklist2, awaited.
	/// </summary>
	public async Task<ResponseAPP_ViewChecklist> GetChecklist2Async(int checklistID)
	{
		CommandBuilder cb = NewCommand("GetChecklist2")
		.AddArgumentSimple<int>("checklistID", checklistID);
		return await base.SendCommandAsync<ResponseAPP_ViewChecklist>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklistCompactItems5, awaited.
	/// </summary>
	public async Task<ResponseListChecklistCompactItem> GetChecklistCompactItems5Async(List<ChecklistTypeIdentifier> identifiers)
	{
		CommandBuilder cb = NewCommand("GetChecklistCompactItems5")
		.AddArgument<List<ChecklistTypeIdentifier>>("identifiers", identifiers);
		return await base.SendCommandAsync<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Same five-argument command as GetChecklistCompactItemsByIDs, awaited.
	/// </summary>
	public async Task<ResponseListChecklistCompactItem> GetChecklistCompactItemsByIDsAsync(List<int> checklistIDs, int typeID)
	{
		CommandBuilder cb = NewCommand("GetChecklistCompactItemsByIDs")
		.AddArgument<List<int>>("checklistIDs", checklistIDs)
		.AddArgumentSimple<int>("typeID", typeID);
		return await base.SendCommandAsync<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_ChecklistConfiguration> GetChecklistConfigurationAsync()
	{
		CommandBuilder cb = NewCommand("GetChecklistConfiguration");
		return await base.SendCommandAsync<ResponseAPP_ChecklistConfiguration>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_ChecklistFolderResult> GetChecklistFolders3Async()
	{
		CommandBuilder cb = NewCommand("GetChecklistFolders3");
		return await base.SendCommandAsync<ResponseAPP_ChecklistFolderResult>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForElement, with the element ID first.
	/// </summary>
	public async Task<ResponseListChecklistCompactItem> GetChecklistItemsForElementAsync(string elementUniqueID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForElement")
		.AddArgumentSimple("elementUniqueID", elementUniqueID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return await base.SendCommandAsync<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForRoom2, with the room ID first.
	/// </summary>
	public async Task<ResponseListChecklistCompactItem> GetChecklistItemsForRoom2Async(string roomExternalID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForRoom2")
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return await base.SendCommandAsync<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForViewID, awaited.
	/// </summary>
	public async Task<ResponseListChecklistCompactItem> GetChecklistItemsForViewIDAsync(int viewID)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForViewID")
		.AddArgumentSimple<int>("viewID", viewID);
		return await base.SendCommandAsync<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklistItemsForZone, awaited.
	/// </summary>
	public async Task<ResponseListChecklistCompactItem> GetChecklistItemsForZoneAsync(string zoneName)
	{
		CommandBuilder cb = NewCommand("GetChecklistItemsForZone")
		.AddArgumentSimple("zoneName", zoneName);
		return await base.SendCommandAsync<ResponseListChecklistCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklists2, awaited.
	/// </summary>
	public async Task<ResponseListAPP_ViewChecklist> GetChecklists2Async(List<int> checklistIDs)
	{
		CommandBuilder cb = NewCommand("GetChecklists2")
		.AddArgument<List<int>>("checklistIDs", checklistIDs);
		return await base.SendCommandAsync<ResponseListAPP_ViewChecklist>(cb);
	}
	
	/// <summary>
	/// Same command as GetChecklistTemplates, awaited.
	/// </summary>
	public async Task<ResponseListAPP_ChecklistTemplate> GetChecklistTemplatesAsync(List<int> templateIDs)
	{
		CommandBuilder cb = NewCommand("GetChecklistTemplates")
		.AddArgument<List<int>>("templateIDs", templateIDs);
		return await base.SendCommandAsync<ResponseListAPP_ChecklistTemplate>(cb);
	}
	
	/// <summary>
	/// Same command as GetCommentsForActivity, keeping the lower-case activityId name.
	/// </summary>
	public async Task<ResponseListAPP_ViewActivityComments> GetCommentsForActivityAsync(int activityId)
	{
		CommandBuilder cb = NewCommand("GetCommentsForActivity")
		.AddArgumentSimple<int>("activityId", activityId);
		return await base.SendCommandAsync<ResponseListAPP_ViewActivityComments>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_ControlPlanConfiguration> GetControlPlanConfigurationAsync()
	{
		CommandBuilder cb = NewCommand("GetControlPlanConfiguration");
		return await base.SendCommandAsync<ResponseAPP_ControlPlanConfiguration>(cb);
	}
	
	/// <summary>
	/// Same command as GetControlPlanItemExtentData, with the list under the singular name.
	/// </summary>
	public async Task<ResponseListAPP_ControlPlanItemExtentData> GetControlPlanItemExtentDataAsync(List<int> controlPlanItemID)
	{
		CommandBuilder cb = NewCommand("GetControlPlanItemExtentData")
		.AddArgument<List<int>>("controlPlanItemID", controlPlanItemID);
		return await base.SendCommandAsync<ResponseListAPP_ControlPlanItemExtentData>(cb);
	}
	
	/// <summary>
	/// Same command as GetControlPlanItems, awaited.
	/// </summary>
	public async Task<ResponseListAPP_ActivityControlPlanItem> GetControlPlanItemsAsync(int activityID)
	{
		CommandBuilder cb = NewCommand("GetControlPlanItems")
		.AddArgumentSimple<int>("activityID", activityID);
		return await base.SendCommandAsync<ResponseListAPP_ActivityControlPlanItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetControlPlanRegistration, awaited.
	/// </summary>
	public async Task<ResponseAPP_ControlPlanRegistration> GetControlPlanRegistrationAsync(int reflectedChecklistID)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistration")
		.AddArgumentSimple<int>("reflectedChecklistID", reflectedChecklistID);
		return await base.SendCommandAsync<ResponseAPP_ControlPlanRegistration>(cb);
	}
	
	/// <summary>
	/// Same command as GetControlPlanRegistrationCompactItem, awaited.
	/// </summary>
	public async Task<ResponseListControlPlanRegistrationCompactItem> GetControlPlanRegistrationCompactItemAsync(List<int> planItemIds)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrationCompactItem")
		.AddArgument<List<int>>("planItemIds", planItemIds);
		return await base.SendCommandAsync<ResponseListControlPlanRegistrationCompactItem>(cb);
	}
	
	/// <summary>
	/// Same five-argument command as GetControlPlanRegistrationCompactItemsByIDs, awaited.
	/// </summary>
	public async Task<ResponseListControlPlanRegistrationCompactItem> GetControlPlanRegistrationCompactItemsByIDsAsync(List<int> registrationIDs, ControlPlanRegistrationTypeEnum type)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrationCompactItemsByIDs")
		.AddArgument<List<int>>("registrationIDs", registrationIDs)
		.AddArgument<ControlPlanRegistrationTypeEnum>("type", type);
		return await base.SendCommandAsync<ResponseListControlPlanRegistrationCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetControlPlanRegistrations, awaited.
	/// </summary>
	public async Task<ResponseListAPP_ControlPlanRegistration> GetControlPlanRegistrationsAsync(List<int> reflectedChecklistIDs)
	{
		CommandBuilder cb = NewCommand("GetControlPlanRegistrations")
		.AddArgument<List<int>>("reflectedChecklistIDs", reflectedChecklistIDs);
		return await base.SendCommandAsync<ResponseListAPP_ControlPlanRegistration>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListString> GetCountriesForTrialRequestAsync()
	{
		CommandBuilder cb = NewCommand("GetCountriesForTrialRequest");
		return await base.SendCommandAsync<ResponseListString>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListDroneWaypoint> GetCurrentDronePathAsync()
	{
		CommandBuilder cb = NewCommand("GetCurrentDronePath");
		return await base.SendCommandAsync<ResponseListDroneWaypoint>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_CustomMapType> GetCustomMapTypesAsync()
	{
		CommandBuilder cb = NewCommand("GetCustomMapTypes");
		return await base.SendCommandAsync<ResponseListAPP_CustomMapType>(cb);
	}
	
	/// <summary>
	/// Same command as GetDailyLog, awaited.
	/// </summary>
	public async Task<ResponseAPP_DailyLog> GetDailyLogAsync(int taskID)
	{
		CommandBuilder cb = NewCommand("GetDailyLog")
		.AddArgumentSimple<int>("taskID", taskID);
		return await base.SendCommandAsync<ResponseAPP_DailyLog>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_DailyLogList> GetDailyLogListAsync()
	{
		CommandBuilder cb = NewCommand("GetDailyLogList");
		return await base.SendCommandAsync<ResponseAPP_DailyLogList>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_DailyLogTemplate> GetDailyLogTemplateAsync()
	{
		CommandBuilder cb = NewCommand("GetDailyLogTemplate");
		return await base.SendCommandAsync<ResponseAPP_DailyLogTemplate>(cb);
	}
	
	/// <summary>
	/// Context arguments only, like the other dashboard card Async forms apart from the latest
	/// files card.
	/// </summary>
	public async Task<ResponseAPP_DashboardActivitiesCard> GetDashboardActivitiesCardAsync()
	{
		CommandBuilder cb = NewCommand("GetDashboardActivitiesCard");
		return await base.SendCommandAsync<ResponseAPP_DashboardActivitiesCard>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_DashboardAnnouncementCard> GetDashboardAnnouncementCardAsync()
	{
		CommandBuilder cb = NewCommand("GetDashboardAnnouncementCard");
		return await base.SendCommandAsync<ResponseAPP_DashboardAnnouncementCard>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_DashboardDailyLogCard> GetDashboardDailyLogCardAsync()
	{
		CommandBuilder cb = NewCommand("GetDashboardDailyLogCard");
		return await base.SendCommandAsync<ResponseAPP_DashboardDailyLogCard>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_DashboardInboxCard> GetDashboardInboxCardAsync()
	{
		CommandBuilder cb = NewCommand("GetDashboardInboxCard");
		return await base.SendCommandAsync<ResponseAPP_DashboardInboxCard>(cb);
	}
	
	/// <summary>
	/// Same command as GetDashboardLatestFilesCard, with its single bool.
	/// </summary>
	public async Task<ResponseAPP_DashboardLatestFilesCard> GetDashboardLatestFilesCardAsync(bool isBoxOnlyProject)
	{
		CommandBuilder cb = NewCommand("GetDashboardLatestFilesCard")
		.AddArgumentSimple<bool>("isBoxOnlyProject", isBoxOnlyProject);
		return await base.SendCommandAsync<ResponseAPP_DashboardLatestFilesCard>(cb);
	}
	
	/// <summary>
	/// Same command as GetDraft; the task yields a ResponseData.
	/// </summary>
	public async Task<ResponseData> GetDraftAsync(int draftID)
	{
		CommandBuilder cb = NewCommand("GetDraft")
		.AddArgumentSimple<int>("draftID", draftID);
		return await base.SendCommandAsync<ResponseData>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_Draft> GetDrafts2Async()
	{
		CommandBuilder cb = NewCommand("GetDrafts2");
		return await base.SendCommandAsync<ResponseListAPP_Draft>(cb);
	}
	
	/// <summary>
	/// Same command as GetDraftsData, awaited.
	/// </summary>
	public async Task<ResponseListData> GetDraftsDataAsync(List<int> draftIDs)
	{
		CommandBuilder cb = NewCommand("GetDraftsData")
		.AddArgument<List<int>>("draftIDs", draftIDs);
		return await base.SendCommandAsync<ResponseListData>(cb);
	}
	
	/// <summary>
	/// Same six-argument command as GetDrawingLinks3, including the nullable listID.
	/// </summary>
	public async Task<ResponseListAPP_DrawingLink> GetDrawingLinks3Async(int drawingID, APP_FileStoreFolderTypeEnum type, int? listID)
	{
		CommandBuilder cb = NewCommand("GetDrawingLinks3")
		.AddArgumentSimple<int>("drawingID", drawingID)
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgument<int?>("listID", listID);
		return await base.SendCommandAsync<ResponseListAPP_DrawingLink>(cb);
	}
	
	/// <summary>
	/// Same command as GetDrawingMarkupsByAreaFileRevisionID, awaited.
	/// </summary>
	public async Task<ResponseListAPP_DrawingMarkup> GetDrawingMarkupsByAreaFileRevisionIDAsync(int areaFileRevisionID)
	{
		CommandBuilder cb = NewCommand("GetDrawingMarkupsByAreaFileRevisionID")
		.AddArgumentSimple<int>("areaFileRevisionID", areaFileRevisionID);
		return await base.SendCommandAsync<ResponseListAPP_DrawingMarkup>(cb);
	}
	
	/// <summary>
	/// Same command as GetDrawingMarkupsByDrawingID, awaited.
	/// </summary>
	public async Task<ResponseListAPP_DrawingMarkup> GetDrawingMarkupsByDrawingIDAsync(int drawingID)
	{
		CommandBuilder cb = NewCommand("GetDrawingMarkupsByDrawingID")
		.AddArgumentSimple<int>("drawingID", drawingID);
		return await base.SendCommandAsync<ResponseListAPP_DrawingMarkup>(cb);
	}
	
	/// <summary>
	/// Same command as GetElementFilters, awaited.
	/// </summary>
	public async Task<ResponseAPP_ElementFilters> GetElementFiltersAsync(int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetElementFilters")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return await base.SendCommandAsync<ResponseAPP_ElementFilters>(cb);
	}
	
	/// <summary>
	/// Context arguments only; the task yields the byte array response.
	/// </summary>
	public async Task<ResponseArrayByte> GetEPSGGridAsync()
	{
		CommandBuilder cb = NewCommand("GetEPSGGrid");
		return await base.SendCommandAsync<ResponseArrayByte>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_AddressBookUser> GetFreeBimProjectUsers2Async()
	{
		CommandBuilder cb = NewCommand("GetFreeBimProjectUsers2");
		return await base.SendCommandAsync<ResponseListAPP_AddressBookUser>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_FreeBimPromotion> GetFreeBimPromotionAsync()
	{
		CommandBuilder cb = NewCommand("GetFreeBimPromotion");
		return await base.SendCommandAsync<ResponseAPP_FreeBimPromotion>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_GisCompactItem> GetGISCompactItemsAsync()
	{
		CommandBuilder cb = NewCommand("GetGISCompactItems");
		return await base.SendCommandAsync<ResponseListAPP_GisCompactItem>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_Group> GetGroupsAsync()
	{
		CommandBuilder cb = NewCommand("GetGroups");
		return await base.SendCommandAsync<ResponseListAPP_Group>(cb);
	}
	
	/// <summary>
	/// Same command as GetLatestFilesByAreaFileID, with the single int under areaFileIDs.
	/// </summary>
	public async Task<ResponseAPP_FileStoreFile> GetLatestFilesByAreaFileIDAsync(APP_FileStoreFolderTypeEnum type, int areaFileIDs, int? listID)
	{
		CommandBuilder cb = NewCommand("GetLatestFilesByAreaFileID")
		.AddArgument<APP_FileStoreFolderTypeEnum>("type", type)
		.AddArgumentSimple<int>("areaFileIDs", areaFileIDs)
		.AddArgument<int?>("listID", listID);
		return await base.SendCommandAsync<ResponseAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Same six-argument command as GetNotifyTaskUserAttachmentUrls, awaited.
	/// </summary>
	public async Task<ResponseListTaskNotificationTemplatePDF> GetNotifyTaskUserAttachmentUrlsAsync(List<int> taskIDs, List<int> siteUserIDs, int frontPageTemplateID)
	{
		CommandBuilder cb = NewCommand("GetNotifyTaskUserAttachmentUrls")
		.AddArgument<List<int>>("taskIDs", taskIDs)
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple<int>("frontPageTemplateID", frontPageTemplateID);
		return await base.SendCommandAsync<ResponseListTaskNotificationTemplatePDF>(cb);
	}
	
	/// <summary>
	/// Same command as GetPlannedChecklists, with string IDs.
	/// </summary>
	public async Task<ResponseListAPP_PlannedChecklist> GetPlannedChecklistsAsync(List<string> plannedChecklistIDs)
	{
		CommandBuilder cb = NewCommand("GetPlannedChecklists")
		.AddArgument<List<string>>("plannedChecklistIDs", plannedChecklistIDs);
		return await base.SendCommandAsync<ResponseListAPP_PlannedChecklist>(cb);
	}
	
	/// <summary>
	/// Same command as GetPlannedControlPlanRegistrations, awaited.
	/// </summary>
	public async Task<ResponseListAPP_ControlPlanRegistration> GetPlannedControlPlanRegistrationsAsync(List<string> plannedIDs)
	{
		CommandBuilder cb = NewCommand("GetPlannedControlPlanRegistrations")
		.AddArgument<List<string>>("plannedIDs", plannedIDs);
		return await base.SendCommandAsync<ResponseListAPP_ControlPlanRegistration>(cb);
	}
	
	/// <summary>
	/// Context arguments only; the task yields a string response.
	/// </summary>
	public async Task<ResponseString> GetPrintServiceAddressAsync()
	{
		CommandBuilder cb = NewCommand("GetPrintServiceAddress");
		return await base.SendCommandAsync<ResponseString>(cb);
	}
	
	/// <summary>
	/// Context arguments only; the task yields a ResponseProject2.
	/// </summary>
	public async Task<ResponseProject2> GetProject3Async()
	{
		CommandBuilder cb = NewCommand("GetProject3");
		return await base.SendCommandAsync<ResponseProject2>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListProjectCompactItem3> GetProjectCompactItems3Async()
	{
		CommandBuilder cb = NewCommand("GetProjectCompactItems3");
		return await base.SendCommandAsync<ResponseListProjectCompactItem3>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_ProjectConfiguration> GetProjectConfigurationAsync()
	{
		CommandBuilder cb = NewCommand("GetProjectConfiguration");
		return await base.SendCommandAsync<ResponseAPP_ProjectConfiguration>(cb);
	}
	
	/// <summary>
	/// Same command as GetProjectServiceBaseUrl, carrying both project numbers.
	/// </summary>
	public async Task<ResponseString> GetProjectServiceBaseUrlAsync(int requestedProjectID)
	{
		CommandBuilder cb = NewCommand("GetProjectServiceBaseUrl")
		.AddArgumentSimple<int>("requestedProjectID", requestedProjectID);
		return await base.SendCommandAsync<ResponseString>(cb);
	}
	
	/// <summary>
	/// Same command as GetQRDrawingInfo, with the URL sent unchanged.
	/// </summary>
	public async Task<ResponseAPP_DrawingQRInfo> GetQRDrawingInfoAsync(string url)
	{
		CommandBuilder cb = NewCommand("GetQRDrawingInfo")
		.AddArgumentSimple("url", url);
		return await base.SendCommandAsync<ResponseAPP_DrawingQRInfo>(cb);
	}
	
	/// <summary>
	/// Same command as GetResponsibleDetails, awaited.
	/// </summary>
	public async Task<ResponseAPP_ResponsibleDetails> GetResponsibleDetailsAsync(int roleID)
	{
		CommandBuilder cb = NewCommand("GetResponsibleDetails")
		.AddArgumentSimple<int>("roleID", roleID);
		return await base.SendCommandAsync<ResponseAPP_ResponsibleDetails>(cb);
	}
	
	/// <summary>
	/// Same command as GetRoomLandingDataQR, with the building base ID first.
	/// </summary>
	public async Task<ResponseAPP_LandingData> GetRoomLandingDataQRAsync(int buildingBaseID, string roomExternalID)
	{
		CommandBuilder cb = NewCommand("GetRoomLandingDataQR")
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID)
		.AddArgumentSimple("roomExternalID", roomExternalID);
		return await base.SendCommandAsync<ResponseAPP_LandingData>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseListAPP_SiteWalkCompactItem> GetSiteWalkCaptureCompactItemsAsync()
	{
		CommandBuilder cb = NewCommand("GetSiteWalkCaptureCompactItems");
		return await base.SendCommandAsync<ResponseListAPP_SiteWalkCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetSiteWalkCapturePath2, awaited.
	/// </summary>
	public async Task<ResponseAPP_SiteWalk> GetSiteWalkCapturePath2Async(int id)
	{
		CommandBuilder cb = NewCommand("GetSiteWalkCapturePath2")
		.AddArgumentSimple<int>("id", id);
		return await base.SendCommandAsync<ResponseAPP_SiteWalk>(cb);
	}
	
	/// <summary>
	/// Context arguments only; the sold unit comes from NewCommand.
	/// </summary>
	public async Task<ResponseListAPP_FileStoreFile> GetSoldUnitFilesAsync()
	{
		CommandBuilder cb = NewCommand("GetSoldUnitFiles");
		return await base.SendCommandAsync<ResponseListAPP_FileStoreFile>(cb);
	}
	
	/// <summary>
	/// Same command as GetTask, awaited.
	/// </summary>
	public async Task<ResponseAPP_Task> GetTaskAsync(int taskID)
	{
		CommandBuilder cb = NewCommand("GetTask")
		.AddArgumentSimple<int>("taskID", taskID);
		return await base.SendCommandAsync<ResponseAPP_Task>(cb);
	}
	
	/// <summary>
	/// Same command as GetTaskCompactItems4, awaited.
	/// </summary>
	public async Task<ResponseListTaskCompactItem> GetTaskCompactItems4Async(List<FolderFilterKindEnum> filters)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItems4")
		.AddArgument<List<FolderFilterKindEnum>>("filters", filters);
		return await base.SendCommandAsync<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetTaskCompactItemsByTaskIDs, awaited.
	/// </summary>
	public async Task<ResponseListTaskCompactItem> GetTaskCompactItemsByTaskIDsAsync(List<int> taskIDs)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItemsByTaskIDs")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		return await base.SendCommandAsync<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetTaskCompactItemsByViewID, awaited.
	/// </summary>
	public async Task<ResponseListTaskCompactItem> GetTaskCompactItemsByViewIDAsync(int viewID)
	{
		CommandBuilder cb = NewCommand("GetTaskCompactItemsByViewID")
		.AddArgumentSimple<int>("viewID", viewID);
		return await base.SendCommandAsync<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_TaskConfiguration> GetTaskConfigurationAsync()
	{
		CommandBuilder cb = NewCommand("GetTaskConfiguration");
		return await base.SendCommandAsync<ResponseAPP_TaskConfiguration>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_TaskFolderResult> GetTaskFolders2Async()
	{
		CommandBuilder cb = NewCommand("GetTaskFolders2");
		return await base.SendCommandAsync<ResponseAPP_TaskFolderResult>(cb);
	}
	
	/// <summary>
	/// Same command as GetTaskItemsForBuildingElement, with the element ID first.
	/// </summary>
	public async Task<ResponseListTaskCompactItem> GetTaskItemsForBuildingElementAsync(string elementUniqueID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForBuildingElement")
		.AddArgumentSimple("elementUniqueID", elementUniqueID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return await base.SendCommandAsync<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetTaskItemsForRoom2, with the room ID first.
	/// </summary>
	public async Task<ResponseListTaskCompactItem> GetTaskItemsForRoom2Async(string roomExternalID, int buildingBaseID)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForRoom2")
		.AddArgumentSimple("roomExternalID", roomExternalID)
		.AddArgumentSimple<int>("buildingBaseID", buildingBaseID);
		return await base.SendCommandAsync<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetTaskItemsForZone, awaited.
	/// </summary>
	public async Task<ResponseListTaskCompactItem> GetTaskItemsForZoneAsync(string zoneName)
	{
		CommandBuilder cb = NewCommand("GetTaskItemsForZone")
		.AddArgumentSimple("zoneName", zoneName);
		return await base.SendCommandAsync<ResponseListTaskCompactItem>(cb);
	}
	
	/// <summary>
	/// Same command as GetTasks, awaited.
	/// </summary>
	public async Task<ResponseListAPP_Task> GetTasksAsync(List<int> taskIDs)
	{
		CommandBuilder cb = NewCommand("GetTasks")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		return await base.SendCommandAsync<ResponseListAPP_Task>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseAPP_UserActivities> GetUserActivitiesAsync()
	{
		CommandBuilder cb = NewCommand("GetUserActivities");
		return await base.SendCommandAsync<ResponseAPP_UserActivities>(cb);
	}
	
	/// <summary>
	/// Context arguments only, awaited.
	/// </summary>
	public async Task<ResponseUserProfileData> GetUserProfileAsync()
	{
		CommandBuilder cb = NewCommand("GetUserProfile");
		return await base.SendCommandAsync<ResponseUserProfileData>(cb);
	}
	
	/// <summary>
	/// Same command as GetViewTaskReminder, awaited.
	/// </summary>
	public async Task<ResponseViewTaskReminder> GetViewTaskReminderAsync(List<int> taskIDs)
	{
		CommandBuilder cb = NewCommand("GetViewTaskReminder")
		.AddArgument<List<int>>("taskIDs", taskIDs);
		return await base.SendCommandAsync<ResponseViewTaskReminder>(cb);
	}
	
	/// <summary>
	/// Same command as GetZoneLandingData, awaited.
	/// </summary>
	public async Task<ResponseAPP_LandingData> GetZoneLandingDataAsync(string zoneName)
	{
		CommandBuilder cb = NewCommand("GetZoneLandingData")
		.AddArgumentSimple("zoneName", zoneName);
		return await base.SendCommandAsync<ResponseAPP_LandingData>(cb);
	}
	
	/// <summary>
	/// Same command as InviteFreeBimUser, with the email unchecked.
	/// </summary>
	public async Task<RemoteResponse> InviteFreeBimUserAsync(string invitationEmail)
	{
		CommandBuilder cb = NewCommand("InviteFreeBimUser")
		.AddArgumentSimple("invitationEmail", invitationEmail);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as LinkToExistingTask, keeping the from-then-to order.
	/// </summary>
	public async Task<RemoteResponse> LinkToExistingTaskAsync(int fromTaskID, int toTaskID)
	{
		CommandBuilder cb = NewCommand("LinkToExistingTask")
		.AddArgumentSimple<int>("fromTaskID", fromTaskID)
		.AddArgumentSimple<int>("toTaskID", toTaskID);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as MigrationBackupDatabase, with the whole file as one argument.
	/// </summary>
	public async Task<RemoteResponse> MigrationBackupDatabaseAsync(string databaseName, byte[] databaseFileBytes)
	{
		CommandBuilder cb = NewCommand("MigrationBackupDatabase")
		.AddArgumentSimple("databaseName", databaseName)
		.AddArgument<byte[]>("databaseFileBytes", databaseFileBytes);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same ten-argument command, in the same order, as NotifyTaskUsers.
	/// </summary>
	public async Task<RemoteResponse> NotifyTaskUsersAsync(List<int> taskIDs, List<int> siteUserIDs, string message, bool logToTask, bool useFrontPageTemplate, List<TaskNotificationTemplatePDF> frontPagePDFs, int frontPageTemplateID)
	{
		CommandBuilder cb = NewCommand("NotifyTaskUsers")
		.AddArgument<List<int>>("taskIDs", taskIDs)
		.AddArgument<List<int>>("siteUserIDs", siteUserIDs)
		.AddArgumentSimple("message", message)
		.AddArgumentSimple<bool>("logToTask", logToTask)
		.AddArgumentSimple<bool>("useFrontPageTemplate", useFrontPageTemplate)
		.AddArgument<List<TaskNotificationTemplatePDF>>("frontPagePDFs", frontPagePDFs)
		.AddArgumentSimple<int>("frontPageTemplateID", frontPageTemplateID);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as PrintChecklist, awaited.
	/// </summary>
	public async Task<ResponseString> PrintChecklistAsync(int checklistID, ChecklistExportSettings settings)
	{
		CommandBuilder cb = NewCommand("PrintChecklist")
		.AddArgumentSimple<int>("checklistID", checklistID)
		.AddArgument<ChecklistExportSettings>("settings", settings);
		return await base.SendCommandAsync<ResponseString>(cb);
	}
	
	/// <summary>
	/// Same six-argument command as PrintPdfReport, awaited.
	/// </summary>
	public async Task<ResponseString> PrintPdfReportAsync(int taskID, bool includeAttachments, bool largeImages)
	{
		CommandBuilder cb = NewCommand("PrintPdfReport")
		.AddArgumentSimple<int>("taskID", taskID)
		.AddArgumentSimple<bool>("includeAttachments", includeAttachments)
		.AddArgumentSimple<bool>("largeImages", largeImages);
		return await base.SendCommandAsync<ResponseString>(cb);
	}
	
	/// <summary>
	/// Context arguments only, like AcceptInvitationAsync.
	/// </summary>
	public async Task<RemoteResponse> RejectInvitationAsync()
	{
		CommandBuilder cb = NewCommand("RejectInvitation");
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as ReportError, awaited.
	/// </summary>
	public async Task<RemoteResponse> ReportErrorAsync(string message)
	{
		CommandBuilder cb = NewCommand("ReportError")
		.AddArgumentSimple("message", message);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same eight-argument command as RequestExternalInputForTask, awaited.
	/// </summary>
	public async Task<RemoteResponse> RequestExternalInputForTaskAsync(int taskID, string email, string name, string companyName, string message)
	{
		CommandBuilder cb = NewCommand("RequestExternalInputForTask")
		.AddArgumentSimple<int>("taskID", taskID)
		.AddArgumentSimple("email", email)
		.AddArgumentSimple("name", name)
		.AddArgumentSimple("companyName", companyName)
		.AddArgumentSimple("message", message);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as SaveDraft3, with the task object under the name draft.
	/// </summary>
	public async Task<ResponseAPP_Draft> SaveDraft3Async(APP_PostTask draft)
	{
		CommandBuilder cb = NewCommand("SaveDraft3")
		.AddArgument<APP_PostTask>("draft", draft);
		return await base.SendCommandAsync<ResponseAPP_Draft>(cb);
	}
	
	/// <summary>
	/// Same command as SendFreeBimPromotionRequest, awaited.
	/// </summary>
	public async Task<RemoteResponse> SendFreeBimPromotionRequestAsync(APP_FreeBimPromotionRequest request)
	{
		CommandBuilder cb = NewCommand("SendFreeBimPromotionRequest")
		.AddArgument<APP_FreeBimPromotionRequest>("request", request);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as SetStatusForActivity, keeping the lower-case activityId name.
	/// </summary>
	public async Task<RemoteResponse> SetStatusForActivityAsync(int activityId, ActivityStatusEnum status)
	{
		CommandBuilder cb = NewCommand("SetStatusForActivity")
		.AddArgumentSimple<int>("activityId", activityId)
		.AddArgument<ActivityStatusEnum>("status", status);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as UpdateQuickField2, awaited.
	/// </summary>
	public async Task<RemoteResponse> UpdateQuickField2Async(int id, string title)
	{
		CommandBuilder cb = NewCommand("UpdateQuickField2")
		.AddArgumentSimple<int>("id", id)
		.AddArgumentSimple("title", title);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
	
	/// <summary>
	/// Same command as UploadCaptureSiteWalkFilePart, awaited.
	/// </summary>
	public async Task<RemoteResponse> UploadCaptureSiteWalkFilePartAsync(string siteWalkGuid, APP_CaptureSiteWalkFilePart filePart)
	{
		CommandBuilder cb = NewCommand("UploadCaptureSiteWalkFilePart")
		.AddArgumentSimple("siteWalkGuid", siteWalkGuid)
		.AddArgument<APP_CaptureSiteWalkFilePart>("filePart", filePart);
		return await base.SendCommandAsync<RemoteResponse>(cb);
	}
}
}
