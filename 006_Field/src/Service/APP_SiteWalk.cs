/*
 * Names one path by PathID and holds its points in Path2, a list of APP_SiteWalkPoint.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_SiteWalk
    {
        public int PathID { get; set; }

        public string Name { get; set; }

        public List<APP_SiteWalkPoint> Path2 { get; set; }
    }
}
