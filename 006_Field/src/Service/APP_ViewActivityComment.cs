/*
 * Describes one comment: its ID, type, text, author name, time, whether it is the own comment,
 * attached files and roadblock links.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ViewActivityComment
    {
        public int ID { get; set; }

        public APP_ActivityCommentTypeEnum Type { get; set; }

        public string Content { get; set; }

        public string Username { get; set; }

        public DateTime CreatedTime { get; set; }

        public bool IsOwnComment { get; set; }

        public List<APP_ActivityFile> Files { get; set; }

        /// <summary>
        /// Both roadblock IDs are nullable and independent, and RoadblockIsActive defaults to false
        /// when neither is set.
        /// </summary>
        public int? RoadblockId { get; set; }

        public int? ProjectRoadblockId { get; set; }

        public bool RoadblockIsActive { get; set; }
    }
}
