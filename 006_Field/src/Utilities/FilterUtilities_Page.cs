/*
 * Defines the types passed between the filter popups and their callers. FilterPopupPage adds a
 * typed result callback and a Closed action to SelectItemPopupPage, FilterSelectionResult holds
 * the chosen mode and items, and the building and room classes are item payloads.
 */
using BIMProxy;
using Common.Controls;
using Common.ViewModels;
using Common.Views.Popups;
using System;
using System.Collections.Generic;

namespace Field.Utilities {
    public class FilterPopupPage<T> : SelectItemPopupPage {
        /// <summary>
        /// Both fields are public so FilterUtilities can set or read them after construction.
        /// </summary>
        public Action<FilterSelectionResult<T>> Callback;

        public Action Closed;

        public FilterPopupPage(string pageTitle, List<ViewModelSearchable<ListItem>.ItemGroup> items, Configuration configuration = null, Action<FilterSelectionResult<T>> callback = null, Action closed = null) : base(pageTitle, items, configuration) {
            Callback = callback;
            Closed = closed;
        }

        public FilterPopupPage(string pageTitle, List<ListItem> items, Configuration configuration = null, Action<FilterSelectionResult<T>> callback = null, Action closed = null) : base(pageTitle, items, configuration) {
            Callback = callback;
            Closed = closed;
        }
    }

    public class FilterSelectionResult<T> {
        /// <summary>
        /// Results default to ShowSelectedItems; SelectedItems stays null unless items are chosen.
        /// </summary>
        public FilterSelectionType FilterSelectionType = FilterSelectionType.ShowSelectedItems;
        public List<T> SelectedItems;
    }

    public class FilterBuildingItem {
        public ViewBuilding Building {
            get;
            private set;
        }

        public bool IsMap {
            get;
            private set;
        }

        /// <summary>
        /// Because the constructor is private, only Map and From create instances, so a non-map
        /// item always has a Building.
        /// </summary>
        public string Name => IsMap ? Common.Utilities.L.T("Map") : Building.Name;

        private FilterBuildingItem() {

        }

        /// <summary>
        /// Each access returns a new instance, so compare map items by IsMap, not by reference.
        /// </summary>
        public static FilterBuildingItem Map => new FilterBuildingItem() { IsMap = true };

        public static FilterBuildingItem From(ViewBuilding building) {
            // A null building gives null.
            if (building == null)
                return null;
            return new FilterBuildingItem() { Building = building };
        }
    }

    public class FilterRoomItem {
        public BimServer.Shared.Lucene.Model.LuceneRoom Room { get; set; }
        public List<int> LevelIDs { get; set; }
    }
}
