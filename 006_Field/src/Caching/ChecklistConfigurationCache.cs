/*
 * Holds a project's checklist configuration in memory: work descriptions, hold-point roles and
 * templates. It also stores that configuration as a single SQLite row per project.
 * ServiceTemplates is the raw template list, and UpdateCacheDictionaries rebuilds Templates and
 * both lookup dictionaries from it, so it must run after every change to ServiceTemplates. The
 * remote load takes the whole configuration from the slow service, and LoadTemplatesAsync resolves
 * templates for given checklists. When a template is missing, it fetches it by ID, merges it into
 * the raw list by template ID and saves again. Reset clears every field, and Clear also deletes
 * the stored rows of all projects.
 */
using Common.Caching;
using Common.Utilities;
using Field.Models.Checklist;
using Field.Service;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{
    class ChecklistConfigurationCache : FieldAsyncProgramCacheBase
    {
        /// <summary>
        /// These public fields are assigned without locking and are null until a load succeeds and
        /// after Reset.
        /// </summary>
        public List<ViewWorkDescription> WorkDescriptions;
        public List<ChecklistTemplate> Templates;
        public List<APP_ChecklistHoldPointRole> HoldPointRoles;

        /// <summary>
        /// Templates are merged into this list by ID, so it can hold templates from the full
        /// configuration plus ones fetched individually later.
        /// </summary>
        List<APP_ChecklistTemplate> ServiceTemplates;
        /// <summary>
        /// Built with ToDictionary, so two templates sharing an ID would make the rebuild throw.
        /// </summary>
        Dictionary<int, ChecklistTemplate> TemplatesByID;
        Dictionary<int, List<ChecklistTemplate>> TemplatesByTypeID;

        public ChecklistConfigurationCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<ChecklistConfigEntry>();
        }

        protected async override Task LoadRemoteData()
        {
            var r = await GetFieldSlowService().GetChecklistConfigurationAsync();
            var config = r.Value;
            WorkDescriptions = config.WorkDescriptions;
            HoldPointRoles = config.HoldPointRoles;
            // This merges into any existing list rather than replacing it, so earlier templates
            // absent from the new configuration are kept.
            UpdateServiceTemplates(config.Templates);
            UpdateCacheDictionaries();
        }

        public ChecklistTemplate GetTemplate(int typeID)
        {
            if (TemplatesByTypeID == null)
                return null;

            if (!TemplatesByTypeID.TryGetValue(typeID, out var templates))
                return null;

            // The template with the highest ID wins for a type. For example, if type 4 has
            // templates 10 and 12, template 12 is returned.
            return templates.OrderBy(x => x.ID).LastOrDefault();
        }

        public ChecklistTemplate GetTemplateByTemplateID(int templateID)
        {
            if (TemplatesByID == null)
                return null;

            if (!TemplatesByID.TryGetValue(templateID, out var template))
                return null;

            return template;
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db =>
            {
                // Any exception from the delete or insert is caught and dropped, so the returned
                // task still completes normally.
                try
                {
                    // Only this project's row is replaced; Clear is what removes rows for all
                    // projects.
                    db.Table<ChecklistConfigEntry>().Delete(x => x.ProjectID == ProjectID);
                    db.Insert(new ChecklistConfigEntry
                    {
                        Data = new APP_ChecklistConfiguration
                        {
                            Templates = ServiceTemplates,
                            WorkDescriptions = WorkDescriptions,
                            HoldPointRoles = HoldPointRoles
                        },
                        ProjectID = ProjectID
                    });
                }
                catch (Exception)
                {
                    
                }
            });
        }

        public override void Reset()
        {
            base.Reset();
            WorkDescriptions = null;
            Templates = null;
            HoldPointRoles = null;

            ServiceTemplates = null;
            TemplatesByID = null;
            TemplatesByTypeID = null;
        }

        public override void Clear()
        {
            Database.Execute(db =>
            {
                return db.Table<ChecklistConfigEntry>().Delete(x => true);
            });

            Reset();
        }

        protected async override Task<bool> LoadFromCache()
        {
            var entry = await GetEntry();
            if (entry != null)
            {
                try
                {
                    // If Data or its Templates is null, an exception is thrown and caught below,
                    // and false is returned with some fields already assigned.
                    ServiceTemplates = entry.Data.Templates;
                    WorkDescriptions = entry.Data.WorkDescriptions;
                    HoldPointRoles = entry.Data.HoldPointRoles;
                    UpdateCacheDictionaries();
                    return true;
                }
                catch (Exception)
                {
                    
                }
            }

            return false;
        }

        async Task<ChecklistConfigEntry> GetEntry()
        {
            return await Database.ExecuteAsync(db => db.Table<ChecklistConfigEntry>().FirstOrDefault(x => x.ProjectID == ProjectID));
        }

        void UpdateCacheDictionaries()
        {
            // ServiceTemplates must be non-null here, because Select on null throws.
            Templates = ServiceTemplates.Select(ChecklistTemplate.From).ToList();
            TemplatesByID = Templates.ToDictionary(template => template.ID, template => template);
            TemplatesByTypeID = Templates.GroupBy(x => x.TypeID).ToDictionary(grp => grp.Key, grp => grp.ToList());

        }

        public async Task<ChecklistTemplate> LoadTemplateAsync(Checklist checklist)
        {
            return (await LoadTemplatesAsync(checklist.LYield())).FirstOrDefault();
        }

        public async Task<List<ChecklistTemplate>> LoadTemplatesAsync(List<Checklist> checklists)
        {
            // The method waits for the cache to be ready before reading the lookups, but ignores
            // the result.
            await IsCacheDataReady();

            var templates = new List<ChecklistTemplate>();
            var missingTemplateIDs = new HashSet<int>();

            foreach(var cl in checklists)
            {
                var typeID = cl.TypeID;
                var templateID = cl.TemplateID;
                ChecklistTemplate template = null;

                if (typeID != null)
                    template = GetTemplate(typeID.Value);

                // The latest template for the type is used, unless it is a hold-points template
                // with a different ID. In that case, or when the type is null or unknown, the
                // checklist's own template ID is looked up. For example, a checklist of type 4
                // with template 10, where 12 is the latest for type 4: if template 12 holds
                // points, template 10 is used; otherwise template 12 is used.
                if (template == null || (template.IsHoldPointsChecklist && template.ID != templateID))
                    template = GetTemplateByTemplateID(templateID);

                if (template == null)
                    missingTemplateIDs.Add(templateID);
                else
                    templates.Add(template);
            }

            if (missingTemplateIDs.Any())
            {
                await LoadRemoteTemplatesAsync(missingTemplateIDs.ToList());

                // Fetched templates are appended after the found ones, so the result's order does
                // not follow the input. Each missing ID adds at most one entry, and none when the
                // fetch failed.
                var retrievedTemplates = Templates.Where(x => missingTemplateIDs.Contains(x.ID));
                templates.AddRange(retrievedTemplates);
            }

            return templates;
        }

        public async Task<bool> LoadRemoteTemplatesAsync(List<int> templateIDs)
        {
            var templates = new List<APP_ChecklistTemplate>();
            bool templatesLoaded;
            try
            {
                var r = await GetFieldService().GetChecklistTemplatesAsync(templateIDs);
                templates = r.Value;
                templatesLoaded = true;
            }
            catch (Exception e)
            {
                // Connectivity failures are not reported. Other errors are reported, and in both
                // cases the method goes on with an empty list.
                if (!CalbedexUtil.IsInternetConnectivityError(e))
                    CrashReporting.ReportError(e);

                templatesLoaded = false;
            }

            // Even after a failed fetch, the dictionaries are rebuilt and the configuration is
            // saved. A null ServiceTemplates becomes an empty list at that point.
            UpdateServiceTemplates(templates);
            UpdateCacheDictionaries();
            await SaveToCache();

            return templatesLoaded;
        }

        void UpdateServiceTemplates(List<APP_ChecklistTemplate> templates)
        {
            // Duplicate IDs in the incoming list make ToDictionary throw.
            var newTemplatesDict = templates.ToDictionary(x => x.ID);
            // Existing templates with an incoming ID are dropped before the new ones are appended.
            // For example, existing 1 and 2 plus incoming 2 and 3 give 1, the new 2, then 3.
            ServiceTemplates?.RemoveAll(oldTemplate => newTemplatesDict.ContainsKey(oldTemplate.ID));

            if (ServiceTemplates == null)
                ServiceTemplates = new List<APP_ChecklistTemplate>(templates);
            else
                ServiceTemplates.AddRange(templates);
        }
    }

    /// <summary>
    /// One stored configuration row per project, looked up and replaced by ProjectID.
    /// </summary>
    class ChecklistConfigEntry : CacheEntry<APP_ChecklistConfiguration>
    {
        public int ProjectID { get; set; }

        public ChecklistConfigEntry() { }
    }
}
