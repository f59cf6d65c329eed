/*
 * Draft payload that pairs the draft's identity and modification time with its attached file
 * records and a task post. The list and the task are kept as references.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_DraftData
    {
        public int DraftID { get; set; }

        /// <summary>
        /// used to link apart from DraftID
        /// </summary>
        public string DraftGuid { get; set; }
        public DateTime Modified { get; set; }
        /// <summary>
        /// Each entry describes one attached file; the list stays null if nothing assigns it.
        /// </summary>
        public List<APP_DraftFileStoreFileInformation> FileStoreFileData { get; set; }
        public APP_PostTask Task2 { get; set; }
    }
}
