/*
 * Gives a short form of a path: its ID, creation date and capture points. CreationDate is not
 * nullable, so it reads DateTime.MinValue when unset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_SiteWalkCompactItem
    {
        public int ID { get; set; }
        public List<APP_CaptureCompactItem> PathCapturePoints { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
