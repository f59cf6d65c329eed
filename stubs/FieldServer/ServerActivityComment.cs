// Stands in for the app's servers: one line of an activity's chat: a comment (with its files, and the roadblock it
// opens or closes) or a status change, who wrote it and whom it was sent to.
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerActivityComment
	{
		public int ID;
		public APP_ActivityCommentTypeEnum Type;
		public string Content;
		public ServerUser Author;
		public DateTime Created;
		public List<APP_ActivityFile> Files = new List<APP_ActivityFile>();
		public int? RoadblockID;
		public int? ProjectRoadblockID;
		public bool RoadblockActive;
		/// <summary>The names of the crews and management the comment was sent to.</summary>
		public List<string> Notified = new List<string>();
	}
}
