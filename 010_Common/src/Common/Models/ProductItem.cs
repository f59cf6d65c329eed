namespace Common.Models
{
    /// <summary>
    /// A project (or, with SoldUnitId, an apartment of it) the user may open. The IDs come as
    /// text from the product service.
    /// </summary>
    public class ProductItem
    {
        public string ItemId { get; set; }
        public string SoldUnitId { get; set; }
        public string Name { get; set; }
        public bool HasFreeBim { get; set; }
    }
}
