/*
 * Shows a control plan as grouped list rows, with each plan group a row group and the plan type's
 * name on the first group kept for that type, and lets the user pick items in single-select,
 * multi-select or navigation mode. Bindable property changes drive everything through
 * OnPropertyChanged: properties that shape the plan rebuild the rows through UpdatePlan,
 * SelectedItems re-syncs the checkmarks, and the refresh properties pass straight to the inner
 * ListView. Donut statistics come from the project's extents cache, first while rows are built and
 * again whenever one of three static outboxes raises Changed2. Those outbox subscriptions are made
 * in the constructor and stay attached until Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using FormsListView = Xamarin.Forms.ListView;
using APP_ControlPlanItem = Field.Service.APP_ControlPlanItem;

namespace Field.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlPlanListView : ContentView
    {
        /// <summary>
        /// SingleSelect checks one enabled item after clearing the plan's other selections,
        /// MultiSelect toggles rows, and Navigation only raises ItemSelected and builds rows with
        /// Checked false.
        /// </summary>
        public enum SelectionMode
        {
            SingleSelect, MultiSelect, Navigation
        }

        /// <summary>
        /// Setting the plan rebuilds every row; a null plan clears the list.
        /// </summary>
        public static readonly BindableProperty PlanProperty = BindableProperty.Create(
            propertyName: "Plan",
            returnType: typeof(APP_ControlPlan),
            declaringType: typeof(ControlPlanListView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Null means no ID filter. A non-null list, even an empty one, keeps only the listed item
        /// IDs, so an empty list hides every item.
        /// </summary>
        public static readonly BindableProperty FilteredItemIDsProperty = BindableProperty.Create(
            propertyName: "FilteredItemIDs",
            returnType: typeof(List<int>),
            declaringType: typeof(ControlPlanListView),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Each control gets its own default list instance, so adding to it without setting a new
        /// list changes it only for that control.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(
            propertyName: "SelectedItems",
            returnType: typeof(List<APP_ControlPlanItem>),
            declaringType: typeof(ControlPlanListView),
            defaultValueCreator: bindable => new List<APP_ControlPlanItem>(),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Rows take their Checked, Navigate and IsEnabled values from Mode when they are built,
        /// and a Mode change on its own does not rebuild them.
        /// </summary>
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(
            propertyName: "Mode",
            returnType: typeof(SelectionMode),
            declaringType: typeof(ControlPlanListView),
            defaultValue: SelectionMode.SingleSelect,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// When set, keeps only items that have a zone with exactly this name; items whose Zones is
        /// null are dropped.
        /// </summary>
        public static readonly BindableProperty ZoneNameProperty = BindableProperty.Create(
            propertyName: "ZoneName",
            returnType: typeof(string),
            declaringType: typeof(ControlPlanListView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Null uses each item's merged extent for the donut, a non-empty list uses the extent for
        /// those zones, and an empty list gives no donut at all.
        /// </summary>
        public static readonly BindableProperty ZonesForStatisticsProperty = BindableProperty.Create(
            propertyName: "ZonesForStatistics",
            returnType: typeof(List<string>),
            declaringType: typeof(ControlPlanListView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// This value and the next two are copied onto ItemsListView when they change.
        /// </summary>
        public static readonly BindableProperty EnablePullToRefreshProperty = BindableProperty.Create(
            propertyName: "EnablePullToRefresh",
            returnType: typeof(bool),
            declaringType: typeof(ControlPlanListView),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(
            propertyName: "RefreshCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(ControlPlanListView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(
            propertyName: "IsRefreshing",
            returnType: typeof(bool),
            declaringType: typeof(ControlPlanListView),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// When false, removes every item that has an attached checklist type.
        /// </summary>
        public static readonly BindableProperty ShowAttachedChecklistProperty = BindableProperty.Create(
            propertyName: "ShowAttachedChecklist",
            returnType: typeof(bool),
            declaringType: typeof(ControlPlanListView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Only read in SingleSelect mode, where it can disable items whose checklist template has
        /// location turned off.
        /// </summary>
        public static readonly BindableProperty HasLocationProperty = BindableProperty.Create(
            propertyName: "HasLocation",
            returnType: typeof(bool),
            declaringType: typeof(ControlPlanListView),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        public APP_ControlPlan Plan
        {
            get => (APP_ControlPlan) GetValue(PlanProperty);
            set => SetValue(PlanProperty, value);
        }

        public List<int> FilteredItemIDs
        {
            get => (List<int>) GetValue(FilteredItemIDsProperty);
            set => SetValue(FilteredItemIDsProperty, value);
        }

        public List<APP_ControlPlanItem> SelectedItems
        {
            get => (List<APP_ControlPlanItem>) GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public SelectionMode Mode
        {
            get => (SelectionMode) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public string ZoneName
        {
            get => (string) GetValue(ZoneNameProperty);
            set => SetValue(ZoneNameProperty, value);
        }

        public List<string> ZonesForStatistics
        {
            get => (List<string>) GetValue(ZonesForStatisticsProperty);
            set => SetValue(ZonesForStatisticsProperty, value);
        }

        public bool EnablePullToRefresh
        {
            get => (bool) GetValue(EnablePullToRefreshProperty);
            set => SetValue(EnablePullToRefreshProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand) GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool) GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public bool ShowAttachedChecklist
        {
            get => (bool) GetValue(ShowAttachedChecklistProperty);
            set => SetValue(ShowAttachedChecklistProperty, value);
        }

        public bool HasLocation
        {
            get => (bool) GetValue(HasLocationProperty);
            set => SetValue(HasLocationProperty, value);
        }

        /// <summary>
        /// Read once when the view is created, so this instance keeps using that project for all
        /// extent lookups.
        /// </summary>
        private int ProjectID { get; } = UserData.ProjectID;

        /// <summary>
        /// Counts the selected items whose ID belongs to the plan and compares that count with the
        /// plan's ID count. For example, if the plan has 3 IDs and SelectedItems holds 2 of them
        /// plus one from another plan, 2 is not 3, so the result is false. A null SelectedItems
        /// gives a null count, which never equals, so the result is false. Plan must be non-null.
        /// </summary>
        public bool AllItemsAreSelected
        {
            get
            {
                var allPlanItemIDs = Plan.GetAllItemIDs();
                var selections = SelectedItems?.Count(item => allPlanItemIDs.Contains(item.ID));
                return allPlanItemIDs.Count == selections;
            }
        }

        private ObservableCollection<ControlPlanGroup> _Items;

        /// <summary>
        /// The setter notifies even when the same instance is assigned again; UpdateExtents relies
        /// on this to push in-place row changes to bindings. The name matches no case in the
        /// OnPropertyChanged override.
        /// </summary>
        public ObservableCollection<ControlPlanGroup> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised in MultiSelect with the checked rows currently in Items, so selected items that
        /// are filtered out of the list are not included.
        /// </summary>
        public event EventHandler<List<APP_ControlPlanItem>> ItemsSelected;

        /// <summary>
        /// Raised with the tapped item in SingleSelect (enabled rows only) and in Navigation mode.
        /// </summary>
        public event EventHandler<APP_ControlPlanItem> ItemSelected;

        /// <summary>
        /// The outboxes are static singletons, so their events keep this view referenced until
        /// Dispose removes the handlers.
        /// </summary>
        public ControlPlanListView()
        {
            InitializeComponent();

            // Listen for new changes
            Outbox<ChecklistAction>.Instance.Changed2 += ChecklistInstance_Changed;
            Outbox<ControlPlanRegistrationAction>.Instance.Changed2 += ControlPlanInstance_Changed;
            Outbox<TaskAction>.Instance.Changed2 += TaskInstance_Changed;
        }

        /// <summary>
        /// This is an async void event handler; UpdateExtents catches and reports its own
        /// exceptions, so a failed refresh does not escape here.
        /// </summary>
        private async void TaskInstance_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
        {
            // Update Statistic localy for checklist item - if possible
            await UpdateExtents(Items);
        }

        /// <summary>
        /// Same donut refresh as TaskInstance_Changed, triggered by control plan registration
        /// actions.
        /// </summary>
        private async void ControlPlanInstance_Changed(object sender,
            ActionStateChangedEventArgs<ControlPlanRegistrationAction> e)
        {
            // Update Statistic localy for checklist item - if possible
            await UpdateExtents(Items);
        }

        /// <summary>
        /// Same donut refresh, triggered by checklist actions.
        /// </summary>
        private async void ChecklistInstance_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
        {
            // Update Statistic localy for checklist item - if possible
            await UpdateExtents(Items);
        }

        /// <summary>
        /// Builds a new row collection from the current Plan and filters and assigns it to Items,
        /// then refreshes the donuts through UpdateExtents. searchText is not stored, so a later
        /// rebuild started by a property change runs without it.
        /// </summary>
        private async Task UpdatePlan(string searchText = null)
        {
            var items = new ObservableCollection<ControlPlanGroup>();

            if (Plan == null)
            {
                Items = items;
                return;
            }

            // The status text is shown only when the plan has no items; its title depends on
            // whether the plan is an inspection plan.
            var isPlanEmpty = !Plan.HasItems();
            var isSearching = !string.IsNullOrWhiteSpace(searchText);
            var hasZone = !string.IsNullOrWhiteSpace(ZoneName);

            StatusIndicator.Title = Plan.PlanType == ControlPlanTypeEnum.InspectionPlan
                ? L.T("Empty inspection plan")
                : L.T("Empty test plan");
            StatusIndicator.Detail = L.T("This plan does not have any inspection points.");
            StatusIndicator.ShowText = isPlanEmpty;

            // An empty plan gets an empty list, and no extents are fetched for it.
            if (isPlanEmpty)
            {
                Items = items;
            }

            if (!isPlanEmpty)
            {
                // Extents are fetched once per rebuild and matched to items by ControlPlanItemID;
                // a null result leaves every donut null.
                var extents = await ProjectCache.Instance.GetControlPlanItemExtentsCache(ProjectID)
                    .GetExtentDataForControlPlan(Plan.ID);

                foreach (var type in Plan.Types)
                {
                    // Places the type name only on the first group added for this type. If that
                    // group is filtered out, the name moves to the next group that survives.
                    var groupFirst = true;

                    foreach (var group in type.Groups)
                    {
                        List<ControlPlanItem> controlPlanItems = group.Items.Select(item =>
                        {
                            // A checklist template is looked up only for items that have an
                            // attached checklist type.
                            var attachedChecklistTemplate = item.AttachedChecklistTypeIdentifier != null
                                ? ProjectCache.Instance.ChecklistConfiguration.GetTemplate(item.AttachedChecklistTypeIdentifier
                                    .TypeID)
                                : null;

                            var extentData = extents?.FirstOrDefault(e => e.ControlPlanItemID == item.ID);
                            List<APP_ExtentDonutSegment> donutSegments = null;
                            // Same donut rule as UpdateExtents: merged extent, zone-specific
                            // extent, or none for an empty zone list.
                            if (ZonesForStatistics == null)
                            {
                                donutSegments = extentData?.MergedExtent.DonutSegments;
                            }
                            else if (ZonesForStatistics.Any())
                            {
                                donutSegments = extentData?.GetExtentForZones(ZonesForStatistics)?.DonutSegments;
                            }

                            // The row keeps the source item in Data; later steps cast Data back to
                            // APP_ControlPlanItem to filter and select.
                            return new ControlPlanItem()
                            {
                                Name = CalbedexUtil.Join(" ", item.ItemNumber, item.Subject),
                                Checked = Mode != SelectionMode.Navigation && IsSelected(item),
                                Navigate = Mode == SelectionMode.Navigation,
                                Data = item,
                                IsEnabled = IsControlPlanItemEnabled(attachedChecklistTemplate),
                                DisabledMessageFunc = () =>
                                {
                                    // IsControlPlanItemEnabled returns false only when the
                                    // template exists, so this lambda runs against a non-null
                                    // template. The tuple is (header, message). A linked checklist
                                    // gives the checkpoint name as header and the linked checklist
                                    // name as message; otherwise a location header with no
                                    // message.
                                    if (attachedChecklistTemplate.IsAttachedToLinkedChecklist(true, out var checkpointName, out var linkedChecklistName))
                                    {
                                        return (checkpointName, linkedChecklistName);
                                    }
                                    return (string.Format(L.T("Location is disabled for checklist type '{0}'"), attachedChecklistTemplate?.Name), default);
                                },
                                DonutSegments = donutSegments,
                                ShowDonut = donutSegments != default,
                            };
                        }).ToList();

                        // Name is the item number and subject joined with a space, so a search can
                        // match either part.
                        if (isSearching)
                        {
                            controlPlanItems
                                .RemoveAll(item => !searchText.ContainsWords(item.Name));
                        }

                        if (hasZone)
                        {
                            controlPlanItems
                                .RemoveAll(item =>
                                {
                                    var zones = ((APP_ControlPlanItem) item.Data).Zones;
                                    if (zones == null)
                                    {
                                        return true;
                                    }

                                    return !zones.Any(zone => zone.Name == ZoneName);
                                });
                        }

                        if (!ShowAttachedChecklist)
                        {
                            controlPlanItems
                                .RemoveAll(item => ((APP_ControlPlanItem) item.Data).AttachedChecklistTypeIdentifier != null);
                        }

                        if (FilteredItemIDs != null)
                        {
                            controlPlanItems
                                .RemoveAll(item => !FilteredItemIDs.Contains(((APP_ControlPlanItem) item.Data).ID));
                        }

                        // With no filter active, every group is kept even if it is empty. With any
                        // filter active, a group is kept only if an item survived. For example, a
                        // search that removes all three items of a group drops that group
                        // entirely.
                        if ((!isSearching && !hasZone && ShowAttachedChecklist && FilteredItemIDs == null) || controlPlanItems.Any())
                        {
                            var groupToAdd = new ControlPlanGroup(controlPlanItems)
                            {
                                Name = groupFirst ? type.Name : null, Subtitle = group.Name
                            };
                            items.Add(groupToAdd);
                            groupFirst = false;
                        }
                    }
                }

                // Rows are assigned before the extent reload, so they first show the donuts built
                // from the extents fetched above.
                Items = items;

                // Update Donut and Checkmark
                await UpdateExtents(items);
            }
        }

        /// <summary>
        /// Reloads extents and updates donut segments on the existing row objects in place, then
        /// reassigns the same collection to notify bindings. A null plan or an empty extent result
        /// leaves the rows unchanged.
        /// </summary>
        private async Task UpdateExtents(ObservableCollection<ControlPlanGroup> items)
        {
            try
            {
                if (Plan == null)
                    return;

                var extents = await ProjectCache.Instance.GetControlPlanItemExtentsCache(ProjectID)
                    .LoadExtentDataForControlPlan(Plan.ID);
                if (extents == null || !extents.Any())
                    return;

                foreach (var group in items)
                {
                    foreach (var controlPlanItem in group)
                    {
                        // Rows with no matching extent keep whatever donut they already had.
                        var extent =
                            extents.FirstOrDefault(e =>
                                e.ControlPlanItemID == ((APP_ControlPlanItem)controlPlanItem.Data).ID);
                        if (extent != null)
                        {
                            List<APP_ExtentDonutSegment> donutSegments = null;
                            if (ZonesForStatistics == null)
                            {
                                donutSegments = extent.MergedExtent.DonutSegments;
                            }
                            else if (ZonesForStatistics.Any())
                            {
                                donutSegments = extent.GetExtentForZones(ZonesForStatistics)?.DonutSegments;
                            }

                            // The segments are replaced only when the row has none yet or
                            // CompareValues reports a difference.
                            if (controlPlanItem.DonutSegments == null || !controlPlanItem.DonutSegments.CompareValues(donutSegments))
                            {
                                controlPlanItem.DonutSegments = donutSegments;
                            }
                            
                            // Visibility follows the stored segments, which may have been kept
                            // from earlier when the new ones matched.
                            controlPlanItem.ShowDonut = controlPlanItem.DonutSegments != null;
                        }
                    }
                }

                Items = items;
            }
            catch (Exception exception)
            {
                // Errors are reported and not rethrown, because the callers include async void
                // event handlers.
                CrashReporting.ReportError(exception);
            }
        }

        /// <summary>
        /// The search text applies only to this rebuild; any later property-triggered rebuild
        /// clears it.
        /// </summary>
        public async Task PerformSearch(string searchText)
        {
            await UpdatePlan(searchText);
        }

        /// <summary>
        /// Sets each row's Checked from SelectedItems by ID and then assigns a new collection
        /// holding the same groups, so bindings see a new Items instance.
        /// </summary>
        private void UpdateSelectedItems()
        {
            if (Items == null)
            {
                return;
            }

            var items = Items.ToList();
            foreach (var group in Items)
            {
                foreach (var item in group)
                {
                    var planItem = (APP_ControlPlanItem) item.Data;
                    item.Checked = IsSelected(planItem);
                }
            }

            Items = new ObservableCollection<ControlPlanGroup>(items);
        }

        private void ItemsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e?.SelectedItem is ControlPlanItem plan)
            {
                var planItem = (APP_ControlPlanItem) plan.Data;
                switch (Mode)
                {
                    // Toggles both the row and SelectedItems, then reports the checked rows from
                    // Items, not from SelectedItems.
                    case SelectionMode.MultiSelect:
                        if (plan.Checked)
                        {
                            SelectedItems.Remove(planItem);
                        }
                        else
                        {
                            SelectedItems.Add(planItem);
                        }

                        plan.Checked = !plan.Checked;

                        var result = Items.SelectMany(g => g.Where(item => item.Checked).Select(item => (APP_ControlPlanItem) item.Data)).ToList();
                        ItemsSelected?.Invoke(this, result);
                        break;
                    case SelectionMode.SingleSelect:
                        // For a disabled row, shows an alert with the row's header and message, or
                        // a generic header when the row gives none or gives an empty header.
                        if (!plan.IsEnabled)
                        {
                            var disabledTexts = plan.DisabledMessageFunc?.Invoke();
                            if (string.IsNullOrWhiteSpace(disabledTexts?.header))
                            {
                                disabledTexts = (L.T("This item cannot be selected as it has been disabled"), null);
                            }

                            AppUtils.DisplayAlert(disabledTexts.Value.header, disabledTexts.Value.message);
                        }
                        else
                        {
                            // DeselectAll removes every ID of this plan from SelectedItems and
                            // clears the checks before this row is marked.
                            DeselectAll();
                            plan.Checked = true;
                            ItemSelected?.Invoke(this, planItem);
                        }
                        break;
                    case SelectionMode.Navigation:
                        ItemSelected?.Invoke(this, planItem);
                        break;
                }

                // Clearing the native selection lets the same row be tapped again. The resulting
                // null SelectedItem fails the pattern check above, so it is ignored.
                ItemsListView.SelectedItem = null;
            }
        }

        /// <summary>
        /// Matches by ID, not by reference; a null SelectedItems means nothing is selected.
        /// </summary>
        private bool IsSelected(APP_ControlPlanItem item)
        {
            return SelectedItems?.Any(x => x.ID == item.ID) == true;
        }

        /// <summary>
        /// Adds all plan items, then removes duplicates by ID, keeping the first occurrence, so
        /// items that were already selected keep their object. Assigning the new list raises the
        /// SelectedItems change, which runs UpdateSelectedItems and pushes the list back through
        /// the two-way binding; the explicit call then runs it again.
        /// </summary>
        public void SelectAll()
        {
            if (SelectedItems == null)
            {
                SelectedItems = new List<APP_ControlPlanItem>();
            }

            SelectedItems.AddRange(Plan.GetAllItems());
            SelectedItems = SelectedItems.DistinctBy(item => item.ID).ToList();
            UpdateSelectedItems();
        }

        /// <summary>
        /// Removes this plan's items from the existing list in place, so no property change fires
        /// for them; the explicit UpdateSelectedItems call is what refreshes the checks. Selections
        /// from other plans stay in the list.
        /// </summary>
        public void DeselectAll()
        {
            if (SelectedItems == null)
            {
                SelectedItems = new List<APP_ControlPlanItem>();
            }

            Plan.GetAllItemIDs().ForEach(id =>
            {
                SelectedItems.RemoveAll(item => item.ID == id);
            });
            UpdateSelectedItems();
        }

        /// <summary>
        /// In SingleSelect, an item is enabled when location is off or its template does not turn
        /// location off, and its template is not linked. For example, HasLocation true with a
        /// template whose IsLocationActive is false gives disabled, and an item with no template is
        /// enabled. The other modes always enable items.
        /// </summary>
        private bool IsControlPlanItemEnabled(ChecklistTemplate attachedChecklistTemplate)
        {
            var isEnabled = false;
            switch (Mode)
            {
                case SelectionMode.SingleSelect:
                    isEnabled = (!HasLocation ||
                                 attachedChecklistTemplate?.IsLocationActive != false) &&
                                attachedChecklistTemplate?.IsLinked() != true;
                    break;
                case SelectionMode.MultiSelect:
                case SelectionMode.Navigation:
                    isEnabled = true;
                    break;
            }

            return isEnabled;
        }

        /// <summary>
        /// This also runs for Items and for every base property; names without a case only notify.
        /// The override is async void, so a rebuild can still be running when the next change
        /// arrives.
        /// </summary>
        protected override async void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(Plan):
                case nameof(FilteredItemIDs):
                case nameof(ZoneName):
                case nameof(ZonesForStatistics):
                case nameof(ShowAttachedChecklist):
                case nameof(HasLocation):
                    await UpdatePlan();
                    break;
                case nameof(SelectedItems):
                    UpdateSelectedItems();
                    break;
                case nameof(EnablePullToRefresh):
                    ItemsListView.IsPullToRefreshEnabled = EnablePullToRefresh;
                    break;
                case nameof(IsRefreshing):
                    ItemsListView.IsRefreshing = IsRefreshing;
                    break;
                case nameof(RefreshCommand):
                    ItemsListView.RefreshCommand = RefreshCommand;
                    break;
            }
        }

        /// <summary>
        /// Removes the three outbox handlers attached in the constructor. Until this runs, the
        /// static outboxes keep this view alive and keep refreshing its donuts.
        /// </summary>
        public void Dispose()
        {
            Outbox<ChecklistAction>.Instance.Changed2 -= ChecklistInstance_Changed;
            Outbox<ControlPlanRegistrationAction>.Instance.Changed2 -= ControlPlanInstance_Changed;
            Outbox<TaskAction>.Instance.Changed2 -= TaskInstance_Changed;
        }
    }
}
