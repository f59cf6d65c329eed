/*
 * Groups comments under one TimeStamp, and nothing here checks that each comment's CreatedTime
 * matches it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ViewActivityComments
    {
        public DateTime TimeStamp { get; set; }

        public List<APP_ViewActivityComment> ActivityComments { get; set; }
    }
}
