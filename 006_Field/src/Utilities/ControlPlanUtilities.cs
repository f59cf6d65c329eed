/*
 * Reads control plan configuration and registration data from the project cache to build new
 * registrations, decide which cached registrations must be fetched again, and fill the plan picker
 * tree. Registrations are keyed by reflected checklist ID. A registration is stale when its cached
 * modified date disagrees with the one in the registration list cache, or when one of its photos
 * is missing from the data cache. Tree building groups active plans by work package and marks
 * plans as selected from given item or checklist type IDs. Item ID lists are stored as one string
 * with a separator on every side, so a single ID can be found by substring. ControlPlanExtensions
 * adds flattening helpers over a plan's types, groups and items.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.Tree;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls.CheckListTable;
using Field.Controls.ControlPlanPicker;
using Field.Models;
using Field.Service;
using Field.ViewModels.Popups;
using Field.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Utilities
{
    /// <summary>
    /// Stateless helpers; every lookup goes through ProjectCache.Instance, so results reflect
    /// whatever that cache holds at call time.
    /// </summary>
    static class ControlPlanUtilities
    {
        /// <summary>
        /// Placed between and around the IDs in the stored string form; GetItemIDs splits on its
        /// first character only.
        /// </summary>
        private const string ItemIDSeparator = "|";

        /// <summary>
        /// Picks the page from the outbox state of the checklist: a pending action is reopened for
        /// editing, an empty outbox opens a fresh page, and the third branch returns null, so
        /// callers must check the result before navigating.
        /// </summary>
        public static ComposeControlPlanRegistrationPage GetControlPlanRegistrationPageWithOutboxCheck(int reflectedChecklistID, string title)
        {
            if (Outbox<ControlPlanRegistrationAction>.Instance.TryGetActionIfAvailable(reflectedChecklistID, out var updateAction))
            {
                return new ComposeControlPlanRegistrationPage(updateAction);
            }
            //no outbox
            else if (updateAction == null)
            {
                return new ComposeControlPlanRegistrationPage(reflectedChecklistID, title, false);
            }
                //in outbox but canceled
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a new, unsent registration payload for a single item with a fresh GUID. Returns
        /// null when the item's plan can't be found or the plan lacks a reflected checklist
        /// template or type.
        /// </summary>
        public static APP_PostControlPlanRegistration GetNewControlPlanRegistration(int controlPlanItemID)
        {
            // Only tuple fields 1, 2 and 4 are used here: the plan model, its type and the item
            // itself.
            var itemInformation = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(controlPlanItemID);
            var allMSModelsForControlPlan = itemInformation.Item1;
            var controlPlanType = itemInformation.Item2;
            var controlPlanItem = itemInformation.Item4;

            var controlPlan = allMSModelsForControlPlan == null ? null : ProjectCache.Instance.ControlPlanConfiguration.GetControlPlan(allMSModelsForControlPlan.ID);

            // The null-conditional also covers a missing plan, so one check handles both a failed
            // lookup and absent reflected IDs; past it, the two int casts below cannot throw.
            if (controlPlan?.ReflectedChecklistTemplateID == null || controlPlan.ReflectedChecklistTypeID == null)
            {
                return null;
            }

            return new APP_PostControlPlanRegistration()
            {
                Guid = Guid.NewGuid().ToString(),
                ItemIDs = new List<int> { controlPlanItem.ID },
                ChecklistTemplateID = (int)controlPlan.ReflectedChecklistTemplateID,
                ChecklistTypeID = (int)controlPlan.ReflectedChecklistTypeID,
                ControlPlanID = controlPlan.ID,
                ControlPlanType = controlPlanType.Name
            };
        }

        /// <summary>
        /// Compares the modified date of the full registration in the registration cache with the
        /// one in the abbreviated list cache. Either may be null, and how null is judged, including
        /// nonExistingIsOutdated, is left to RegistrationUtilities.IsOutdated.
        /// </summary>
        public static bool IsOutdated(int projectID, int reflectedChecklistID, bool nonExistingIsOutdated = false)
        {
            var localModifiedDate = ProjectCache.Instance.GetControlPlanRegistrationCache(projectID).GetModifiedDate(reflectedChecklistID);
            var abbreviatedModifiedDate = ProjectCache.Instance.GetControlPlanRegistrationListCache(projectID).Get(reflectedChecklistID)?.ModifiedDate;

            return RegistrationUtilities.IsOutdated(localModifiedDate, abbreviatedModifiedDate, nonExistingIsOutdated);
        }

        /// <summary>
        /// Item1 holds planned registrations whose PlannedID is absent from the registration cache;
        /// Item2 holds unplanned ones that are outdated or have photos not yet in the data cache. A
        /// null input yields two empty lists, and planned entries are never checked for staleness.
        /// </summary>
        public static (List<ChecklistOfflineItem>, List<ChecklistOfflineItem>) GetOutdatedOrMissing(int projectID, IEnumerable<ChecklistOfflineItem> registrations)
        {
            var missingRegistrations = new List<ChecklistOfflineItem>();
            var outdatedRegistrations = new List<ChecklistOfflineItem>();

            foreach (var registration in registrations ?? new List<ChecklistOfflineItem>())
            {
                if (registration.IsPlanned)
                {
                    if (ProjectCache.Instance.GetControlPlanRegistrationCache(projectID).Get(registration.PlannedID) == null)
                    {
                        //Planned registration that is missing in cache
                        missingRegistrations.Add(registration);
                    }
                }
                else if (IsOutdated(projectID, registration.ID, true) || IsIncomplete(projectID, registration.ID))
                {
                    //Registration that is present in cache but needs a refresh
                    outdatedRegistrations.Add(registration);
                }
            }

            return (missingRegistrations, outdatedRegistrations);
        }

        /// <summary>
        /// True when at least one photo of the cached registration is absent from DataCache; for
        /// example, two photos with one not yet downloaded gives true.
        /// </summary>
        private static bool IsIncomplete(int projectID, int reflectedChecklistID)
        {
            return ProjectCache.Instance.GetControlPlanRegistrationCache(projectID).Get(reflectedChecklistID)
                .GetPhotos().Any(attachment => !DataCache.Instance.Contains(attachment));
        }

        /// <summary>
        /// Uses the default nonExistingIsOutdated of false, so only the comparison in IsOutdated
        /// decides whether the cached copy is removed.
        /// </summary>
        public static void DeleteIfOutdated(int projectID, int reflectedChecklistID)
        {
            if (IsOutdated(projectID, reflectedChecklistID))
            {
                ProjectCache.Instance.GetControlPlanRegistrationCache(projectID).Delete(reflectedChecklistID);
            }
        }

        /// <summary>
        /// Used for editing a control plan registration. Checks if we know the controlplan and have up to date data
        /// </summary>
        /// <returns>Can edit, can create registrations, further information, error message</returns>
        public static (bool, bool, string, string) CanEditControlPlanRegistration(List<int> controlPlanItemIDs)
        {
            var itemInformation = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItemIDs(controlPlanItemIDs);
            var allMSModelsForControlPlan = itemInformation.Item1;
            var controlPlanType = itemInformation.Item2;

            var hasControlPlan = allMSModelsForControlPlan != null && controlPlanType != null;
            var canCreateRegistrations = allMSModelsForControlPlan?.CanCreateRegistrations ?? false;
            string canCreateRegistrationsText = L.T("Template is not available");
            string canCreateRegistrationsTextNarrow = ProjectCache.Instance.ControlPlanConfiguration.Updating ? L.T("Please try again.") : null;

            return (hasControlPlan, canCreateRegistrations, canCreateRegistrationsText, canCreateRegistrationsTextNarrow);
        }

        /// <summary>
        /// Returns null when no active plans of the type exist, but an empty list when plans exist
        /// and none yields a node. Plans without a work package are dropped. Each work package
        /// becomes an expanded folder titled by its first plan's work package name, holding the
        /// plans that can create registrations, ordered by padded name ignoring case.
        /// </summary>
        public static List<ExtendedTreeNode> GetControlPlanPlanTreeNodes(ControlPlanTypeEnum type, List<int> selectedControlPlanItemIDs, List<int> selectedChecklistTypeIDs)
        {
            var controlPlans = ProjectCache.Instance.ControlPlanConfiguration.GetActiveControlPlans(type);

            if (!controlPlans.Any())
            {
                return null;
            }

            return controlPlans.Where(p => p.WorkPackageID.HasValue)
                .GroupBy(p => p.WorkPackageID)
                .Select(group =>
                {
                    var title = group.FirstOrDefault()?.WorkPackageName;
                    var node = new ExtendedTreeNode
                    {
                        Title = title,
                        IconFileName = "FolderSelected.png",
                        IsExpanded = true
                    }; //For workpackages
                    var children = group.Where(g => g.CanCreateRegistrations).OrderBy(t => t.Name.Pad10(), StringComparer.InvariantCultureIgnoreCase)
                        .Select(g => GetControlPlanNode(g, selectedControlPlanItemIDs, selectedChecklistTypeIDs)).ToList();
                    node.AddChildren(children);
                    return node;
                })
                .OrderBy(group => group.Title.Pad10(), StringComparer.InvariantCultureIgnoreCase)
                .Where(node => node.Children.Count > 0)
                .ToList();
        }

        /// <summary>
        /// A plan node is preselected when any of its item IDs is in selectedControlPlanItemIDs, or
        /// when its reflected checklist type ID is in selectedChecklistTypeIDs; null lists count as
        /// no match. For example, selected items [5] and plan items [3, 5] select it. Any plan that
        /// is not an inspection plan gets the test plan icon.
        /// </summary>
        private static TreeNode GetControlPlanNode(APP_ControlPlan controlPlan, List<int> selectedControlPlanItemIDs, List<int> selectedChecklistTypeIDs)
        {
            return new ExtendedTreeNode
            {
                Title = controlPlan.Name,
                IsSelectable = true,
                DataObject = controlPlan,
                IconFileName = controlPlan.PlanType == ControlPlanTypeEnum.InspectionPlan ? "InspectionPlanSelected.png" : "TestPlanSelected.png",
                IsSelected = (selectedControlPlanItemIDs?.Intersect(controlPlan.GetAllItemIDs()).Any() ?? false)
                    || (controlPlan.ReflectedChecklistTypeID.HasValue && (selectedChecklistTypeIDs?.Contains(controlPlan.ReflectedChecklistTypeID.Value) ?? false))
            }; //For control plan and type.
        }

        /// <summary>
        /// Null for a blank zone name or when no plans are cached. Otherwise returns the plans with
        /// at least one item having a zone whose name equals zoneName under ordinal, case-sensitive
        /// comparison; items with null Zones are skipped.
        /// </summary>
        public static List<APP_ControlPlan> GetControlPlansWithZone(string zoneName)
        {
            if (string.IsNullOrWhiteSpace(zoneName))
            {
                return null;
            }

            var controlPlans = ProjectCache.Instance.ControlPlanConfiguration.ControlPlans;
            return controlPlans == null ? null : controlPlans.Where(plan => GetControlPlanItemsForControlPlan(plan).Any(item => item.Zones?.Any(zone => zone.Name == zoneName) ?? false)).ToList();
        }

        /// <summary>
        /// Extension on the plan: false for null, otherwise true as soon as a first item is found.
        /// </summary>
        public static bool HasItems(this APP_ControlPlan controlPlan)
        {
            if (controlPlan == null)
            {
                return false;
            }

            return GetControlPlanItemsForControlPlan(controlPlan).Any();
        }

        /// <summary>
        /// Lazy iterator over types, then groups, then items; because it is deferred, Any() in
        /// callers stops at the first item without walking the rest.
        /// </summary>
        private static IEnumerable<APP_ControlPlanItem> GetControlPlanItemsForControlPlan(APP_ControlPlan controlPlan)
        {
            foreach (var allMSType in controlPlan.Types)
            {
                foreach (var allMSGroup in allMSType.Groups)
                {
                    foreach (var allMSItem in allMSGroup.Items)
                    {
                        yield return allMSItem;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the plan type to the registration mode of the same name; null or any other type
        /// gives null.
        /// </summary>
        public static RegistrationMode? ControlPlanTypeToRegistrationMode(ControlPlanTypeEnum? type)
        {
            if (type == null)
            {
                return null;
            }
            switch (type)
            {
                case ControlPlanTypeEnum.InspectionPlan:
                    return RegistrationMode.InspectionPlan;
                case ControlPlanTypeEnum.TestPlan:
                    return RegistrationMode.TestPlan;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same name as the overload above but converts the other way, from RegistrationMode back
        /// to ControlPlanTypeEnum; the argument type picks the direction, and unmatched modes give
        /// null.
        /// </summary>
        public static ControlPlanTypeEnum? ControlPlanTypeToRegistrationMode(RegistrationMode? mode)
        {
            if (mode == null)
            {
                return null;
            }
            switch (mode)
            {
                case RegistrationMode.InspectionPlan:
                    return ControlPlanTypeEnum.InspectionPlan;
                case RegistrationMode.TestPlan:
                    return ControlPlanTypeEnum.TestPlan;
                default:
                    return null;
            }
        }

        #region Item IDs

        /// <summary>
        /// A null or empty list gives null; otherwise the IDs are joined and wrapped, so [3, 12]
        /// becomes "|3|12|".
        /// </summary>
        public static string GetStringItemIDs(List<int> itemIDs)
        {
            return itemIDs?.Any() != true ? null : PadWithItemIDSeparator(string.Join(ItemIDSeparator, itemIDs.Select(item => item.ToString())));
        }

        /// <summary>
        /// Wraps any value's string form in separators, so 12 becomes "|12|"; null or whitespace
        /// text gives null.
        /// </summary>
        public static string PadWithItemIDSeparator<T>(T id)
        {
            return string.IsNullOrWhiteSpace(id?.ToString()) ? null : $"{ItemIDSeparator}{id}{ItemIDSeparator}";
        }

        public static bool HasItemID(string itemIDs, int itemID)
        {
            // Searching for the wrapped term makes the match whole-ID: "|3|112|" does not contain
            // "|12|", so 12 is not reported there. A null string gives false.
            return itemIDs?.Contains(PadWithItemIDSeparator(itemID.ToString())) ?? false;
        }

        public static List<int> GetItemIDs(string itemIDs)
        {
            // Leading and trailing separators leave empty pieces that are dropped, so "|3|12|"
            // parses to [3, 12]. Null input returns null, and a non-numeric piece makes int.Parse
            // throw.
            return itemIDs?.Split(ItemIDSeparator[0]).Where(s => !string.IsNullOrEmpty(s)).Select(int.Parse).ToList();
        }

        #endregion
    }

    public static class ControlPlanExtensions
    {
        /// <summary>
        /// Localised label for the plan type; a null plan or an unmatched type falls back to the
        /// generic "Control plan" text.
        /// </summary>
        public static string TypeToString(this APP_ControlPlan plan)
        {
            switch (plan?.PlanType)
            {
                case ControlPlanTypeEnum.InspectionPlan:
                    return L.T("Inspection plan");
                case ControlPlanTypeEnum.TestPlan:
                    return L.T("Test plan");
                default:
                    return L.T("Control plan");
            }
        }

        public static string GetSubjectWithNumber(this APP_ControlPlanItem item)
        {
            return CalbedexUtil.Join(" ", item.ItemNumber, item.Subject);
        }

        /// <summary>
        /// A null plan gives an empty list rather than null; IDs come in type, group, item order.
        /// </summary>
        public static List<int> GetAllItemIDs(this APP_ControlPlan plan)
        {
            if (plan == null)
            {
                return new List<int>();
            }

            return plan.Types.SelectMany(type => type.Groups.SelectMany(group => group.Items.Select(item => item.ID))).ToList();
        }

        /// <summary>
        /// Same flattening as GetAllItemIDs, but it returns the item objects instead of their IDs.
        /// </summary>
        public static List<APP_ControlPlanItem> GetAllItems(this APP_ControlPlan plan)
        {
            if (plan == null)
            {
                return new List<APP_ControlPlanItem>();
            }

            return plan.Types.SelectMany(type => type.Groups.SelectMany(group => group.Items)).ToList();
        }

        /// <summary>
        /// A null item gives false, because both null-conditional comparisons fail.
        /// </summary>
        public static bool Is2DOr3D(this PlannedItem plannedItem)
        {
            return (plannedItem?.Type == PlannedItemTypeEnum.ElementGroup || plannedItem?.Type == PlannedItemTypeEnum.Asset2D);
        }
    }
}
