/*
 * Stores extent data for control plan items as one SQLite row per item ID. The Load methods fetch
 * fresh data from the field service and write it locally, while the Get methods read only what is
 * already stored. Plan-level calls first expand a plan into its item IDs through the control plan
 * configuration cache, which waits until that cache is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Utilities;
using Field.Service;
using Field.Utilities;

namespace Field.Caching
{
	public class ControlPlanItemExtentsCache : FieldCacheBase
	{
		private class ControlPlanItemExtentsEntry : CacheEntry<APP_ControlPlanItemExtentData>
		{
			public int ControlPlanItemID { get; set; }
		}

		public ControlPlanItemExtentsCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
		{
			CreateTableLocked<ControlPlanItemExtentsEntry>();
		}

		public async Task<List<APP_ControlPlanItemExtentData>> LoadExtentDataForControlPlan(int controlPlanID)
		{			
			var controlPlanIDs = (await ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanAsync(controlPlanID)).GetAllItemIDs();
			// A plan with no items returns null rather than an empty list, and the service is not
			// called.
			if (!controlPlanIDs.Any())
				return null;
			
			var extentsData = (await GetFieldService().GetControlPlanItemExtentDataAsync(controlPlanIDs)).Value;

			// Each item's save is started here without being awaited, so the rows may still be
			// being written when the list is returned.
			SaveExtentsData(extentsData);
			return extentsData;
		}

		public async Task<List<APP_ControlPlanItemExtentData>> GetExtentDataForControlPlan(int controlPlanID)
		{
			var controlPlanIDs = (await ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanAsync(controlPlanID)).GetAllItemIDs();

			var extentsData = await GetExtentDataEntries(controlPlanIDs);

			return extentsData;
		}

		public async Task<APP_ControlPlanItemExtentData> LoadExtentDataForControlPlanItem(int controlPlanItemID)
		{
			var extentsData = (await GetFieldService().GetControlPlanItemExtentDataAsync(controlPlanItemID.LYield())).Value;
			var extentData = extentsData.FirstOrDefault();

			// When the service returns nothing for the item, any earlier stored row stays in place
			// and null is returned.
			if (extentData != null)
			{
				await SaveExtentData(extentData);
			}

			return extentData;
		}

		public Task<APP_ControlPlanItemExtentData> GetExtentDataForControlPlanItem(int controlPlanItemID)
		{
			return GetExtentDataEntry(controlPlanItemID);
		}

		private Task SaveExtentData(APP_ControlPlanItemExtentData extentData)
		{
			// Deleting and inserting in one callback means a repeated save replaces the item's row
			// instead of adding another.
			return Database.ExecuteAsync(db => 
			{
				//Delete previous
				db.Table<ControlPlanItemExtentsEntry>().Delete((extentEntry) => extentEntry.ControlPlanItemID == extentData.ControlPlanItemID);
				//Save new
				db.Insert(new ControlPlanItemExtentsEntry() { ControlPlanItemID = extentData.ControlPlanItemID, Data = extentData });
			});
		}

		private void SaveExtentsData(List<APP_ControlPlanItemExtentData> extentsData)
		{
			foreach (var extent in extentsData)
			{
				SaveExtentData(extent);
			}
		}

		private Task<APP_ControlPlanItemExtentData> GetExtentDataEntry(int controlPlanItemID)
		{
			return Database.ExecuteAsync(db => 
			{
				return db.Table<ControlPlanItemExtentsEntry>().FirstOrDefault(entry => entry.ControlPlanItemID == controlPlanItemID)?.Data;
			});
		}

		private Task<List<APP_ControlPlanItemExtentData>> GetExtentDataEntries(List<int> controlPlanItemIDs)
		{
			return Database.ExecuteAsync(db => 
			{
				// IDs with no stored row are skipped, so the result can be shorter than the input
				// and does not follow the order of the IDs.
				var entries = db.Table<ControlPlanItemExtentsEntry>().Where(extent => controlPlanItemIDs.Contains(extent.ControlPlanItemID)).ToList();
				return entries?.Select(entry => entry.Data).ToList();
			});
		}

		public override void Clear()
		{
			// Removes the rows of every project. This class holds no in-memory state that would
			// also need resetting.
			Database.Execute(db => db.Table<ControlPlanItemExtentsEntry>().Delete((x) => true));
		}
	}
}
