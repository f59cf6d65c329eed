/*
 * Keeps a short most-recently-used list of task templates in a SQLite table so a new task can be
 * prefilled from one used before. Add turns a task into an entry, then either refreshes the
 * timestamp of a matching row or inserts a new one, and finally trims the table. GetEntries
 * returns rows newest first, and UpdateItem copies a chosen entry back onto a task.
 */
using Common.Caching;
using RalsaRo.Xml;
using Field.Service;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Field.Caching
{
    class LatestTasksCache : FieldCacheBase
    {
        public LatestTasksCache(int projectID, ExtendedSQLiteConnection database)
            : base(projectID, database)
        {
            CreateTableLocked<LatestTasksEntry>();
        }

        public void Add(APP_PostTask task)
        {
            var newTask = LatestTasksEntry.From(task);
            LatestTasksEntry existing = null;
            // A match needs equal title, description, role, inspection plan item and serialized
            // properties; TypeID is not compared, so two tasks that differ only in type share one
            // entry.
            Database.Execute(db => existing = db.Table<LatestTasksEntry>().FirstOrDefault(x => 
              x.Title == newTask.Title &&
              x.Description == newTask.Description &&
              x.ResponsibleRoleID == newTask.ResponsibleRoleID &&
              x.InspectionPlanItemID == newTask.InspectionPlanItemID &&
              x.SerializedProperties == newTask.SerializedProperties));

            if (existing != null)
            {
                UpdateEntry(existing);
            }
            else
            {
                InsertEntry(newTask);
            }

            // Trimming runs after every add, including updates, so the table does not grow past
            // the limit kept in Clean.
            Clean();
        }

        private void InsertEntry(LatestTasksEntry entry)
        {
            Database.Execute(db => db.Insert(entry));
        }

        private void UpdateEntry(LatestTasksEntry existing)
        {
            Database.Execute(db =>
            {
                // The row is deleted and reinserted with a new LastUsed rather than updated in
                // place; Added keeps its first value.
                db.Delete(existing);

                existing.LastUsed = DateTime.Now;
                db.Insert(existing);
            });
        }

        private void Clean()
        {
            Database.Execute(db => 
            {
                // Rows are sorted newest first, so the counter passes max only on the oldest rows;
                // with 12 rows, the 11th and 12th are removed.
                var list = db.Table<LatestTasksEntry>().OrderByDescending(x => x.LastUsed).ToList();

                int n = 0;
                int max = 10;
                foreach (var entry in list)
                {
                    n++;
                    // Rows past the tenth are deleted by matching LastUsed, so any row sharing
                    // that timestamp is removed along with it.
                    if (n > max) 
						db.Table<LatestTasksEntry>().Delete(x => x.LastUsed == entry.LastUsed);
                }
            });
        }

        public void UpdateItem(LatestTasksEntry template, APP_PostTask task) 
        {
            task.TypeID = template.TypeID;
            task.Title = template.Title;
            task.ResponsibleRoleID = template.ResponsibleRoleID;
            task.Description = template.Description;
            task.InspectionPlanItemID = template.InspectionPlanItemID;
            
            // From stores null when a task has no properties; that case, or any whitespace value,
            // yields an empty list instead of calling the deserializer.
            task.Properties = 
                !string.IsNullOrWhiteSpace(template.SerializedProperties) ? 
                    new Serializer().Deserialize<LatestTasksEntryProperties>(template.SerializedProperties).Properties :
                    new List<PropertyValue>();
        }

        public override void Clear()
        {
            Database.Execute(db => db.Table<LatestTasksEntry>().Delete(x => true));
        }

        public List<LatestTasksEntry> GetEntries()
        {
            return Database.Execute(db => db.Table<LatestTasksEntry>().OrderByDescending(x => x.LastUsed).ToList());
        }

    }

    public class LatestTasksEntry : CacheEntry<APP_PostTask>
    {
        public DateTimeOffset Added { get; set; }

        public DateTimeOffset LastUsed { get; set; }

        public int TypeID { get; set; }

        public string Title { get; set; }

        public int ResponsibleRoleID { get; set; }

        public string Description { get; set; }

        public int InspectionPlanItemID { get; set; }

        public string SerializedProperties { get; set; }

        /// <summary>
        /// Added and LastUsed both start at the current local time.
        /// </summary>
        public static LatestTasksEntry From(APP_PostTask task)
        {
            return new LatestTasksEntry()
            {
                Added = DateTime.Now,
                LastUsed = DateTime.Now,
                TypeID = task.TypeID,
                Title = task.Title,
                ResponsibleRoleID = task.ResponsibleRoleID,
                Description = task.Description,
                InspectionPlanItemID = task.InspectionPlanItemID,

                SerializedProperties = task.Properties.Any() ? 
                    new Serializer().SerializeToString(new LatestTasksEntryProperties()
                    {
                        Properties = task.Properties
                    }) : null,
            };
        }
    }

    public class LatestTasksEntryProperties
    {
        public List<PropertyValue> Properties { get; set;  }
    }

}
