/*
 * Drives a popup that narrows the visible elements of a loaded 3D model by property filters typed
 * as "property = value". The constructor starts a background read of every field name and value
 * from the model's element index. When that read finishes, the results are posted to the main
 * thread, the suggestion list is built and the count of matching elements is computed on another
 * background task. Search-bar text goes through ParseSearchValue, which decides whether property
 * names or the values of one property are suggested; choosing a value or the add item merges the
 * pair into PropertyFilters. Mode changes only through SwitchView and decides titles, buttons,
 * visibility flags and what Cancel does, while Closed reports whether OK or Cancel ended the
 * popup.
 */
using BimServer.Shared.Lucene;
using Common.BimEngine;
using static Common.BimEngine.Loader;
using Common.BimEngine.Model;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    class Filter3DViewModel : ViewModelSearchable<Filter3DListItem>
    {
        /// <summary>
        /// Raised with a null sender after each add, delete or clear of property filters, once
        /// visibility and the no-data state have been refreshed.
        /// </summary>
        public event EventHandler PropertyFiltersChanged;
        public event EventHandler WorkPackageFiltersCleared;
        public event EventHandler AllFiltersCleared;
        public event EventHandler SwitchedView;
        public event EventHandler DataIsReady;

        /// <summary>
        /// Carries true when OKHandler closes the popup and false when CancelHandler closes it from
        /// filter mode.
        /// </summary>
        public event EventHandler<bool> Closed;

        public ClickCommand OKCommand { get; set; }
        public ClickCommand CancelCommand { get; set; }

        readonly LoadedModelData FreeModelData;

        /// <summary>
        /// Starts as a shallow copy of the constructor argument, so adding or removing entries
        /// leaves the caller's list alone. The Property3DFilter objects are shared, though, so
        /// value keys added to an existing filter also appear in the caller's object.
        /// </summary>
        public List<Property3DFilter> PropertyFilters;

        /// <summary>
        /// Each read runs FixMissingFilterType, which changes the groups held by FreeModelData in
        /// place and returns that same list.
        /// </summary>
        public List<ElementFilterGroup> SavedFilters { get { return FixMissingFilterType(FreeModelData.FilterGroups); } }

        /// <summary>
        /// Maps each property name to its distinct values, merged from every index field with that
        /// name. It stays null until the background load in UpdateFields finishes.
        /// </summary>
        Dictionary<string, List<string>> Fields;
        /// <summary>
        /// Keys of Fields, used to match typed property names without regard to case.
        /// </summary>
        List<string> FieldNames;

        /// <summary>
        /// Holds the mode passed to the latest SwitchView call; CancelHandler reads it.
        /// </summary>
        FilterViewMode PreviousMode;

        /// <summary>
        /// Guards the visible-count task and is replaced on each UpdateVisibleElementCount;
        /// FieldsCancellationTokenSource guards the one-time field load.
        /// </summary>
        CancellationTokenSource CancellationTokenSource;
        CancellationTokenSource FieldsCancellationTokenSource;

        /// <summary>
        /// Saved-filter settings carried into the result; ClearFilters treats a base ID of 0 and an
        /// empty ID list as nothing set.
        /// </summary>
        public int CurrentBaseFilterID;
        public List<int> CurrentFilterIDs;

        bool _FailedDataPreparation;

        FilterViewMode _Mode;

        string _RightButtonText;
        bool _RightButtonIsEnabled;
        string _LeftButtonText;

        bool _ClearButtonIsEnabled;
        string _VisibleElementCount;
        
        #region public properties
        public bool IsFilterMode { get { return Mode == FilterViewMode.Filter; } }
        public bool IsHiddenElementMode { get { return Mode == FilterViewMode.HiddenElements; } }
        public bool IsPropertySearchMode { get { return Mode == FilterViewMode.PropertySearch; } }
        public bool IsPropertyMode { get { return Mode == FilterViewMode.Property; } }
        public bool IsSearchBarVisible { get { return IsPropertyMode || IsPropertySearchMode || IsFilterMode; } }
        public bool IsPropertiesVisible { get { return IsPropertyMode || IsPropertySearchMode; } }
        /// <summary>
        /// OKHandler uses this to ignore presses that come before the background field load has
        /// assigned its lookups.
        /// </summary>
        public bool IsDataReady { get { return FieldNames != null || Fields != null; }}

        public bool FailedDataPreparation
        {
            get { return _FailedDataPreparation; }
            set
            {
                _FailedDataPreparation = value;
                OnPropertyChanged(nameof(this.FailedDataPreparation));
            }
        }

        /// <summary>
        /// Empty in HiddenElements mode, which shows no search bar.
        /// </summary>
        public string SearchBarPlaceholderText
        {
            get
            {
                string placeholderText = "";
                switch (Mode)
                {
                    case FilterViewMode.Filter:
                        placeholderText = L.T("Search in filters");
                        break;
                    case FilterViewMode.Property:
                    case FilterViewMode.PropertySearch:
                        placeholderText = L.T("Search in properties");
                        break;
                }

                return placeholderText;
            }
        }

        /// <summary>
        /// Only SwitchView assigns this, and each set re-raises change notifications for every flag
        /// derived from the mode. Filter is the first enum member, so a new instance starts in
        /// Filter mode.
        /// </summary>
        FilterViewMode Mode { get { return _Mode; }
            set
            {
                _Mode = value;
                OnPropertyChanged(nameof(this.IsFilterMode));
                OnPropertyChanged(nameof(this.IsHiddenElementMode));
                OnPropertyChanged(nameof(this.IsPropertyMode));
                OnPropertyChanged(nameof(this.IsPropertySearchMode));
                OnPropertyChanged(nameof(this.IsPropertiesVisible));
                OnPropertyChanged(nameof(this.IsSearchBarVisible));
                OnPropertyChanged(nameof(this.SearchBarPlaceholderText));
            }
        }
        
        public string RightButtonText
        {
            get { return _RightButtonText; }
            set
            {
                _RightButtonText = value;
                OnPropertyChanged(nameof(this.RightButtonText));
            }
        }

        public bool RightButtonIsEnabled
        {
            get { return _RightButtonIsEnabled; }
            set
            {
                _RightButtonIsEnabled = value;
                OnPropertyChanged(nameof(this.RightButtonIsEnabled));
            }
        }

        public string LeftButtonText
        {
            get { return _LeftButtonText; }
            set
            {
                _LeftButtonText = value;
                OnPropertyChanged(nameof(this.LeftButtonText));
            }
        }

        public bool ClearButtonIsEnabled
        {
            get { return _ClearButtonIsEnabled; }
            set
            {
                _ClearButtonIsEnabled = value;
                OnPropertyChanged(nameof(this.ClearButtonIsEnabled));
            }
        }

        /// <summary>
        /// Treats the query as a property-name search until it contains '='; an empty or null query
        /// also counts as a name search.
        /// </summary>
        bool IsSearchingPropertyKeys => !ParseSearchValue(QueryString).hasValue;

        string QueriedPropertyKey
        {
            get
            {
                if (IsSearchingPropertyKeys) { return ""; }
                // The typed name is swapped for the exact-case index name, e.g. "level = 2" yields
                // "Level" when that field exists; an unknown name yields an empty string.
                var (hasValue, propertyKey, valueKey) = ParseSearchValue(QueryString);

                // Replace search value with imdb property/value key (for case insensivity)
                propertyKey = FieldNames.FirstOrDefault(fn => fn.Equals(propertyKey, StringComparison.InvariantCultureIgnoreCase)) ?? "";

                return propertyKey;
            }
        }

        public string QueryString;

        public string VisibleElementCount
        {
            get { return this._VisibleElementCount; }
            set
            {
                this._VisibleElementCount = value;
                OnPropertyChanged(nameof(this.VisibleElementCount));
                OnPropertyChanged(nameof(this.ShowVisibleElementCount));
                OnPropertyChanged(nameof(this.ShowBottomBar));
            }
        }

        public bool ShowVisibleElementCount => !string.IsNullOrWhiteSpace(VisibleElementCount);

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the bar hides in PropertySearch mode and in
        /// Property mode with no filters, while Filter mode always shows it. Its binding is
        /// refreshed through the VisibleElementCount setter, which UpdateVisibility triggers after
        /// each filter or mode change.
        /// </summary>
        public bool ShowBottomBar => !(IsPropertySearchMode || IsPropertyMode && PropertyFilters.Count == 0);

        (string key, string value) QueriedFilter
        {
            // Resolves both halves of the query against the loaded lookups. The name becomes the
            // exact-case field name or "", and the value becomes the matching stored value when
            // one exists, otherwise the typed text. So "level = first floor" can become ("Level",
            // "First Floor"), while an unknown value passes through unchanged.
            get
            {
                var (hasValue, propertyKey, valueKey) = ParseSearchValue(QueryString);

                // Replace search value with imdb property/value key (for case insensivity)
                propertyKey = FieldNames.FirstOrDefault(fn => fn.Equals(propertyKey, StringComparison.InvariantCultureIgnoreCase)) ?? "";
                if (Fields.TryGetValue(propertyKey, out var values))
                {
                    valueKey = values.FirstOrDefault(v => v.Equals(valueKey, StringComparison.InvariantCultureIgnoreCase)) ?? valueKey;
                }

                return (propertyKey, valueKey);
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// propertyFilters and currentFilterIDs may be null, and then start empty.
        /// </summary>
        public Filter3DViewModel(LoadedModelData freeModelData, List<Property3DFilter> propertyFilters, int currentBaseFilterID, List<int> currentFilterIDs)
        {
            // The loading status stays on until OnDataReady clears it on the main thread.
            UpdateStatus(true);

            FreeModelData = freeModelData;
            PropertyFilters = propertyFilters != null ? propertyFilters.ToList() : new List<Property3DFilter>();
            CurrentBaseFilterID = currentBaseFilterID;
            // Not copied: when a list is passed in, ClearFilters empties the caller's own list.
            CurrentFilterIDs = currentFilterIDs ?? new List<int>();
            OKCommand = new ClickCommand(OKHandler);
            CancelCommand = new ClickCommand(CancelHandler);

            // Mode is still Filter here, so this sets the filter title and the OK/Cancel texts.
            UpdatePageElements();

            // OK and clear stay disabled until OnDataReady enables them after the field load.
            RightButtonIsEnabled = false;
            ClearButtonIsEnabled = false;
            FailedDataPreparation = false;

            // Starts the load without awaiting it, so the constructor returns before any data is
            // ready.
            UpdateFields();

            GroupItems = true;
        }
        #endregion
        /// <summary>
        /// Called from the background load; all UI-facing work is posted to the main thread. There
        /// the loading status is cleared, visibility and the element count are refreshed and
        /// DataIsReady is raised, and only then are the buttons enabled.
        /// </summary>
        private async void OnDataReady()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateStatus(false);

                UpdateVisibility();
                DataIsReady?.Invoke(this, EventArgs.Empty);

                RightButtonIsEnabled = true;
                ClearButtonIsEnabled = true;
            });
        }

        /// <summary>
        /// Refreshes the titles and restarts the visible-count task. In PropertySearch mode it also
        /// rebuilds the suggestions and resets the list search.
        /// </summary>
        public void UpdateVisibility()
        {
            UpdatePageElements();
            UpdateVisibleElementCount();
            if (IsPropertySearchMode)
            {
                UpdatePropertySearchList();
                PerformSearch(null);
            }
        }

        /// <summary>
        /// Runs once per instance and reads the index at FreeModelData.ElementsDirName.
        /// Cancellation by CancelHandler is checked after the read and after the lookups are built,
        /// so a popup closed mid-load posts no results.
        /// </summary>
        private void UpdateFields()
        {
            FieldsCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = FieldsCancellationTokenSource.Token;
            Task.Run(async () =>
            {
                try
                {
                    var fields = LuceneAccess.GetAllFieldNames(FreeModelData.ElementsDirName, true, true);
                    if (cancellationToken.IsCancellationRequested) return;

                    // Entries are grouped by Name, so several index fields with one name merge;
                    // null value lists count as empty and duplicates drop. For example, two
                    // "Level" entries holding 1, 2 and 2, 3 become one "Level" entry with 1, 2 and
                    // 3.
                    Fields = fields.GroupBy(f => f.Value.Name).ToDictionary(f => f.Key, f => f.SelectMany(fv => fv.Value.Values ?? new List<string>()).Distinct().ToList());
                    FieldNames = Fields.Select(f => f.Key).ToList();

                    if (cancellationToken.IsCancellationRequested) return;

                    // The suggestion list is bound to the UI, so it is rebuilt on the main thread.
                    Device.BeginInvokeOnMainThread(() => UpdatePropertySearchList());
                    OnDataReady();
                }
                catch (Exception)
                {
                    // Any failure marks preparation as failed, cancels a running count task and
                    // shows the error status on the main thread.
                    FailedDataPreparation = true;
                    CancellationTokenSource?.Cancel();
                    Device.BeginInvokeOnMainThread(() => ShowErrorStatus(null));
                }
            }, cancellationToken);
        }

        
        /// <summary>
        /// HiddenElements mode matches neither branch and keeps the previous texts; the property
        /// modes keep the previous right button text.
        /// </summary>
        private void UpdatePageElements()
        {
            if (IsFilterMode)
            {
                PageTitle = L.T("Filters");
                RightButtonText = L.T("OK");
                LeftButtonText = L.T("Cancel");
            }
            else if (IsPropertyMode || IsPropertySearchMode)
            {
                PageTitle = L.T("Properties");
                LeftButtonText = L.T("Back");
            }
        }

        /// <summary>
        /// Without an argument every property filter is removed. Either way, visibility, the count
        /// and the no-data state refresh and PropertyFiltersChanged fires.
        /// </summary>
        public void DeletePropertyFilter(Property3DFilter filter = null)
        {
            if (filter == null) { PropertyFilters.Clear(); }
            else { PropertyFilters.Remove(filter); }
            DispatchPropertyFiltersChanged();
        }

        #region Search related
        protected override bool IncludeItem(string searchString, Filter3DListItem item)
        {
            // Items with a blank Value never match any search string.
            if (string.IsNullOrWhiteSpace(item.Value)) { return false; }
            return CalbedexUtil.ContainsWords(searchString, item.Value);
        }

        /// <summary>
        /// Splits "property = value" at '='. For example, " Level = 2 " gives (true, "Level", "2"),
        /// "Level" gives (false, "Level", ""), "a=b=c" keeps the first and last parts as (true,
        /// "a", "c"), and null or "" gives (false, null, null).
        /// </summary>
        static (bool hasValue, string prop, string value) ParseSearchValue(string searchValue)
        {
            if (string.IsNullOrEmpty(searchValue)) { return (false, null, null); }

            var hasValue = searchValue.Contains('=');
            var parts = searchValue.Split('=').Select(s => s.Trim()).ToList();
            var propertyKey = parts.First();
            var valueKey = hasValue ? parts.Last() : "";

            return (hasValue, propertyKey, valueKey);
        }

        /// <summary>
        /// Returns the text the caller should put in the search bar. Picking a property name turns
        /// the query into "Name = " so that property's values are suggested next. Picking a value
        /// or the add item commits a filter; AddToPropertyFilters then switches view and clears
        /// QueryString, so the returned text is empty.
        /// </summary>
        public string ListViewItemSelected(Filter3DListItem selectedItem)
        {
            // Blank items change nothing and return the current query.
            if (string.IsNullOrEmpty(selectedItem.Value)) { return QueryString; }

            if (selectedItem.IsSearchNowItem)
            {
                QueryString = selectedItem.Value;

                // With no '=' the whole text becomes a value under an empty property key, e.g.
                // "wall" adds ("", "wall").
                if (IsSearchingPropertyKeys) { AddToPropertyFilters("", QueryString); }
                else { AddToPropertyFilters(); }
            }
            else
            {
                if (IsSearchingPropertyKeys)
                {
                    QueryString = selectedItem.Value + " = ";
                }
                else
                {
                    // QueriedPropertyKey already holds the exact-case name, and
                    // AddToPropertyFilters then resolves the value's case through QueriedFilter.
                    QueryString = QueriedPropertyKey + " = " + selectedItem.Value;
                    AddToPropertyFilters();
                }
            }

            return QueryString;
        }

        public void UpdatePropertySearchList()
        {
            // Returns without change until the field load has finished.
            if (Fields == null || FieldNames == null) { return; }

            // Builds one group: either all property names or, once the query holds '=', the known
            // values of the named property, which is empty when the name is unknown.
            bool isSearchingPropertyKeys = IsSearchingPropertyKeys;

            var propertiesAndValuesGroup = new ItemGroup()
                { Name = isSearchingPropertyKeys ? L.T("Properties") : L.T("Values") };
            var switchablePropertyList = new ObservableCollection<ItemGroup>();

            // Add suggestions to list
            if (isSearchingPropertyKeys)
            {
                FieldNames.ForEach(fn =>
                {
                    propertiesAndValuesGroup.Add(new Filter3DListItem { Name = fn, Value = fn });
                });
            }
            else
            {
                // Add suggested values of property with suggesting key
                if (Fields.TryGetValue(QueriedPropertyKey, out var values))
                {
                    values.ForEach(v =>
                    {
                        propertiesAndValuesGroup.Add(new Filter3DListItem { Name = v, Value = v });
                    });
                }
            }

            // Add dummy item to group which gets populated with 'search now' item
            var addToFilterGroup = new ItemGroup() { Name = null };

            // If there is some input, allow user to search directly (suggestions may be responding after some delay)
            string directSearchQuery = (QueryString ?? "").Trim();
            if (!string.IsNullOrEmpty(directSearchQuery))
            {
                // The add item carries the whole trimmed query, e.g. "Level = 2" yields "Add
                // 'Level = 2' to filter".
                addToFilterGroup.Add(new Filter3DListItem()
                {
                    Name = string.Format(L.T("Add '{0}' to filter"), directSearchQuery),
                    Value = directSearchQuery,
                    IsSearchNowItem = true
                });
            }

            // Add 'search now' buttons to list if current query string is valid (prop = value, textbox not empty)
            var (hasValue, prop, value) = ParseSearchValue(QueryString);
            // The add group is listed only when the query has '=' and a non-blank value, and it is
            // placed before the suggestions; for "Level =" only the value suggestions appear.
            if (hasValue && !string.IsNullOrWhiteSpace(value))
            {
                switchablePropertyList.Add(addToFilterGroup);
            }

            // Add Suggestions lis to switchable list
            switchablePropertyList.Add(propertiesAndValuesGroup);
            
            GroupedItems = switchablePropertyList;
        }
        #endregion

        #region PropertyFiltersChanging
        /// <summary>
        /// With no key, the current query is resolved through QueriedFilter; with a key, the pair
        /// is used as given. A value joins an existing filter whose key matches exactly, skipping
        /// duplicate values; otherwise a new filter is created. For example, adding ("Level", "2")
        /// and then ("Level", "3") leaves one Level filter holding both values.
        /// </summary>
        void AddToPropertyFilters(string key = null, string value = null)
        {
            var query = key == null ? QueriedFilter : (key, value);
            var propertyFilterForResult = PropertyFilters
                .FirstOrDefault(propertyFilter => propertyFilter.PropertyKey == query.key);

            if (propertyFilterForResult != null)
            {
                if (!propertyFilterForResult.ValueKeys.Contains(query.value)) { propertyFilterForResult.ValueKeys.Add(query.value); }
            }
            else
            {
                PropertyFilters.Add(new Property3DFilter(query.key, query.value.LYield()));
            }

            // Switching to Property mode clears the query, so the suggestions rebuilt below list
            // property names and the search is reset.
            SwitchView(FilterViewMode.Property);
            DispatchPropertyFiltersChanged();                
            UpdatePropertySearchList();
            PerformSearch(null); // Reset search
        }

        /// <summary>
        /// ClearFilters passes false because it calls UpdateVisibility itself after all its
        /// changes.
        /// </summary>
        void DispatchPropertyFiltersChanged(bool updateVisibility = true)
        {
            if (updateVisibility) { UpdateVisibility(); }
            UpdateNoData();
            PropertyFiltersChanged?.Invoke(null, EventArgs.Empty);
        }
        #endregion

        #region SearchbarTextChanged, SwitchView should be called for anything goes out of ListView and main slide layout
        /// <summary>
        /// Suggestions are rebuilt first so the search applies to the right group. The list is then
        /// searched by the value part once '=' is typed, otherwise by the name part; for example,
        /// "Level = fi" searches the values by "fi".
        /// </summary>
        public void SearchBarTextChanged(string eNewTextValue)
        {
            var (hasValue, key, value) = ParseSearchValue(eNewTextValue);
            QueryString = eNewTextValue;
            UpdatePropertySearchList();
            PerformSearch(hasValue ? value : key);
        }

        /// <summary>
        /// Function sets indexes of SwitchableView parts, SearchBar and ListView visibilities.
        /// </summary>
        public void SwitchView(FilterViewMode mode)
        {
            // Clearing the query first means any rebuilt suggestion list starts from property
            // names.
            QueryString = "";
            Mode = mode;
            SwitchedView?.Invoke(null, EventArgs.Empty);

            UpdateVisibility();
            UpdateNoData();

            PreviousMode = mode;
        }

        /// <summary>
        /// Only Property mode can show the no-data message, and only when no property filters
        /// exist; every other mode hides it.
        /// </summary>
        void UpdateNoData()
        {
            var showNoData = false;
            if (IsPropertyMode)
            {
                NoDataText = L.T("No property filters selected");
                NoDataDetail = L.T("Select a filter by searching above");

                var filters = PropertyFilters;
                showNoData = filters == null || !filters.Any();
            }

            ShowNoData = showNoData;
        }
        #endregion

        /// <summary>
        /// Confirms filters and update the result
        /// </summary>
        public void OKHandler()
        {
            // QueriedFilter needs the loaded lookups, so presses before the load completes do
            // nothing.
            if (!IsDataReady) { return; }
            // A typed but uncommitted "name = value" is added as a filter before closing, so OK
            // works without choosing the add item.
            if (!string.IsNullOrWhiteSpace(QueriedFilter.value)) { AddToPropertyFilters(); } // Apply selected value

            Closed?.Invoke(this, true);
        }

        /// <summary>
        /// Cancels filter changes
        /// </summary>
        public void CancelHandler()
        {
            // In Filter mode, Cancel stops both background tasks and closes with false; in the
            // other modes it navigates back instead of closing.
            if (IsFilterMode)
            {
                FieldsCancellationTokenSource?.Cancel();
                CancellationTokenSource?.Cancel();
                Closed?.Invoke(this, false);
            }
            else if (IsPropertySearchMode && PreviousMode == FilterViewMode.Property)
            {
                SwitchView(FilterViewMode.Property);
            }
            else
            {
                SwitchView(FilterViewMode.Filter);
            }
        }

        /// <summary>
        /// Each call cancels the previous count task, so only the latest filter state reports a
        /// count.
        /// </summary>
        void UpdateVisibleElementCount()
        {
            CancellationTokenSource?.Cancel();
            CancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = CancellationTokenSource.Token;
            Task.Run(() =>
            {
                try
                {
                    // Clearing the count hides it until the new value arrives.
                    VisibleElementCount = null;
                    var filterDescriptors = ElementFilter.GetFilterDescriptorsForProperties(PropertyFilters);
                    if (cancellationToken.IsCancellationRequested) return;
                    int count = ElementFilter.GetVisibleElementCount(CurrentBaseFilterID, CurrentFilterIDs, FreeModelData, Caching.ProjectCache.Instance.Bim.Site.ElementIDProperty, filterDescriptors);
                    if (cancellationToken.IsCancellationRequested) return;
                    // One element gives "1 element"; otherwise the number is grouped by the
                    // current culture, e.g. 12345 gives "12,345 elements" under an English culture
                    // and 0 gives "0 elements".
                    VisibleElementCount = count == 1 ? L.T("1 element") : string.Format(L.T("{0} elements"), count.ToString("N0", CultureInfo.CurrentCulture));
                }
                catch (Exception)
                {
                    // A failure leaves the count empty and flags failed preparation.
                    FailedDataPreparation = true;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Clears filters.
        /// </summary>
        public async Task<bool> ClearFilters(bool showWorkPackageNode)
        {
            // When there is nothing to clear, no sheet is shown and false is returned.
            if (!CurrentFilterIDs.Any() && CurrentBaseFilterID == 0 && !PropertyFilters.Any()) { return false; }

            var properties = L.T("Properties");
            var workPackages = L.T("Work packages");
            var all = L.T("All");

            var buttons = new List<string>() { properties };
            if (showWorkPackageNode) { buttons.Add(workPackages); }
            buttons.Add(all);

            // Cancel or dismissing the sheet matches none of the buttons, so nothing is cleared,
            // but visibility still refreshes and true is returned.
            string response = await CalbedexUtil.GetCurrentPage().DisplayActionSheetFixed(L.T("Clear filters"), L.T("Cancel"), null, buttons.ToArray());

            if (response == properties || response == all)
            {
                PropertyFilters.Clear();
                DispatchPropertyFiltersChanged(false);
            }

            // Offered only when showWorkPackageNode is set; it clears the filter IDs but keeps the
            // base ID and the property filters.
            if (response == workPackages)
            {
                CurrentFilterIDs.Clear(); // But do not apply
                WorkPackageFiltersCleared?.Invoke(null, EventArgs.Empty);
            }

            // "All" has already cleared the property filters above; here both ID settings are
            // reset.
            if (response == all)
            {
                CurrentBaseFilterID = 0;
                CurrentFilterIDs.Clear(); // But do not apply
                AllFiltersCleared?.Invoke(null, EventArgs.Empty);
            }

            UpdateVisibility();
            return true;
        }

        /// <summary>
        /// The result holds this instance's own lists, not copies, so later changes here show
        /// through it.
        /// </summary>
        public Filter3DResult GetFilter3DResult()
        {
            return new Filter3DResult()
            {
                BaseFilterID = CurrentBaseFilterID,
                FilterIDs = CurrentFilterIDs,
                PropertyFilters = PropertyFilters
            };
        }

        /// <summary>
        /// Only the first group with Type 4 is used, and its children are given that type in place;
        /// lists without such a group come back unchanged.
        /// </summary>
        static List<ElementFilterGroup> FixMissingFilterType(List<ElementFilterGroup> filters)
        {
            filters.FirstOrDefault(f => f.Type == 4)?.Children.ForEach(c => c.Type = 4);

            return filters;
        }

        internal enum FilterViewMode
        {
            Filter,
            Property,
            PropertySearch,
            HiddenElements
        }
    }

    /// <summary>
    /// For suggestions, Value equals the shown Name; for the add item, Value holds the raw query
    /// and Name holds the prompt text.
    /// </summary>
    public class Filter3DListItem : ListItem
    {
        public string Value { get; set; }
        public bool IsSearchNowItem { get; set; }
    }

    /// <summary>
    /// Built by GetFilter3DResult to hand the chosen base filter, filter IDs and property filters
    /// to the caller.
    /// </summary>
    public class Filter3DResult
    {
        public int BaseFilterID { get; set; }
        public List<int> FilterIDs { get; set; }
        public List<Property3DFilter> PropertyFilters { get; set; }
    }
}
