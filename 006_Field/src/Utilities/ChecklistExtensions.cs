/*
 * Extension methods that convert checklist objects between Field-side types and shared or service
 * types, and that build, compare and serialize checklist type identifiers. Identifiers come from
 * compact checklist items or from checklist folders. IsEqual compares two of them,
 * ContainsIdentifier applies IsEqual to each element of a list, and ToStringIdentifier joins an
 * identifier's fields into an underscore-separated key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Models.Checklist;
using Common.Models.MachineControl;
using Common.Utilities;
using Field.Models.Checklist;
using Field.ModuleFileStore.Utilities;
using Field.Service;

namespace Field.Utilities
{
    public static class ChecklistExtensions
    {
        public static bool IsFileStoreFile(this DocumentFile d) => d.Data is FileStoreAttachment;

        public static bool IsLinked(this ChecklistTemplate template)
        {
            // A null template counts as not linked; otherwise only the Room and ZoneLayer link
            // types count.
            if (template == null) return false;

            return template.LocationLinkType.IsOne(LocationLinkTypeEnum.Room, LocationLinkTypeEnum.ZoneLayer);
        }

        /// <summary>
        /// These are direct casts, so an instance that is not the Field subtype throws
        /// InvalidCastException instead of returning null.
        /// </summary>
        public static ChecklistTemplate CastAsField(this ChecklistTemplateBase item) => (ChecklistTemplate)item;
        public static ChecklistTemplateItem CastAsField(this ChecklistTemplateItemBase templateItem) => (ChecklistTemplateItem)templateItem;
        public static Checklist CastAsField(this ChecklistBase item) => (Checklist)item;
        public static ChecklistItem CastAsField(this ChecklistItemBase item) => (ChecklistItem)item;

        public static SafetyCount ToPost(this RedGreenCounterValue value)
        {
            return new SafetyCount()
            {
                Red = value.RedCountValue,
                Green = value.GreenCountValue
            };
        }

        public static RedGreenCounterValue ToShared(this SafetyCount value)
        {
            return new RedGreenCounterValue(value.Red, value.Green);
        }

        /// <summary>
        /// The enum conversions are plain numeric casts, so they only hold while both enums keep
        /// the same underlying values.
        /// </summary>
        public static ChecklistItemDataTypeEnum ToPost(this ChecklistItemDataType dataType) => (ChecklistItemDataTypeEnum)dataType;

        public static ChecklistItemDataType ToShared(this ChecklistItemDataTypeEnum dataType) => (ChecklistItemDataType)dataType;

        public static TemplateItemType ToShared(this Service.TemplateItemTypeEnum templateItemType) => (TemplateItemType)templateItemType;
        public static TemplateValueType ToShared(this Service.TemplateValueTypeEnum templateValueType) => (TemplateValueType)templateValueType;

        public static ChecklistTypeIdentifier GetIdentifier(this ChecklistCompactItem item)
        {
            // A control plan item is recorded only when exactly one ID is present, and that ID
            // passes through ZeroToNull; zero IDs or two or more IDs leave it null.
            return new ChecklistTypeIdentifier
            {
                TypeID = item.TypeID,
                WorkPackageID = item.WorkPackageID,
                WorkFlowID = item.WorkFlowID,
                ControlPlanItemID = item.ControlPlanItemIDs.Count == 1 ? NumberUtilities.ZeroToNull(item.ControlPlanItemIDs.Single()) : null
            };
        }

        public static ChecklistTypeIdentifier GetIdentifier(this APP_ChecklistFolder folder)
        {
            // A null ChecklistTypeID becomes 0, and a folder never sets a control plan item ID.
            return new ChecklistTypeIdentifier
            {
                TypeID = folder.ChecklistTypeID.GetValueOrDefault(),
                WorkPackageID = folder.WorkPackageID,
                WorkFlowID = folder.WorkflowID
            };
        }

        public static string ToStringIdentifier(this APP_ChecklistFolder folder)
        {
            return folder.GetIdentifier().ToStringIdentifier();
        }

        public static string ToStringIdentifier(this ChecklistTypeIdentifier identifier)
        {
            // The key joins TypeID, WorkPackageID and WorkFlowID and leaves out ControlPlanItemID,
            // so identifiers that differ only in that ID give the same string.
            return CalbedexUtil.Join("_", identifier.TypeID.ToString(), identifier.WorkPackageID.ToString(), identifier.WorkFlowID.ToString());
        }

        public static bool IsEqual(this ChecklistTypeIdentifier identifier, ChecklistTypeIdentifier other)
        {
            // When the receiver has a control plan item ID, only that ID is compared; otherwise
            // the three type fields decide. Swapping the arguments can therefore change the
            // result. Example: receiver {CP=5} against other {CP=5, a different TypeID} is equal.
            if (identifier?.ControlPlanItemID != null)
            {
                return identifier.ControlPlanItemID == other?.ControlPlanItemID;
            }
            else
            {
                return identifier?.TypeID == other?.TypeID &&
                       identifier?.WorkPackageID == other?.WorkPackageID &&
                       identifier?.WorkFlowID == other?.WorkFlowID;
            }
        }

        public static bool ContainsIdentifier(this List<ChecklistTypeIdentifier> identifiers, ChecklistTypeIdentifier other)
        {
            // A null list contains nothing. Each element acts as the receiver of IsEqual, so the
            // element's control plan item ID picks which comparison runs.
            if (identifiers == null) return false;

            return identifiers.Any(id => id.IsEqual(other));
        }

        /// <summary>
        /// Returns a new identifier. Passing false drops ControlPlanItemID, so the copy compares by
        /// the three type fields.
        /// </summary>
        public static ChecklistTypeIdentifier Clone(this ChecklistTypeIdentifier identifier, bool includeControlPlanItemID = true)
        {
            return new ChecklistTypeIdentifier()
            {
                TypeID = identifier.TypeID,
                WorkPackageID = identifier.WorkPackageID,
                WorkFlowID = identifier.WorkFlowID,
                ControlPlanItemID = includeControlPlanItemID ? identifier.ControlPlanItemID : null
            };
        }
    }
}
