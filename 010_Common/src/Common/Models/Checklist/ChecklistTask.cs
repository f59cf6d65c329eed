namespace Common.Models.Checklist
{
    /// <summary>
    /// A task created from a checklist item (Key), sent or still in the outbox (TaskGuid).
    /// </summary>
    public class ChecklistTask
    {
        public int TaskID { get; set; }
        public string TaskGuid { get; set; }
        public string Key { get; set; }
        public string IdentificationField { get; set; }
        public int FillColor { get; set; }
        public string Title { get; set; }
        public int ChecklistID { get; set; }
        public int StatusID { get; set; }
        public bool HasAttachments { get; set; }
        public string DynamicInstanceID { get; set; }
    }
}
