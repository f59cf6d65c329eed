/*
 * Keeps one dashboard card in a single-row SQLite table of entry type E, for subclasses that fix T
 * and E. SaveToCache empties the table and stores the current CardData. LoadFromCache reads the
 * first row back into CardData. Reset drops the in-memory card, and Clear also deletes the stored
 * row.
 */
using Common.Caching;
using Common.Extensions;
using Field.Service;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{
    /// <summary>
    ///     Cache for a single dashboard card.
    /// </summary>
    /// <typeparam name="T">APP_DashboardPlannedCard or APP_DashboardInboxCard</typeparam>
    /// <typeparam name="E">Cache entry type used to store the card.</typeparam>
    public abstract class DashboardCardCache<T, E> : FieldAsyncProgramCacheBase
        where T: new()
        where E : CacheEntry<T>, new()
    {
        public T CardData { get; set; }

        protected DashboardCardCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<E>();
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db =>
            {
                // Deleting all rows first keeps the table at one row, so LoadFromCache's
                // FirstOrDefault gets the latest saved card.
                db.DeleteAll<E>();
                var entry = new E();
                entry.Data = CardData;
                db.Insert(entry);
            });
        }

        public override void Clear()
        {
            Database.Execute(db =>
            {
                return db.Table<E>().Delete(x => true);
            });

            Reset();
        }

        protected override Task<bool> LoadFromCache()
        {
            return Database.ExecuteAsync(db =>
            {
                var entry = db?.Table<E>().FirstOrDefault();
                // With no stored row, CardData becomes default(T) and the method reports false.
                CardData = entry != null ? entry.Data : default(T);
                return CardData != null;
            });
        }

        public override void Reset()
        {
            base.Reset();
            CardData = default(T);
        }
    }

    /// <summary>
    /// Entry type for the inbox card, giving it its own table.
    /// </summary>
    internal class InboxEntry : CacheEntry<APP_DashboardInboxCard>
    {
        public InboxEntry()
        {
        }
    }
}
