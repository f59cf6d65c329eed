/*
 * Holds criteria for captures: one Type and an optional Types list, lists of zone, room, building,
 * drawing, level and element IDs, path and group IDs, a flag for paths, and a date range.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class Captures
    {
        public CaptureTypeEnum Type { get; set; }

        [DataMember(IsRequired = false)]
        public List<CaptureTypeEnum> Types { get; set; }

        public List<string> ZoneNames { get; set; }

        public List<string> RoomNames { get; set; }

        public List<int> BuildingBaseIDs { get; set; }

        public List<int> DrawingIDs { get; set; }

        public List<string> DrawingExternalIDs { get; set; }

        public List<string> LevelExternalIDs { get; set; }

        public List<string> BimElementUniqueIDs { get; set; }

        public int? CapturePathID { get; set; }

        [DataMember(IsRequired = false)]
        public bool GetCapturePaths { get; set; }

        public int? CaptureGroupID { get; set; }

        /// <summary>
        /// StartDate and EndDate are each nullable, and nothing here checks that StartDate comes
        /// before EndDate.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
