using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Field.Service
{
    /// <summary>
    /// Sort, group, filter and aggregation settings for one view column.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class FieldSetting
    {
        public SortTypeEnum SortType { get; set; }

        /// <summary>
        /// Position of this column among sorted columns.
        /// </summary>
        public int SortOrder { get; set; }

        public bool IsGrouped { get; set; }

        public int GroupInterval { get; set; }

        public FieldSettingDateGroupEnum DateGroupType { get; set; }

        public bool ShowRowsForGroup { get; set; }

        public FilterModeEnum FilterMode { get; set; }

        /// <summary>
        /// Combines the entries of FieldFilters with this boolean operator.
        /// </summary>
        public BooleanOperatorEnum FilterOperator { get; set; }

        /// <summary>
        /// Used for the smart column feature v2.11.01
        /// The PersistenceVersion is 0 by default, so we avoid changing anything for all Projects on the Killswitch.
        /// </summary>
        /// <value>The type of the aggregation.</value>
        [DataMember(IsRequired = false)]
        public AggregationTypeEnum AggregationType { get; set; }

        /// <summary>
        /// May be null when the column has no filters.
        /// </summary>
        public List<FieldFilter> FieldFilters { get; set; }

        /// <summary>
        /// Column this setting applies to.
        /// </summary>
        public ViewAttribute Attribute { get; set; }

        /// <summary>
        /// Under circumstances, we want the MobileDashboards to effectively be "configured" in mobile (because legacy setting this case cannot be applied as multiple filters on one component -> Consolooidation will always cause 1 filter because no "and there is no "and"...
        /// </summary>
        public bool IsUserFilteringDisabled { get; set; }

        /// <summary>
        /// v2.11.20.4+ Used to disable the removal of a filter in mobile. This is useful if we have time switcher filters on a dashboard and filter items and want to prevent these filters could be removed.
        /// </summary>
        public bool IsRemovingDisabled { get; set; }

        /// <summary>
        /// Used to check if the current field setting is a sub filter on the latest aggregation level
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsSubFilterOfLatestAggregation { get; set; }
    }
}
