/*
 * Caches the list of product items for one product type. LoadRemoteData fetches it from the
 * product service, SaveToCache and LoadFromCache copy it to and from a SQLite table, and
 * HasAccessToProject answers from the in-memory list. Rows carry the product type, so caches of
 * different types share the table and each reads, replaces and deletes only its own rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Common.Services;

namespace Common.Caching
{
    /// <summary>
    /// The projects (and apartments) the signed-in user may open, from the product service,
    /// kept for offline use.
    /// </summary>
    public class ProductItemListCache : AsyncProgramCacheBase
    {
        readonly ProductTypeEnum productType;
        readonly string endpoint;

        public List<ProductItem> ProductItems { get; private set; }

        public ProductItemListCache(ExtendedSQLiteConnection database, ProductTypeEnum productType, string endpoint) : base(database)
        {
            this.productType = productType;
            this.endpoint = endpoint;
            CreateTableLocked<ProductItemEntry>();
        }

        /// <summary>
        /// True when the user may open the project with this ID.
        /// </summary>
        public bool HasAccessToProject(string projectID)
        {
            // False when the list was never loaded or has been reset; IDs are compared as exact
            // strings.
            return ProductItems?.Any(x => x.ItemId == projectID) == true;
        }

        protected override async Task LoadRemoteData()
        {
            var response = await new UnifiedProductServiceClient(UserData.Auth, endpoint).GetProductItemsAsync(productType);
            // A null response or null value is stored as an empty list.
            ProductItems = response?.Value ?? new List<ProductItem>();
        }

        protected override Task SaveToCache()
        {
            var items = ProductItems ?? new List<ProductItem>();
            return Database.ExecuteAsync(db =>
            {
                // Deleting and then inserting replaces this type's rows as a whole, so items
                // removed on the server drop out of the cache.
                db.Table<ProductItemEntry>().Delete(x => x.ProductType == (int)productType);
                db.InsertAll(items.Select(x => new ProductItemEntry { ProductType = (int)productType, Data = x }));
            });
        }

        protected override Task<bool> LoadFromCache()
        {
            return Database.ExecuteAsync(db =>
            {
                ProductItems = db.Table<ProductItemEntry>().Where(x => x.ProductType == (int)productType).ToList().Select(x => x.Data).ToList();
                // An empty cached list counts as no cached data.
                return ProductItems.Any();
            });
        }

        public override void Reset()
        {
            base.Reset();
            ProductItems = null;
        }

        public override void Clear()
        {
            Database.Execute(db => db.Table<ProductItemEntry>().Delete(x => x.ProductType == (int)productType));
            // The database rows are deleted first, then Reset clears the in-memory list.
            Reset();
        }

        class ProductItemEntry : CacheEntry<ProductItem>
        {
            public int ProductType { get; set; }
        }
    }
}
