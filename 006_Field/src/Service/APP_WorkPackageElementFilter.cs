/*
 * Names one filter set by ID and holds two lists, grouped activity filters and plain element
 * filters, both null until assigned.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_WorkPackageElementFilter
    {
        public int ID { get; set; }
        
        public string Name { get; set; }

        public List<APP_GroupedElementFilter> ActivityFilters { get; set; }

        public List<APP_ElementFilter> Filters { get; set; }
    }
}
