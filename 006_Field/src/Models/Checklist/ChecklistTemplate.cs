/*
 * Converts app-side checklist template records into the shared checklist model types, adding the
 * fields the Field app needs. ChecklistTemplate.From maps each item through
 * ChecklistTemplateItem.From, which recurses into Children and maps description files through
 * DescriptionFile.From, so a whole template tree is converted in one call. HoldPoints,
 * WorkPackages, PlanItemIDs and ConditionValues are assigned rather than copied, so the result
 * shares those list instances with the source.
 */
namespace Field.Models.Checklist
{
    using Common.Models.Checklist;
    using Field.Service;
    using Field.Utilities;
    using System.Collections.Generic;
    using System.Linq;
    using static Common.Utilities.UrlUtilities;

    public class ChecklistTemplate : ChecklistTemplateBase
    {
        public int? ZoneLayerID { get; set; }
        public string ChecklistPdfTemplateUrl { get; set; }
        public LocationLinkTypeEnum LocationLinkType { get; set; }
        public bool HasWriteChecklistAccess { get; set; }
        public bool IsSafetyChecklist { get; set; }
        public bool IsHoldPointsChecklist { get; set; }
        public List<APP_ChecklistHoldPoint> HoldPoints { get; set; }
        public List<APP_WorkPackage> WorkPackages { get; set; }
        public List<int> PlanItemIDs { get; set; }

        /// <summary>
        /// Items is mapped without a null check, unlike Children and DescriptionFiles in the item
        /// mapping, so the source must carry a non-null Items list.
        /// </summary>
        public static ChecklistTemplate From(APP_ChecklistTemplate x)
        {
            return new ChecklistTemplate
            {
                TypeID = x.TypeID,
                ID = x.ID,
                Name = x.Name,
                Prefix = x.Prefix,
                IsActive = x.IsActive,
                IsLocationRequired = x.IsLocationRequired,
                IsLocationActive = x.IsLocationActive,
                Items = x.Items.Select(ChecklistTemplateItem.From).ToList(),
                ZoneLayerID = x.ZoneLayerID,
                ChecklistPdfTemplateUrl = x.ChecklistPdfTemplateUrl,
                LocationLinkType = x.LocationLinkType,
                HasWriteChecklistAccess = x.HasWriteChecklistAccess,
                IsSafetyChecklist = x.IsSafetyChecklist,
                IsHoldPointsChecklist = x.IsHoldPointsChecklist,
                HoldPoints = x.HoldPoints,
                WorkPackages = x.WorkPackages,
                PlanItemIDs = x.PlanItemIDs,
            };
        }
    }

    /// <summary>
    /// Item model extended with PDF autofill settings, hold point and safety category IDs, and zone
    /// or room property names.
    /// </summary>
    public class ChecklistTemplateItem : ChecklistTemplateItemBase
    {
        public APP_AutoFillPDFDataTypeEnum AutoFillPdfFieldDataType { get; set; }
        public APP_AutoFillPDFFieldModeEnum AutoFillPdfFieldMode { get; set; }
        public bool ShowPdfFieldInList { get; set; }
        public bool IsPDFListType { get; set; }
        public bool OnlyAllowListValues { get; set; }
        public int? HoldPointID { get; set; }
        public int? SafetyCategoryID { get; set; }
        public string ZonePropertyName { get; set; }
        public string RoomPropertyName { get; set; }

        /// <summary>
        /// Returned as the base type so the same method serves as the Select selector for both
        /// top-level Items and its own Children. The one source field BimPropertyName is routed by
        /// ValueType: with ValueType Zone and BimPropertyName "Level", ZonePropertyName becomes
        /// "Level" while BimPropertyName and RoomPropertyName stay null, and any type other than
        /// BimZone, Zone or BimRoom leaves all three null. Missing Children or DescriptionFiles
        /// become empty lists, but missing ListItems stay null.
        /// </summary>
        public static ChecklistTemplateItemBase From(APP_ChecklistTemplateItem i)
        {
            return new ChecklistTemplateItem
            {
                Type = i.Type.ToShared(),
                Key = i.Key,
                Name = i.Name,
                Description = i.Description,
                DefaultValue = i.DefaultValue,
                ValueType = i.ValueType.ToShared(),
                ListItems = i.ListItems?.Select(x => new KeyValueListItem() { Key = x.Key, Value = x.Value, TaskTemplateID = x.TaskTemplateID }).ToList<Common.Models.Checklist.KeyValue>(),
                IsRequired = i.IsRequired,
                DescriptionFiles = i.DescriptionFiles?.Select(DescriptionFile.From).ToList<DescriptionFileBase>() ?? new List<DescriptionFileBase>(0),
                ConditionValues = i.ConditionValues,
                Children = i.Children?.Select(From).ToList() ?? new List<ChecklistTemplateItemBase>(0),
                BimPropertyName = i.ValueType.ToShared() == TemplateValueType.BimZone ? i.BimPropertyName : null,
                ZonePropertyName = i.ValueType.ToShared() == TemplateValueType.Zone ? i.BimPropertyName : null,
                RoomPropertyName = i.ValueType.ToShared() == TemplateValueType.BimRoom ? i.BimPropertyName : null,
                ImageIsRequired = i.ImageIsRequired,
                CalculationExpression = i.CalculationExpression,
                AutoFillPdfFieldDataType = i.AutoFillPdfFieldDataType,
                AutoFillPdfFieldMode = i.AutoFillPdfFieldMode,
                ShowPdfFieldInList = i.ShowPdfFieldInList,
                IsPDFListType = i.IsPDFListType,
                OnlyAllowListValues = i.OnlyAllowListValues,
                HoldPointID = i.HoldPointID,
                SafetyCategoryID = i.SafetyCategoryID,
                AddSubtractButtons = i.AddSubtractButtons,
            };
        }
    }

    public class DescriptionFile : DescriptionFileBase
    {
        /// <summary>
        /// Resolves the stored FileUrl through GetURL on every call rather than storing the
        /// resolved address.
        /// </summary>
        public override string GetFileUrl()
        {
            return FileUrl.GetURL();
        }

        /// <summary>
        /// Declared with new because it hides a From member of DescriptionFileBase;
        /// ChecklistTemplateItem.From names DescriptionFile explicitly, so it gets this version.
        /// </summary>
        public static new DescriptionFileBase From(RemoteDescriptionFile i)
        {
            return new DescriptionFile
            {
                FileName = i.FileName,
                FileUrl = i.FileUrl,
                ThumbnailUrl = i.ThumbnailUrl,
            };
        }
    }

    /// <summary>
    /// List item built from a source list entry, keeping that entry's TaskTemplateID alongside its
    /// key and value.
    /// </summary>
    public class KeyValueListItem : Common.Models.Checklist.KeyValue
    {
        public int? TaskTemplateID { get; set; }
    }

}
