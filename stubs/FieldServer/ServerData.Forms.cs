// Stands in for the app's servers: the forms part of the seed. Every project has two form templates (Handover, under
// the folder Quality, and Safety walk) and its subcontractor's role works in the work package Electrical installation;
// School Extension (1002) has an inspection plan and a test plan for that work package, each with two points, and its
// daily logs hold weather entries (a sky that, when rain, asks for the rainfall, and a required note).
using System.Collections.Generic;
using System.Linq;
using Field.Service;

namespace FieldServer
{
	public partial class ServerData
	{
		public const int HandoverTypeID = 11;
		public const int SafetyWalkTypeID = 12;
		public const int InspectionPlanChecklistTypeID = 71;
		public const int TestPlanChecklistTypeID = 72;
		public const int WeatherTypeID = 5;
		public const int WeatherSkyMasterID = 20;
		public const int WeatherRainfallMasterID = 201;
		public const int WeatherNoteMasterID = 30;

		static partial void SeedForms(ServerData data)
		{
			foreach (var project in data.Projects)
			{
				var subcontractor = project.Roles.Last();
				var workPackage = new APP_WorkPackage { ID = project.ID * 10 + 7, Name = "Electrical installation", Workflows = new List<APP_Workflow>() };
				project.RoleWorkPackages[subcontractor] = workPackage;

				project.ChecklistTemplates.Add(Template(project.ID * 10 + 1, HandoverTypeID, "Handover", "HO",
					Item("doors", "Doors fitted", TemplateValueTypeEnum.List, true),
					Item("painted", "Walls painted", TemplateValueTypeEnum.List, false),
					Item("remarks", "Remarks", TemplateValueTypeEnum.Text, false)));
				project.ChecklistTemplates.Add(Template(project.ID * 10 + 2, SafetyWalkTypeID, "Safety walk", "SW",
					Item("scaffolding", "Scaffolding inspected", TemplateValueTypeEnum.List, false),
					Item("findings", "Findings", TemplateValueTypeEnum.Text, true)));
				project.ChecklistFolders.Add(new APP_ChecklistFolder
				{
					Name = "Quality",
					Type = APP_ChecklistFolderTypeEnum.Folder,
					Children = new List<APP_ChecklistFolder> { new APP_ChecklistFolder { Name = "Handover", ChecklistTypeID = HandoverTypeID, Type = APP_ChecklistFolderTypeEnum.Checklist, Children = new List<APP_ChecklistFolder>() } },
				});
				project.ChecklistFolders.Add(new APP_ChecklistFolder { Name = "Safety walk", ChecklistTypeID = SafetyWalkTypeID, Type = APP_ChecklistFolderTypeEnum.Checklist, Children = new List<APP_ChecklistFolder>() });

				if (project.ID != 1002)
					continue;
				project.DailyLogTypeTemplates.Add(Weather());
				project.ControlPlans.Add(Plan(project.ID * 10 + 1, ControlPlanTypeEnum.InspectionPlan, "Cable routes", "IP", InspectionPlanChecklistTypeID, project.ID * 10 + 3, workPackage,
					PlanItem(project.ID * 100 + 1, "1.1", "Cable trays fixed", "Level 1"),
					PlanItem(project.ID * 100 + 2, "1.2", "Fire stopping at penetrations", "Level 2")));
				project.ControlPlans.Add(Plan(project.ID * 10 + 2, ControlPlanTypeEnum.TestPlan, "Circuit tests", "TP", TestPlanChecklistTypeID, project.ID * 10 + 4, workPackage,
					PlanItem(project.ID * 100 + 3, "2.1", "Insulation resistance", "Level 1"),
					PlanItem(project.ID * 100 + 4, "2.2", "RCD trip times", "Level 1")));
			}
		}

