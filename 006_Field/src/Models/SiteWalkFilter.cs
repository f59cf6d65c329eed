/*
 * Filters compact site walk items by an optional creation-date window and reports whether either
 * bound is set.
 */
using System;
using Common.Models;
using Common.ViewModels;
using Field.Service;


namespace Field.Models
{
    public class SiteWalkFilter : RegistrationFilterBase, IItemFilter<APP_SiteWalkCompactItem>
    {
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }

        /// <summary>
        /// The copy carries only the two dates and nothing from the base class.
        /// </summary>
        public IItemFilter<APP_SiteWalkCompactItem> Clone()
        {
            return new SiteWalkFilter()
            {
                FromDate = FromDate,
                ToDate = ToDate
            };
        }

        public SortType GetSortOrder()
        {
            return default(SortType);
        }

        public bool IncludeItem(APP_SiteWalkCompactItem item)
        {
            // Both bounds are exclusive, so with FromDate at noon an item created exactly at noon
            // is left out. A missing bound lets everything through on that side.
            var filtersMatch = (!FromDate.HasValue || (item.CreationDate > FromDate)) &&
                               (!ToDate.HasValue || (item.CreationDate < ToDate));

            return filtersMatch;
        }

        public bool IsFiltering(bool excludeFolder = false)
        {
            return FromDate.HasValue || ToDate.HasValue;
        }
    }
}
