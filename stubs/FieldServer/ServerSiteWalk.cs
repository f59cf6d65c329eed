// Stands in for the app's servers: a site walk committed (CommitCaptureSiteWalk2): where it starts and ends, the
// video parts it was uploaded in and the recording's metadata.
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerSiteWalk
	{
		public int ID;
		public string Guid;
		public ServerUser Author;
		public APP_PostLocation Start;
		public APP_PostLocation End;
		public string MetadataJson;
		/// <summary>The parts in the order the walk names them, and the bytes uploaded for each.</summary>
		public List<string> FileNames = new List<string>();
		public long VideoLength;
		public DateTime Created;
		/// <summary>The points of its path (start and end), listed with the project's captures.</summary>
		public List<ServerCapturePoint> Path = new List<ServerCapturePoint>();
	}
}
