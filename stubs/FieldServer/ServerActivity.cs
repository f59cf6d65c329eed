// Stands in for the app's servers: a planned activity of a project (planning): a piece of work in a zone for a work
// package, its planned dates and status, and its chat (comments, status changes, roadblocks).
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerActivity
	{
		public int ID;
		public string Title;
		public string ActivityType;
		public string Description;
		public int ZoneID;
		public string ZoneName;
		public string Floor;
		public DateTime PlannedStart;
		public DateTime PlannedFinish;
		public ActivityStatusEnum Status;
		public ActivityConditionEnum Condition;
		public ServerRole WorkPackage;
		public string Workflow;
		public List<ServerActivityComment> Comments = new List<ServerActivityComment>();
		/// <summary>User → how many comments they have seen (the chat read up to).</summary>
		public Dictionary<ServerUser, int> Read = new Dictionary<ServerUser, int>();
	}
}
