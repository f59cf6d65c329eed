using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    /// <summary>
    /// One filter value on a field setting.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class FieldFilter
    {
        public FilterOperatorTypeEnum OperatorType { get; set; }

        /// <summary>
        /// If FilterMode is operator, the interval equals a date filter that says "equal" and "today"
        /// </summary>
        public FilterModeEnum FilterMode { get; set; }

        /// <summary>
        /// Value is what the filter matches on; DisplayValue is only shown to the user.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// E.g. if the value itself should be "User" because the ViewAttribute is 'CreatedBySiteuserID/ModifiedBySiteuserID/AssignedToSiteUserID', but the displayvalue should be
        /// 'FirstName LastName', as we are already filtering on ID, so longer technically have to know the ID besides the view
        /// </summary>
        public string DisplayValue { get; set; }

        /// <summary>
        /// In the Model itself, this setting doesn´t mean anything, but the UI has a huge tendency to utilize it.
        /// Affects the FieldSetting.FilterOperator property, as well as the Filter Logical UI Functionality
        /// v2.11.5.7
        /// </summary>
        public bool IsRangeOperator { get; set; }
    }
}
