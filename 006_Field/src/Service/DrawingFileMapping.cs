namespace Field.Service
{
    // v2.10.92.0 Used when converting the 2D Field checklists to the checklist types of AN
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DrawingFileMapping
    {
        /// <summary>
        /// Maps a drawing to its area file and a specific revision.
        /// </summary>
        public int DrawingID { get; set; }

        // fileID
        public int AreaFileID { get; set; }

        // FileRevisionID
        public int AreaFileRevisionID { get; set; }
    }
}
