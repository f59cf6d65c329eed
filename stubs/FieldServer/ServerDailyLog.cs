// Stands in for the app's servers: a daily log on a project (a task posted with IsDailyLog through CommitTask5): the
// work package it is for, its entry date and values, kept as a draft or submitted.
using System;
using System.Collections.Generic;
using Field.Service;

namespace FieldServer
{
	public class ServerDailyLog
	{
		public int ID;
		public string Guid;
		public ServerUser Author;
		public ServerRole CreatorRole;
		public ServerRole ResponsibleRole;
		public DailyLogStateEnum State;
		public DateTime EntryDate;
		public string Description;
		public List<PropertyValue> Properties = new List<PropertyValue>();
		public List<APP_TaskReportEntryAttachment> Attachments = new List<APP_TaskReportEntryAttachment>();
		public DateTime Modified;
	}
}
