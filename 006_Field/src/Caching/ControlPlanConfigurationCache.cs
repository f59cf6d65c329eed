/*
 * Keeps a project's control plan configuration in memory, either fetched from the slow field
 * service or read back from a per-project SQLite row. It indexes that configuration with four
 * dictionaries that lead from an item ID up to its group, type and plan. Both load paths swap in
 * the new list and then rebuild the indexes, and if the rebuild throws, the old list is put back.
 * Lookups return nulls until something has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Utilities;
using Common.Caching;
using Field.Service;

namespace Field.Caching
{
	internal class ControlPlanConfigurationCache : FieldAsyncProgramCacheBase
	{
		/// <summary>
		/// Plans as last loaded, or null before a successful load and after Reset. The lookup
		/// methods treat null as an empty configuration.
		/// </summary>
		public List<APP_ControlPlan> ControlPlans;

		private Dictionary<int, APP_ControlPlanItem> ItemIDToItemDictionary { get; set; }
		private Dictionary<APP_ControlPlanItem, APP_ControlPlanGroup> ItemToGroupDictionary { get; set; }
		private Dictionary<APP_ControlPlanGroup, APP_ControlPlanType> GroupToTypeDictionary { get; set; }
		private Dictionary<APP_ControlPlanType, APP_ControlPlan> TypeToPlanDictionary { get; set; }

		public ControlPlanConfigurationCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database){
			CreateTableLocked<ControlPlanConfigEntry>();
		}

		protected override async Task LoadRemoteData()
		{
			var loadedControlPlans = (await GetFieldSlowService().GetControlPlanConfigurationAsync()).Value.ControlPlans;
			// Kept so that a failed rebuild leaves the cache on the old plans. The old indexes
			// stay untouched because SetupDictionaries assigns them only at its end.
			var previousControlPlans = ControlPlans;
			ControlPlans = loadedControlPlans;
			try
			{
				SetupDictionaries();
			}
			catch (Exception)
			{
				ControlPlans = previousControlPlans;
				throw;
			}
		}

		public APP_ControlPlan GetControlPlan(int id)
		{
			return ControlPlans?.FirstOrDefault(plan => plan.ID == id);
		}

		public async Task<APP_ControlPlan> GetControlPlanAsync(int id)
		{
			await IsCacheDataReady();
			return GetControlPlan(id);
		}

		public List<APP_ControlPlan> GetActiveControlPlans(ControlPlanTypeEnum type)
		{
			return ControlPlans?.Where(plan => plan.PlanType == type && plan.IsActive).ToList() ?? new List<APP_ControlPlan>();
		}

		public async Task<APP_ControlPlanType> GetControlPlanTypeAsync(int controlPlanID, string type)
		{
			var controlPlan = await GetControlPlanAsync(controlPlanID);
			return controlPlan?.Types?.FirstOrDefault(t => t.Name == type);
		}

		public APP_ControlPlan GetControlPlanFromItemID(int controlPlanItemID)
		{
			return GetControlPlanInformation(controlPlanItemID).plan;
		}

		public APP_ControlPlanItem GetControlPlanItemFromItemID(int controlPlanItemID)
		{
			if (ItemIDToItemDictionary == null)
				return GetControlPlanInformationFromItem(controlPlanItemID).item;

			return ItemIDToItemDictionary.TryGetValue(controlPlanItemID, out var item) ? item : null;
		}

		public (APP_ControlPlan plan, APP_ControlPlanType type, APP_ControlPlanGroup group, APP_ControlPlanItem item) GetControlPlanInformationFromItem(int controlPlanItemID)
		{
			return GetControlPlanInformation(controlPlanItemID);
		}

		public (APP_ControlPlan plan, APP_ControlPlanType type) GetControlPlanInformationFromItemIDs(List<int> controlPlanItemIDs)
		{
			// Only the first ID is looked up, so all the IDs are taken to share one plan and type.
			// An empty list makes First throw InvalidOperationException.
			var information = GetControlPlanInformation(controlPlanItemIDs.First());
			return (plan: information.plan, type: information.type);
		}

		private (APP_ControlPlan plan, APP_ControlPlanType type, APP_ControlPlanGroup group, APP_ControlPlanItem item) GetControlPlanInformation(int controlPlanItemID)
		{
			if (ControlPlans == null)
				return (null, null, null, null);

			// Each step must succeed. An unknown item ID or any broken link gives all four nulls
			// rather than a partial answer.
			if (ItemIDToItemDictionary.TryGetValue(controlPlanItemID, out var item) && 
				ItemToGroupDictionary.TryGetValue(item, out var group) && 
				GroupToTypeDictionary.TryGetValue(group, out var type) && 
				TypeToPlanDictionary.TryGetValue(type, out var plan))
			{
				return (plan, type, group, item);
			}

			return (null, null, null, null);
		}

		protected override Task SaveToCache()
		{
			// Replaces this project's single row by deleting and then inserting inside one
			// database callback. Any exception is swallowed, so a failed save still leaves the
			// in-memory data in use.
			return Database.ExecuteAsync(db => 
			{
				try
				{
					db.Table<ControlPlanConfigEntry>().Delete((x) => x.ProjectID == ProjectID);
					db.Insert(new ControlPlanConfigEntry() { Data = new ControlPlanConfigData { ControlPlans = ControlPlans }, ProjectID = ProjectID });
				}
				catch (Exception) { }
			});
		}
		
		public override void Reset() 
		{
			base.Reset();
			ControlPlans = null;
			ItemIDToItemDictionary = null;
			ItemToGroupDictionary = null;
			GroupToTypeDictionary = null;
			TypeToPlanDictionary = null;
		}

		public override void Clear() 
		{
			// Deletes the rows of every project, not just this one, and then drops the in-memory
			// state.
			Database.Execute(db => db.Table<ControlPlanConfigEntry>().Delete((x) => true));
			Reset();
		}


		protected override async Task<bool> LoadFromCache()
		{
			var cacheEntry = await GetEntry();
			if (cacheEntry != null)
			{
				var previousControlPlans = ControlPlans;
				try
				{
					// A row whose Data is null throws here and is reported like a rebuild failure,
					// and the method then returns false.
					ControlPlans = cacheEntry.Data.ControlPlans;
					SetupDictionaries();
					return true;
				}
				catch (Exception ex)
				{
					ControlPlans = previousControlPlans;
					Common.Utilities.CrashReporting.ReportError(ex);
				}
			}
			return false;
		}

		private async Task<ControlPlanConfigEntry> GetEntry()
		{
			return await Database.ExecuteAsync(db => 
			{
				return db.Table<ControlPlanConfigEntry>().FirstOrDefault(x => x.ProjectID == this.ProjectID);
			});
		}

		/// <summary>
		/// Builds fresh dictionaries locally and publishes them only after the whole walk finishes,
		/// so a throw leaves the previous indexes in place. Dictionary.Add throws on a repeated
		/// key, so the whole load fails when an item ID appears twice across plans or when the same
		/// item, group or type is reached twice.
		/// </summary>
		private void SetupDictionaries()
		{
			var itemIDToItemDictionary = new Dictionary<int, APP_ControlPlanItem>();
			var itemToGroupDictionary = new Dictionary<APP_ControlPlanItem, APP_ControlPlanGroup>();
			var groupToTypeDictionary = new Dictionary<APP_ControlPlanGroup, APP_ControlPlanType>();
			var typeToPlanDictionary = new Dictionary<APP_ControlPlanType, APP_ControlPlan>();

			foreach (var controlPlan in ControlPlans)
			{
				foreach (var type in controlPlan.Types)
				{
					typeToPlanDictionary.Add(type, controlPlan);

					foreach (var group in type.Groups)
					{
						groupToTypeDictionary.Add(group, type);

						foreach (var item in group.Items)
						{
							itemIDToItemDictionary.Add(item.ID, item);
							itemToGroupDictionary.Add(item, group);
						}
					}
				}
			}

			ItemIDToItemDictionary = itemIDToItemDictionary;
			ItemToGroupDictionary = itemToGroupDictionary;
			GroupToTypeDictionary = groupToTypeDictionary;
			TypeToPlanDictionary = typeToPlanDictionary;
		}
	}
	
	internal class ControlPlanConfigData
	{
		public List<APP_ControlPlan> ControlPlans { get; set; }
	}

	internal class ControlPlanConfigEntry : CacheEntry<ControlPlanConfigData>
	{
		public int ProjectID { get; set; }
	}
}
