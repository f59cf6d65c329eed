/*
 * Adds Field-specific behaviour to the shared checklist item view model. It casts the base
 * template, checklist and manager to their Field types and uses them to decide whether tasks,
 * photos and comments are shown. Each decision is made separately for three kinds of item: dynamic
 * items, items on a hold-points checklist, and all other items. For hold-points checklists it also
 * limits the detail page to items whose hold point is currently visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;

namespace Field.ViewModels
{
    public class ChecklistItemViewModel : ChecklistItemViewModelBase
    {
        public BimSelection ScreenCaptureLocation;

        private ChecklistTemplate Template => base.Template.CastAsField();
        public new ChecklistManager ChecklistManager => (ChecklistManager)base.ChecklistManager;
        private Models.Checklist.Checklist Checklist => base.Checklist.CastAsField();
        public bool IsHoldPointsChecklist => Template.IsHoldPointsChecklist;

        /// <summary>
        /// Dynamic items show tasks if the setting allows it or tasks already exist. Other items
        /// hide tasks on hold-points checklists, on the signature item and on processed
        /// characteristic lists, and on a test plan they show tasks only if there are some.
        /// </summary>
        public override bool ShowTasks =>
            IsDynamicItem ?
                FieldChecklistUtilities.AllowDynamicItemTasks ||
                ChecklistItemTasks.HasAnyChecklistTasks(TemplateItemKey, DynamicInstanceID) :
                !IsHoldPointsChecklist &&
                HardcodedItemKey != HardcodedItemKeys.ChecklistConfiguration.Signature &&
                (!IsTestPlan || ChecklistItemTasks.Any()) &&
                TemplateItem?.ValueType != TemplateValueType.ProcessedCharacteristicList;

        public override bool ShowPhotos
        {
            get
            {
                // Computed on every read, even in the branch where the result is not used.
                var hasAttachments = ChecklistManager.HasAnyChecklistPhotos(TemplateItemKey, DynamicInstanceID) ||
                                     ChecklistManager.HasAnyAttachedDocuments(TemplateItemKey, DynamicInstanceID);
                // On a hold-points checklist, a read-only non-signature item with no photos or
                // documents hides the photo section; on other non-dynamic checklists only the
                // signature item hides it.
                return IsDynamicItem ?
                           ChecklistManager.AllowDynamicItemAttachments || hasAttachments :
                           IsHoldPointsChecklist ?
                               !IsSignature && (!IsReadOnly || hasAttachments) :
                               !IsSignature;
            }
        }

        /// <summary>
        /// On hold-points checklists, instruction lists never show a comment and read-only items
        /// show one only if it already exists. Elsewhere, instruction lists show a comment only if
        /// one already exists.
        /// </summary>
        public override bool ShowComment =>
            IsDynamicItem ?
                FieldChecklistUtilities.AllowDynamicItemComment || HasExistingComment :
                IsHoldPointsChecklist ?
                    (!IsSignature && TemplateItem?.ValueType != TemplateValueType.InstructionList && (!IsReadOnly || HasExistingComment)) :
                    (!IsSignature && (TemplateItem?.ValueType != TemplateValueType.InstructionList || HasExistingComment));

        /// <summary>
        /// A missing control plan item ID is looked up as 0; if no plan is found, the result is
        /// false.
        /// </summary>
        public bool IsTestPlan => ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(Checklist.TypeIdentifier.ControlPlanItemID ?? 0)?.PlanType == ControlPlanTypeEnum.TestPlan;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="checklistDisplayItem">minimal data to display this checklist item</param>
        /// <param name="screenCaptureLocation">the selection to use for a new screen capture</param>
        public ChecklistItemViewModel(ChecklistManagerBase checklistManager, ChecklistDisplayItem checklistDisplayItem, ChecklistBase checklist, ChecklistTemplateBase template,
                                      List<ChecklistTask> tasks, BimSelection screenCaptureLocation, bool isNewChecklist, BimSelectionBase checklistLocation)
            : base(checklistManager, checklistDisplayItem, checklist, template, tasks, isNewChecklist, checklistLocation)
        {
            ScreenCaptureLocation = screenCaptureLocation;
        }


        protected override List<ChecklistDisplayItem> GetDetailPageItems()
        {
            List<ChecklistDisplayItem> items = base.GetDetailPageItems();

            // Checklists that are not hold-points checklists get the base list unchanged.
            if (!IsHoldPointsChecklist) return items;

            // Keyed by hold point ID for lookups; ToDictionary throws if two visible hold points
            // share an ID.
            var visibleHoldPoints = ChecklistManager.GetVisibleHoldPoints().ToDictionary(x => x.ID);
            // Drops the hold point list items themselves and keeps only items whose hold point is
            // visible. HoldPointID is read with .Value, so each remaining item is expected to have
            // one set.
            return items.Where(item => item.TemplateItem.ValueType != TemplateValueType.HoldPointList
                                       && visibleHoldPoints.ContainsKey(item.TemplateItem.CastAsField().HoldPointID.Value)).ToList();
        }
    }
}
