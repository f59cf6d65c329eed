/*
 * Shows a popup that lists property groups for a BIM selection, an element, a room, a given
 * property list or GIS attributes, and lets the user copy a value, open it as a URL or toggle a 3D
 * property filter on it. Each constructor builds an ElementInfoViewModel, binds it and subscribes
 * to its InfoChanged event. When that event fires, the list is rebuilt through SetListItems, which
 * calls GetListItems. Filter toggles add to or remove from the list passed in as propertyFilters
 * and set HasChangedFilters. Filtering is offered only when that list is not null, the view model
 * has no element property info, and the key has a non-blank Lucene value.
 */
namespace Field.Views.Popups;

using System;
using System.Collections.Generic;
using System.Linq;
using Common.BimEngine;
using Common.Controls;
using Common.Controls.Form;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Models;
using Field.Service;
using Field.ViewModels.Popups;
using Xamarin.Forms;

internal class ElementInfoPage : TablePopupPage {
    private readonly ElementInfoViewModel ViewModel;
    /// <summary>
    /// Null disables filtering. The room and GIS constructors never set it, so those pages show no
    /// filter accessories or filter option.
    /// </summary>
    private readonly List<Property3DFilter> PropertyFilters;

    /// <summary>
    /// Becomes true after the first toggle and stays true, even if a later toggle restores the
    /// original filters.
    /// </summary>
    public bool HasChangedFilters { get; private set; }

    public ElementInfoPage(ElementInfoType elementInfoType, BimSelection selection, string elementsDirName = null, List<Property3DFilter> propertyFilters = null) {
        this.ViewModel = new ElementInfoViewModel(elementInfoType, selection, elementsDirName);
        this.ViewModel.InfoChanged += this.ViewModel_InfoChanged;
        this.BindingContext = this.ViewModel;
        this.PropertyFilters = propertyFilters;

        this.AddCloseButton("OK", true);
    }

    /// <param name="elementID"> ID for element if belongs to a element else set to null </param>
    public ElementInfoPage(List<APP_PropertyGroup> properties, int? elementID = null, string elementsDirName = null, List<Property3DFilter> propertyFilters = null) {
        this.ViewModel = new ElementInfoViewModel(properties, elementID, elementsDirName);
        this.ViewModel.InfoChanged += this.ViewModel_InfoChanged;
        this.BindingContext = this.ViewModel;
        this.PropertyFilters = propertyFilters;

        this.AddCloseButton("OK", true);
    }

    public ElementInfoPage(int elementID, string elementsDirName, List<Property3DFilter> propertyFilters) {
        this.ViewModel = new ElementInfoViewModel(elementID, elementsDirName);
        this.ViewModel.InfoChanged += this.ViewModel_InfoChanged;
        this.BindingContext = this.ViewModel;
        this.PropertyFilters = propertyFilters;

        this.AddCloseButton("OK", true);
    }

    public ElementInfoPage(string roomExternalID, int buildingBaseID) {
        this.ViewModel = new ElementInfoViewModel(roomExternalID, buildingBaseID);
        this.ViewModel.InfoChanged += this.ViewModel_InfoChanged;
        this.BindingContext = this.ViewModel;

        this.AddCloseButton("OK", true);
    }

    public ElementInfoPage(List<Calbedex.GIS.Models.GisAttribute> gisAttributes) {
        this.ViewModel = new ElementInfoViewModel(gisAttributes);
        this.ViewModel.InfoChanged += this.ViewModel_InfoChanged;
        this.BindingContext = this.ViewModel;

        this.AddCloseButton("OK", true);
    }

    /// <summary>
    /// The handler removes itself, so only the first InfoChanged rebuilds the list and later ones
    /// are ignored.
    /// </summary>
    private void ViewModel_InfoChanged(object sender, EventArgs e) {
        this.ViewModel.InfoChanged -= this.ViewModel_InfoChanged;
        this.SetListItems();
    }

    protected override List<FormSection> GetListItems() {
        List<FormSection> formSections = new();

        // A null PropertyGroups yields an empty section list instead of failing.
        foreach (var propertyGroup in this.ViewModel.PropertyGroups ?? new List<ElementInfoViewModel.PropertyGroup>()) {
            var children = propertyGroup.Properties.Select(x => {
                var entry = new NavigateFormEntry(x.Key, x.Value) {
                    Orientation = Device.Idiom == TargetIdiom.Tablet ? NavigateFormEntry.CellOrientation.Horizontal : NavigateFormEntry.CellOrientation.Vertical
                };
                ((FormEntry<string>)entry).CellAccessory = this.PropertyFilterToAccessoryType(x);
                // A tap opens the option sheet, while a tap on the accessory toggles the filter
                // directly.
                entry.Clicked = () => this.Entry_Clicked(entry, x);
                entry.DetailClicked = () => this.Entry_FilterClicked(entry, x);
                return entry;
            });

            formSections.Add(new FormSection() {
                Title = propertyGroup.Name,
                Children = children.ToList<FormEntry>()
            });
        }

        return formSections;
    }

