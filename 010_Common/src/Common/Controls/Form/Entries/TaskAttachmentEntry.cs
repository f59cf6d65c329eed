using System;
using System.Collections.ObjectModel;
using Common.Models;
using Common.ViewModels;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// The tasks linked to a registration, each drawn as a thumbnail that opens it, and a button to
	/// link another.
	/// </summary>
	public class TaskAttachmentEntry : FormEntry<ObservableCollection<TaskAttachmentData>>
	{
		public Action<TaskAttachmentData> AttachmentClicked { get; set; }
		public Action AddTaskAttachment { get; set; }

		public TaskAttachmentEntry()
		{
		}

		public TaskAttachmentEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
