namespace Common.Models
{
    /// <summary>
    /// One button of a button group: its ID, text or image, an optional badge (e.g. a count) and
    /// the object it stands for.
    /// </summary>
    public class GroupButtonItem
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public string Image { get; set; }
        public string Badge { get; set; }
        public object DataObject { get; set; }
    }
}