    /// <summary>
    /// Returns None when filtering is unavailable or the Lucene value is blank. Otherwise it
    /// returns a closed chevron when no equal filter is in the list and an open chevron when one
    /// is.
    /// </summary>
    private AccessoryType PropertyFilterToAccessoryType(KeyValuePair<string, string> kv) {
        if (this.PropertyFilters == null || this.ViewModel.HasElementPropertyInfo) {
            return AccessoryType.None;
        }

        string value = this.ViewModel.GetLuceneElementValue(kv.Key);

        if (string.IsNullOrWhiteSpace(value)) {
            return AccessoryType.None;
        }

        // The filter is built from the Lucene value for the key, not the displayed value, so the
        // two may differ.
        Property3DFilter propertyFilter = Property3DFilter.From(kv.Key, value.LYield());

        if (!this.PropertyFilters.Contains(propertyFilter)) {
            return AccessoryType.RsChevronClosed;
        }

        return AccessoryType.RsChevronOpen;
    }

    private void Entry_Clicked(NavigateFormEntry entry, KeyValuePair<string, string> kv) {
        this.ShowInfoOptions(entry, kv);
    }

    /// <summary>
    /// Removes the filter if an equal one is present, otherwise adds it. The accessory is then set
    /// to the opposite of its previous state, matching PropertyFilterToAccessoryType.
    /// </summary>
    private void Entry_FilterClicked(NavigateFormEntry entry, KeyValuePair<string, string> kv) {
        (bool containsFilter, Property3DFilter propertyFilter) = this.ContainsFilter(kv.Key);

        if (containsFilter) {
            this.PropertyFilters.Remove(propertyFilter);
        } else {
            this.PropertyFilters.Add(propertyFilter);
        }

        ((FormEntry<string>)entry).CellAccessory = containsFilter ? AccessoryType.RsChevronClosed : AccessoryType.RsChevronOpen;
        AppUtils.PerformHapticFeedback(HapticFeedbackLevel.Low);
        this.HasChangedFilters = true;
    }

    private async void ShowInfoOptions(NavigateFormEntry entry, KeyValuePair<string, string> kv) {
        var key = kv.Key;
        var value = kv.Value;
        var copyText = new ActionSheetItem(L.T("Copy text"), "Copy.png");
        var openUrlText = new ActionSheetItem(L.T("Open in browser"), "OpenInBrowser.png");
        // The label is chosen once, before the sheet opens, from the current filter state.
        var filterText = new ActionSheetItem(this.ContainsFilter(key).containsFilter ? L.T("Remove filter") : L.T("Filter"), "Filter.png");
        var actionItems = new List<ActionSheetItem> { copyText };

        // Uses the same conditions as PropertyFilterToAccessoryType, so the Filter option appears
        // exactly when the chevron does.
        if (this.PropertyFilters != null && !this.ViewModel.HasElementPropertyInfo && !string.IsNullOrWhiteSpace(this.ViewModel.GetLuceneElementValue(kv.Key))) {
            actionItems.Add(filterText);
        }

        var urlValue = value.StartsWith("www.") ? $"https://{value}" : value;

        if (UrlUtilities.IsValidUrl(urlValue)) {
            actionItems.Add(openUrlText);
        }

        // The chosen item is compared by reference. Dismissing the sheet matches none of the
        // items, so nothing happens.
        var result = await ActionSheet.Show(actionItems, key, description: value);

        if (result == copyText) {
            // The key and value are copied together, separated by a tab.
            DependencyServiceFactory.AppUtils.CopyToClipboard($"{key}\t{value}");
        } else if (result == openUrlText) {
            Device.OpenUri(new Uri(urlValue));
        } else if (result == filterText) {
            this.Entry_FilterClicked(entry, kv);
        }
    }

    /// <summary>
    /// Returns (false, null) when filtering is unavailable. Otherwise it also returns the built
    /// filter, so the caller can add or remove that same instance.
    /// </summary>
    private (bool containsFilter, Property3DFilter propertyFilter) ContainsFilter(string key) {
        if (this.PropertyFilters == null || this.ViewModel.HasElementPropertyInfo) {
            return (false, null);
        }

        Property3DFilter propertyFilter = Property3DFilter.From(key, this.ViewModel.GetLuceneElementValue(key).LYield());

        return (this.PropertyFilters.Contains(propertyFilter), propertyFilter);
    }
}
