/*
 * Filters compact capture items by a list of capture types combined with the base class's zone
 * test, and capture actions by type alone. AddType skips types already present, RemoveType drops
 * them, and Clone copies both the type list and the zones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.ViewModels;
using Field.Caching.Synchronization;
using Field.Service;

namespace Field.Models
{
    public class CaptureFilter : RegistrationFilterBase, IItemFilter<APP_CaptureCompactItem>
    {
        public List<CaptureTypeEnum> CapturePhotoTypes { get; set; }
        /// <summary>
        /// True when exactly one capture type is selected.
        /// </summary>
        public bool IsSingleTypeSelection => CapturePhotoTypes.Count == 1;

        public CaptureFilter(List<CaptureTypeEnum> capturePhotoTypes)
        {
            CapturePhotoTypes = capturePhotoTypes;
        }
        public CaptureFilter(CaptureTypeEnum type)
        {
            CapturePhotoTypes = new[] { type }.ToList();
        }

        #region IItemFilter Implementation
        /// <summary>
        /// The type list and Zones are copied, so adding or removing types on the clone leaves
        /// this filter alone.
        /// </summary>
        public IItemFilter<APP_CaptureCompactItem> Clone()
        {
            var filter = new CaptureFilter(CapturePhotoTypes?.ToList())
            {
                Zones = Zones?.ToList()
            };
            return filter;
        }
        #endregion

        #region Public methods
        public void AddType(CaptureTypeEnum type)
        {
            // Skipping present types means the list gains no duplicates through this method.
            if (!Contains(type)) CapturePhotoTypes.Add(type);
        }
        public void RemoveType(CaptureTypeEnum type)
        {
            CapturePhotoTypes.Remove(type);
        }
        public bool Contains(CaptureTypeEnum type)
        {
            return CapturePhotoTypes.Contains(type);
        }

        public bool IncludeItem(APP_CaptureCompactItem item)
        {
            // An item must match a selected type and also pass the base class zone test on its
            // location.
            return Contains(item.Type) && HasZone(item.Location);
        }

        /// <summary>
        /// Only the type is checked for actions; no zone test applies.
        /// </summary>
        public bool IncludeItem(CaptureAction item)
        {
            return Contains(item.Type);
        }

        public bool IsFiltering(bool excludeFolder = false)
        {
            return base.IsFiltering();
        }
        #endregion
    }
}
