using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Models.Checklist;

namespace Common.Controls
{
	/// <summary>
	/// What a registration item row shows: the kind of value (which picks the editor), the value as
	/// text, a date, segmented options, a counter, and the markers for what is attached to it.
	/// </summary>
	public class RegistrationItemData
	{
		/// <summary>
		/// The editor a row gets. The names the templates use stand for the editor that shows them:
		/// a string is edited as text, a float as a decimal, an enum as a list, a colour as red/green
		/// segments, a date as a date and a date-time as a date with its time.
		/// </summary>
		public enum ValueType
		{
			Invalid,
			Text,
			String = Text,
			Integer,
			Double,
			Float = Double,
			DateValue,
			Date = DateValue,
			TimeValue,
			DateTime = TimeValue,
			List,
			Enum = List,
			RedGreen,
			Color = RedGreen,
			RedGreenCounter,
			Photos
		}

		/// <summary>
		/// The editor a checklist template item gets, the same on the checklist and on the item's own page.
		/// </summary>
		public static ValueType TypeOf(TemplateValueType valueType)
		{
			switch (valueType)
			{
				case TemplateValueType.Integer:
				case TemplateValueType.SafetyIndex:
					return ValueType.Integer;
				case TemplateValueType.Float:
				case TemplateValueType.Calculation:
					return ValueType.Double;
				case TemplateValueType.Date:
					return ValueType.DateValue;
				case TemplateValueType.DateTime:
					return ValueType.TimeValue;
				case TemplateValueType.List:
				case TemplateValueType.MultiSelectList:
				case TemplateValueType.Person:
				case TemplateValueType.MultiSelectPerson:
				case TemplateValueType.Company:
				case TemplateValueType.WorkDescription:
				case TemplateValueType.Weather:
				case TemplateValueType.Conditional:
					return ValueType.List;
				case TemplateValueType.RGY:
				case TemplateValueType.RG:
					return ValueType.RedGreen;
				case TemplateValueType.SafetyCount:
					return ValueType.RedGreenCounter;
				case TemplateValueType.Attachment:
				case TemplateValueType.Signature:
					return ValueType.Photos;
				default:
					return ValueType.Text;
			}
		}

		public enum IntegerOperation
		{
			Add,
			Subtract
		}

		public ValueType Type { get; set; }
		public string Value { get; set; }
		public DateTime? DateValue { get; set; }
		public List<SegmentedControlOption> ListOptions { get; set; } = new List<SegmentedControlOption>();
		public RedGreenCounterValue CounterValue { get; set; } = new RedGreenCounterValue(0, 0);

		public bool AddSubtractButtons { get; set; }
		public bool CanNavigate { get; set; }
		public bool ShowQuickActions { get; set; }
		public bool HasPhoto { get; set; }
		public bool HasTask { get; set; }
		public bool HasComment { get; set; }
		public bool HasDocumentAttachment { get; set; }
		public bool HasHelpTextOrDocument { get; set; }

		/// <summary>
		/// With options to pick from, the row shows them as segments instead of its editor.
		/// </summary>
		public bool ShowSegmentedControl
		{
			get { return ListOptions != null && ListOptions.Any(); }
		}
	}
}
