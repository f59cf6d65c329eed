/*
 * Carries the extra data a checklist action stores with it: its tasks, the outbox photo previews
 * and the planned item it belongs to.
 */
using System.Collections.Generic;
using Common.Models.Checklist;
using Field.Service;
using System.Runtime.Serialization;

namespace Field.Caching.Synchronization
{
    public class ChecklistAuxiliaryData
    {
        public List<ChecklistTask> ChecklistTasks { get; set; }
        [DataMember(IsRequired = false)]
        public List<ChecklistOutboxPhoto> ChecklistPhotos { get; set; }
        [DataMember(IsRequired = false)]
        public PlannedItem PlannedItem { get; set; }
    }
}
