/*
 * Turns task folders and checklist folders into titled groups of display items, each with a name
 * and value text. Each FolderItem keeps the source folder it was built from; the task constructor
 * leaves ID at zero and ChecklistFolder null.
 */
using System.Collections.Generic;

namespace Field.Utilities
{
    public class FolderGroup : List<FolderItem>
    {
        public string Title = "";
    }
    public class FolderItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public Service.APP_TaskFolder TaskFolder { get; set; }
        public Service.APP_TaskFolderTypeEnum TaskFolderType { get; set; }
        public Service.APP_ChecklistFolder ChecklistFolder { get; set; }
        public int Count { get; set; }
        public int ID { get; set; }
        public FolderItem(Service.APP_TaskFolder t)
        {
            Name = t.Name;
            // A task folder shows only its count, e.g. a folder with count 7 shows "7".
            Value = t.Count.ToString();
            TaskFolderType = t.FolderType;
            TaskFolder = t;
            Count = t.Count;
        }
        public FolderItem(Service.APP_ChecklistFolder c)
        {
            Name = c.Name;
            // A checklist folder shows completed over total, e.g. 3 completed of 5 gives "3/5".
            Value = c.Completed.ToString() + "/" + c.Count.ToString();
            Count = c.Count;
            // A missing checklist type ID becomes 0.
            ID = c.ChecklistTypeID.GetValueOrDefault();
            ChecklistFolder = c;
            // An empty checklist folder keeps its plain name; one with count 5 gets " (5)"
            // appended.
            if (c.Count > 0)
            {
                Name += " (" + c.Count.ToString() + ")";
            }
        }
    }
}
