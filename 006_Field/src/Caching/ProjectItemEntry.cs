/*
 * SQLite row holding one cached project item, keyed by project and sold unit IDs.
 */
using Common.Caching;
using Field.Service;
using SQLite;

namespace Field.Caching
{

    public class ProjectItemEntry : CacheEntry<ProjectItem>
    {
        public int ProjectID { get; set; }
        public int SoldUnitID { get; set; }
    }
    
}