		static APP_DailyLogTypeTemplate Weather()
		{
			ViewPropertyDefinition Property(int masterID, string name, PropertyTypeEnum type, params ViewPropertyDefinition[] children) => new ViewPropertyDefinition
			{
				MasterID = masterID, Name = name, ValueType = type, IsActive = true, Children = children.ToList(), EnumListItems = new List<EnumerationItem>(),
			};
			var sky = Property(WeatherSkyMasterID, "Sky", PropertyTypeEnum.Enum, Property(21, null, PropertyTypeEnum.Conditional, Property(WeatherRainfallMasterID, "Rainfall", PropertyTypeEnum.Text)));
			sky.Children[0].ValueDefinition = "rain";
			sky.EnumListItems.Add(new EnumerationItem { Key = "sun", Value = "Sun" });
			sky.EnumListItems.Add(new EnumerationItem { Key = "rain", Value = "Rain" });
			var note = Property(WeatherNoteMasterID, "Note", PropertyTypeEnum.Text);
			note.IsRequired = true;
			return new APP_DailyLogTypeTemplate { ID = WeatherTypeID, Name = "Weather", AddByDefault = true, IsMultiEntry = true, Properties = new List<ViewPropertyDefinition> { sky, note } };
		}

		static APP_ChecklistTemplate Template(int id, int typeID, string name, string prefix, params APP_ChecklistTemplateItem[] items)
		{
			return new APP_ChecklistTemplate
			{
				ID = id,
				TypeID = typeID,
				Type = TemplateTypeEnum.Checklist,
				Name = name,
				Prefix = prefix,
				IsActive = true,
				HasWriteChecklistAccess = true,
				Items = new[] { new APP_ChecklistTemplateItem { Type = TemplateItemTypeEnum.Header, Key = "general", Name = name, ValueType = TemplateValueTypeEnum.Heading, ListItems = new List<APP_ChecklistListItem>(), Children = new List<APP_ChecklistTemplateItem>() } }.Concat(items).ToList(),
				HoldPoints = new List<APP_ChecklistHoldPoint>(),
				WorkPackages = new List<APP_WorkPackage>(),
				PlanItemIDs = new List<int>(),
			};
		}

		/// <summary>A body item: a yes/no choice (a list of Yes and No) or a text.</summary>
		static APP_ChecklistTemplateItem Item(string key, string name, TemplateValueTypeEnum type, bool required)
		{
			var choices = type == TemplateValueTypeEnum.List ? new[] { "Yes", "No" } : new string[0];
			return new APP_ChecklistTemplateItem
			{
				Type = TemplateItemTypeEnum.Body,
				Key = key,
				Name = name,
				ValueType = type,
				IsRequired = required,
				OnlyAllowListValues = type == TemplateValueTypeEnum.List,
				ListItems = choices.Select(c => new APP_ChecklistListItem { Key = c, Value = c }).ToList(),
				Children = new List<APP_ChecklistTemplateItem>(),
			};
		}

		static APP_ControlPlan Plan(int id, ControlPlanTypeEnum type, string name, string prefix, int checklistTypeID, int checklistTemplateID, APP_WorkPackage workPackage, params APP_ControlPlanItem[] items)
		{
			return new APP_ControlPlan
			{
				ID = id,
				Name = name,
				PlanType = type,
				IsActive = true,
				CanCreateRegistrations = true,
				ReflectedChecklistTypeID = checklistTypeID,
				ReflectedChecklistTemplateID = checklistTemplateID,
				ReflectedChecklistPrefix = prefix,
				WorkPackageID = workPackage.ID,
				WorkPackageName = workPackage.Name,
				Types = new List<APP_ControlPlanType>
				{
					new APP_ControlPlanType { Name = workPackage.Name, Groups = new List<APP_ControlPlanGroup> { new APP_ControlPlanGroup { Name = name, Items = items.ToList() } } },
				},
			};
		}

		static APP_ControlPlanItem PlanItem(int id, string number, string subject, string zone)
		{
			return new APP_ControlPlanItem
			{
				ID = id,
				ItemNumber = number,
				Subject = subject,
				Method = "Visual",
				Extent = "Each " + zone.ToLowerInvariant(),
				AcceptCriterion = "As specified",
				Zones = new List<APP_ControlPlanItemZone> { new APP_ControlPlanItemZone { Name = zone } },
			};
		}
	}
}
