/*
 * Loads a field checklist (planned or ad hoc) from the project checklist cache, or from the server
 * when online, and loads its template. The template is dropped unless hold-point roles and
 * address-book data are available for it. Callers construct the manager, then call
 * LoadChecklistAsync before LoadTemplateAsync, because template loading reads Checklist. Most
 * later members (CanEditHoldPoint, GetVisibleHoldPoints, GetWorkPackageAndControlPointsListItems)
 * dereference both Template and Checklist. CurrentHoldPoint and CurrentHoldPointRole are public
 * state set from outside and read only by CanEditHoldPoint to decide which hold-point items are
 * editable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Field.Caching;
using Field.Service;
using Xamarin.Forms;
using Common.Caching;
using Common.Controls;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Field.Utilities;
using KeyValue = Common.Models.Checklist.KeyValue;

namespace Field.Models.Checklist
{
    public class ChecklistManager : ChecklistManagerBase
    {
        /// <summary>
        /// Assigned only by the constructors; when ChecklistID is not positive, a non-blank value
        /// here makes the manager treat the checklist as planned.
        /// </summary>
        public string PlannedChecklistID { get; private set; }

        private ChecklistCache ChecklistCache { get; }

        /// <summary>
        /// The auto-property initializer runs before the private constructor body, so the cache
        /// lookup there already sees the project ID captured here.
        /// </summary>
        private int ProjectID { get; } = Common.Models.UserData.ProjectID;

        /// <summary>
        /// Read for checklists that already have an ID; null makes CanEditHoldPoint return false
        /// for every hold-point item.
        /// </summary>
        public APP_ChecklistHoldPointRole CurrentHoldPointRole = null;
        /// <summary>
        /// Read only for new checklists (ID 0), where it must be set before CanEditHoldPoint runs,
        /// because its ID is read without a null check.
        /// </summary>
        public APP_ChecklistHoldPoint CurrentHoldPoint = null;

        /// <summary>
        /// Every public constructor chains here, so each instance is bound to the checklist cache
        /// of the project current at construction time.
        /// </summary>
        private ChecklistManager()
        {
            ChecklistCache = ProjectCache.Instance.GetChecklistCache(this.ProjectID);
        }

        public ChecklistManager(int checklistID) : this()
        {
            ChecklistID = checklistID;
        }

        public ChecklistManager(string plannedChecklistID) : this()
        {
            PlannedChecklistID = plannedChecklistID;
        }

        /// <summary>
        /// Sets base.Checklist directly, so a caller holding this checklist can go straight to
        /// LoadTemplateAsync without LoadChecklistAsync.
        /// </summary>
        public ChecklistManager(Checklist checklist) : this()
        {
            ChecklistID = checklist.ID;
            PlannedChecklistID = checklist.PlannedItem?.ID;
            base.Checklist = checklist;
        }

        public new Checklist Checklist
        {
            get { return (Checklist)base.Checklist; }
        }

        public new ChecklistTemplate Template
        {
            get => (ChecklistTemplate)base.Template;
        }

        public override bool IsLoadingTemplates => ((ICache)ProjectCache.Instance.ChecklistConfiguration).Updating;

        /// <summary>
        /// For example, ChecklistID 0 with PlannedChecklistID "p1" is planned; ChecklistID 5 is ad
        /// hoc whatever PlannedChecklistID holds.
        /// </summary>
        public bool IsPlanned => ChecklistID <= 0 && !string.IsNullOrWhiteSpace(PlannedChecklistID);

        /// <summary>
        /// Tries the cache first only when getFromCache is true, then the server only when internet
        /// is available. If both give nothing, base.Checklist is set to null, replacing any
        /// checklist loaded earlier.
        /// </summary>
        public override async Task LoadChecklistAsync(bool getFromCache)
        {
            Checklist checklist = null;
            if (IsPlanned) //planned
            {
                if (getFromCache)
                {
                    checklist = await ChecklistCache.GetChecklistAsync(PlannedChecklistID);
                }
                if (checklist == null && Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    checklist = await ChecklistCache.LoadChecklistAsync(PlannedChecklistID);
                }
            }
            else //ad hoc
            {
                // Called ahead of the cache lookup, so any change it makes to the cached entry for
                // this ID is what the read below sees.
                FieldChecklistUtilities.DeleteIfOutdated(ProjectID, ChecklistID);

                if (getFromCache)
                {
                    checklist = await ChecklistCache.GetChecklistAsync(ChecklistID);
                }
                if (checklist == null && Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    checklist = await ChecklistCache.LoadChecklistAsync(ChecklistID);
                }

                // Task refresh is applied only on the ad hoc path and is skipped when nothing was
                // loaded.
                checklist?.UpdateChecklistTasks();
            }

            base.Checklist = checklist;
        }

        /// <summary>
        /// The template is discarded in two cases. A hold-point template is dropped when no
        /// hold-point role exists for its type. Any template is dropped when its items could not be
        /// filled from the address book. In both cases base.Template ends up null.
        /// </summary>
        public override async Task LoadTemplateAsync()
        {
            var cache = ProjectCache.Instance.ChecklistConfiguration;
            var template = await cache.LoadTemplateAsync(Checklist);

            if (template?.IsHoldPointsChecklist == true)
            {
                var roles = cache.HoldPointRoles;
                // For example, a template with TypeID 7 and roles only for types 3 and 4 leaves
                // template null; a null role list does the same.
                if (roles == null || !roles.Where(x => x.ChecklistTypeID == template.TypeID).Any())
                {
                    template = null;
                }
            }

            if (!await TryPopulateTemplateItemsAsync(template))
            {
                template = null;
            }

            base.Template = template;
        }

        public override bool CanEditItem(ChecklistTemplateItemBase templateItem)
        {
            // The cast requires the field-side template item type; items with no hold point give
            // null, which CanEditHoldPoint accepts.
            int? holdPointID = ((ChecklistTemplateItem)templateItem).HoldPointID;
            return CanEditHoldPoint(holdPointID);
        }

        public override void SaveRecovery(BimSelectionBase locationBase, bool savePhotos, bool isCreatedFromPlanned2D3DRegistration = false)
        {
            // Assumes a loaded checklist and a BimSelection location; both casts run before the
            // recovery data is written.
            var checklist = Checklist.CastAsField();

            var bs = (BimSelection)locationBase;

            ChecklistDataRecovery.Save(checklist, checklist.TypeIdentifier, base.ChecklistPhotos, checklist.Tasks, bs, savePhotos, isCreatedFromPlanned2D3DRegistration);
        }

        public override ChecklistItemBase CreateNewChecklistItem()
        {
            return new ChecklistItem();
        }

        public override ChecklistItemBase GetValueItem(ChecklistTemplateItemBase templateItem, ChecklistBase checklist, string dynamicInstanceID = null, bool setDefaultValue = true)
        {
            var t = templateItem.CastAsField();

            // Replaces the caller's argument: items under a hold point get defaults only when that
            // hold point is editable, all other items only when the checklist is new.
            setDefaultValue = t.HoldPointID.HasValue ? CanEditHoldPoint(t.HoldPointID) : checklist.IsNew();

            return base.GetValueItem(templateItem, checklist, dynamicInstanceID, setDefaultValue);
        }

        public override string GetDisplayValue(ChecklistTemplateItemBase templateItem, ChecklistItemBase valueItem, bool colorAsFilename = true)
        {
            // Work-description values store the description ID as text. Example: "12" matching
            // number "A1" and name "Dig" shows "A1 Dig". A non-numeric value shows an empty
            // string, and an ID with no match shows a single space, since both null parts
            // concatenate as empty.
            if (templateItem.ValueType == TemplateValueType.WorkDescription)
            {
                var display = string.Empty;
                if (int.TryParse(valueItem?.Value, out int workDescriptionID))
                {
                    var workDescription = ProjectCache.Instance.ChecklistConfiguration.WorkDescriptions.FirstOrDefault(x => x.ID == workDescriptionID);
                    display = workDescription?.NumberField + " " + workDescription?.Name;
                }

                return display;
            }

            return base.GetDisplayValue(templateItem, valueItem, colorAsFilename);
        }

        public override List<SegmentedControlOption> GetSegmentedControlOptions(ChecklistTemplateItemBase templateItem)
        {
            if (templateItem.ValueType == TemplateValueType.WorkDescription)
            {
                // Option text and Data use the same format as GetDisplayValue, and Data carries
                // the ID string that GetDisplayValue parses back.
                return ProjectCache.Instance.ChecklistConfiguration.WorkDescriptions.Select(x => new SegmentedControlOption(x.NumberField + " " + x.Name) { Text = x.NumberField + " " + x.Name, Data = x.ID.ToString() }).ToList();
            }

            return base.GetSegmentedControlOptions(templateItem);
        }

        /// <summary>
        /// Templates without hold points allow every item and closed checklists allow none. A new
        /// checklist (ID 0) allows only the current hold point; a saved one allows only the current
        /// role's hold point, and only if the user is on that role. Example: holdPointID null with
        /// CurrentHoldPoint.ID 0 compares 0 == 0 but fails the null check, giving false.
        /// </summary>
        public bool CanEditHoldPoint(int? holdPointID)
        {
            if (!Template.IsHoldPointsChecklist)
            {
                return true;
            }

            if (Checklist.Closed)
            {
                return false;
            }

            if (Checklist.ID == 0)
            {
                return CurrentHoldPoint.ID == holdPointID.GetValueOrDefault() && holdPointID != null;
            }
            else
            {
                return holdPointID == CurrentHoldPointRole?.HoldPointID && (CurrentHoldPointRole?.IsUserOnRole ?? false);
            }
        }

        /// <summary>
        /// Hold points are returned in template order, each kept unless its condition hides it; a
        /// hold point with no matching item or no visible reference item stays visible.
        /// </summary>
        public List<APP_ChecklistHoldPoint> GetVisibleHoldPoints()
        {
            var list = new List<APP_ChecklistHoldPoint>();

            var templateItems = Template.Items.Where(x => x.ValueType == TemplateValueType.HoldPoint).ToList();
            // ToDictionary throws on a repeated key, so only non-dynamic visible items are keyed
            // by template key here.
            var visibleItems = GetVisibleItems().Where(x => !x.ChecklistItem.IsDynamicItem).ToDictionary(x => x.TemplateItem.Key);

            foreach (var hp in Template.HoldPoints)
            {
                bool canSee = true;
                var templateItem = templateItems.FirstOrDefault(x => x.CastAsField().HoldPointID == hp.ID);
                if (templateItem != null && visibleItems.TryGetValue(hp.ConditionalValuesReferenceKey, out ChecklistDisplayItem visibleItem))
                {
                    // A fulfilled condition on the referenced item hides the hold point; an
                    // unfulfilled one shows it.
                    canSee = !IsConditionalFulfilled(visibleItem, templateItem);
                }

                if (canSee)
                {
                    list.Add(hp);
                }
            }

            return list;
        }

        public override bool AllowDynamicItemAttachments => FieldChecklistUtilities.AllowDynamicItemAttachments;

        /// <summary>
        /// For hold-point templates the hold point name is inserted as the first span. Returns null
        /// rather than an empty header when there is nothing to show.
        /// </summary>
        public override FormattedString GetItemHeader(ChecklistDisplayItem item, ChecklistTemplateBase template, ChecklistBase checklist)
        {
            var header = base.GetItemHeader(item, template, checklist) ?? new FormattedString();

            var t = template.CastAsField();
            if (t.IsHoldPointsChecklist)
            {
                // First throws when no hold point of the template has the item's HoldPointID, so
                // every item of such a template is expected to belong to one.
                var holdPointName = t.HoldPoints.First(x => x.ID == item.TemplateItem.CastAsField().HoldPointID).Name;
                header.Spans.Insert(0, new Span
                {
                    Text = holdPointName + "\n",
                    TextColor = CalbedexColors.Gray,
                    FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)) + (Device.RuntimePlatform == Device.iOS ? 0.2 : 0)
                });
            }

            if (!header.Spans.Any())
            {
                return null;
            }
            return header;
        }

        /// <summary>
        /// Hold-point items are never displayed themselves: only their direct children are expanded
        /// in their place, while every other item goes to the base logic as is.
        /// </summary>
        protected override List<ChecklistDisplayItem> GetVisibleItems(List<ChecklistTemplateItemBase> templateItems)
        {
            var items = new List<ChecklistDisplayItem>();

            foreach (var item in templateItems)
            {
                if (item.ValueType == TemplateValueType.HoldPoint)
                {
                    items.AddRange(base.GetVisibleItems(item.Children));
                }
                else
                {
                    items.AddRange(base.GetVisibleItems(item));
                }
            }
            return items;
        }

        /// <summary>
        /// This predicate and the one in HasAnyChecklistPhotos are exact complements, so each
        /// attachment counts either as a document or as a photo, never both.
        /// </summary>
        public override bool HasAnyAttachedDocuments(string templateItemKey, string dynamicInstanceID)
        {
            var chkPhotos = GetDocumentAttachmentsForChecklistItem(templateItemKey, dynamicInstanceID, x => !x.DocumentFile.IsImage || x.DocumentFile.IsFileStoreFile());
            return chkPhotos.Any();
        }

        public override bool HasAnyChecklistPhotos(string templateItemKey, string dynamicInstanceID = null)
        {
            var chkPhotos = GetDocumentAttachmentsForChecklistItem(templateItemKey, dynamicInstanceID, x => x.DocumentFile.IsImage && !x.DocumentFile.IsFileStoreFile());
            return chkPhotos.Any();
        }

        /// <summary>
        /// Returns false for a null or empty template. Otherwise waits for project configuration
        /// data and returns true when at least one of the user or company lists had entries to
        /// apply, even if no template item used them.
        /// </summary>
        private static async Task<bool> TryPopulateTemplateItemsAsync(ChecklistTemplate template)
        {
            var templateItems = template?.Items.Flatten(true).ToList();
            if (templateItems == null || !templateItems.Any()) return false;

            await ProjectCache.Instance.ProjectConfiguration.IsCacheDataReady();

            var populated = false;

            var siteUsers = ProjectCache.Instance.ProjectConfiguration.AddressBookUsers;
            var companies = ProjectCache.Instance.ProjectConfiguration.AddressBookCompanies;

            if (siteUsers != null && siteUsers.Any())
            {
                PopulatePersonTemplateItems(siteUsers, templateItems);
                populated = true;
            }

            if (companies != null && companies.Any())
            {
                PopulateCompanyTemplateItems(companies, templateItems);
                populated = true;
            }

            return populated;
        }

        private static void PopulatePersonTemplateItems(List<APP_AddressBookUser> siteUsers, List<ChecklistTemplateItemBase> templateItems)
        {
            var peopleItems = templateItems.Where(x => x.ValueType == TemplateValueType.SiteUserAll || x.ValueType == TemplateValueType.SiteUserSameCompany).ToList();
            if (peopleItems.Any())
            {
                // Example: user "Ann" of company "Acme" becomes "Ann (Acme)"; with an empty
                // company just "Ann". The key is the site user ID, not the address-book entry ID.
                var personKeyValues = siteUsers.Select(x => new KeyValue
                {
                    Key = x.SiteUserID.ToString(),
                    Value = x.Name + (!string.IsNullOrEmpty(x.Company) ? " (" + x.Company + ")" : string.Empty)
                }).ToList();

                // Every matching item is given the same list instance, so changing one item's list
                // changes them all.
                peopleItems.ForEach(item => item.ListItems = personKeyValues);
            }
        }

        private static void PopulateCompanyTemplateItems(List<APP_AddressBookCompany> companies, List<ChecklistTemplateItemBase> templateItems)
        {
            var companyItems = templateItems.Where(x => x.ValueType == TemplateValueType.SiteCompany).ToList();
            if (companyItems.Any())
            {
                var companyKeyValues = companies.Select(x => new KeyValue
                {
                    Key = x.ID.ToString(),
                    Value = x.Name,
                }).ToList();

                companyItems.ForEach(item => item.ListItems = companyKeyValues);
            }
        }

        /// <summary>
        /// Control-plan templates yield one entry per plan item that resolves to both a plan and an
        /// item. Other templates yield one entry per workflow of each work package. Checked marks
        /// the entry matching the checklist's current type identifier.
        /// </summary>
        public List<ListItem> GetWorkPackageAndControlPointsListItems()
        {
            if (FieldChecklistUtilities.IsAttachedToControlPlan(Template))
            {
                var controlPlanItems = new List<ListItem>();

                foreach (var planItemID in Template.PlanItemIDs)
                {
                    var cp = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(planItemID);
                    var controlPlan = cp.plan;
                    var controlPlanItem = cp.item;

                    if (controlPlan != null && controlPlanItem != null)
                    {
                        var identifier = new ChecklistTypeIdentifier()
                        {
                            TypeID = Checklist.TypeIdentifier.TypeID,
                            ControlPlanItemID = planItemID,
                        };

                        controlPlanItems.Add(new ListItem
                        {
                            Name = controlPlan.Name,
                            VerticalDetail = controlPlanItem.GetSubjectWithNumber(),
                            Data = new ChecklistWorkPackage(controlPlan.Name, controlPlanItem.GetSubjectWithNumber(), identifier),
                            Checked = planItemID == Checklist.TypeIdentifier.ControlPlanItemID
                        });
                    }
                }

                return controlPlanItems;
            }
            else
            {
                return Template.WorkPackages.SelectMany(wp =>
                {
                    return wp.Workflows.Select(wf =>
                    {
                        var identifier = new ChecklistTypeIdentifier
                        {
                            TypeID = Checklist.TypeIdentifier.TypeID,
                            WorkPackageID = NumberUtilities.ZeroToNull(wp.ID),
                            WorkFlowID = NumberUtilities.ZeroToNull(wf.ID),
                        };

                        string workFlowName = string.Empty;
                        // The workflow label stays empty when the identifier has no workflow ID; a
                        // workflow with an ID but no name shows the translated fallback.
                        if (identifier.WorkFlowID != null)
                            workFlowName = !string.IsNullOrEmpty(wf.Name) ? wf.Name : "Unnamed workflow".T();

                        return new ListItem
                        {
                            Name = wp.Name,
                            VerticalDetail = workFlowName,
                            Data = new ChecklistWorkPackage(wp.Name, workFlowName, identifier),
                            Checked = identifier.IsEqual(Checklist.TypeIdentifier)
                        };
                    });
                }).ToList();
            }
        }

        /// <summary>
        /// Succeeds only outside test plans, for key-list items with a non-blank selection whose
        /// list entry names a task template that is allowed. On every other path taskTemplateID is
        /// 0.
        /// </summary>
        public bool TryGetLinkedTask(ChecklistTemplateItemBase templateItem, string selectedItemKey, bool isTestPlan, out int taskTemplateID)
        {
            taskTemplateID = 0;
            if (!isTestPlan && templateItem.ValueType == TemplateValueType.KeyLists && !string.IsNullOrWhiteSpace(selectedItemKey))
            {
                var listItems = templateItem.ListItems;
                // Plain KeyValue entries give null here, so only KeyValueListItem entries can
                // carry a task.
                var listItemWithTask = listItems?.FirstOrDefault(x =>x.Key == selectedItemKey) as KeyValueListItem;
                if (listItemWithTask?.TaskTemplateID > 0 && ProjectCache.Instance.TaskConfiguration.GetTaskTemplatesAllowed(false).Any(x => x.TypeID == listItemWithTask.TaskTemplateID))
                {
                    taskTemplateID = listItemWithTask.TaskTemplateID.Value;
                    return true;
                }
            }

            return false;
        }
    }
}
