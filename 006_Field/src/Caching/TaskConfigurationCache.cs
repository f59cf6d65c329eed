/*
 * Keeps one project's task configuration in public lists: roles, subordinates, work packages, task
 * templates, property definitions, role-specific property definitions, quick fields and
 * per-task-type permissions. The lists are filled either from the remote service or from a SQLite
 * row, and the rest of the class answers queries over them. The lists start null and Reset sets
 * them back to null, so most queries check for null and return an empty list or null. SaveToCache
 * replaces this project's TaskConfigEntry row with the current lists, and LoadFromCache reads them
 * back. Role queries follow ParentID links up and down the role tree and drop subordinates whose
 * discipline a task type disables project-wide.
 */
using Common.Caching;
using Field.Service;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.Caching
{
    class TaskConfigurationCache : FieldAsyncProgramCacheBase
    {
        /// <summary>
        /// Each list stays null until LoadRemoteData or a successful LoadFromCache assigns it, and
        /// returns to null on Reset or Clear.
        /// </summary>
        public List<APP_Subordinate> Subordinates = null;
        public List<APP_Role> Roles = null;
        public List<APP_WorkPackage> WorkPackages = null;
        public List<APP_TaskTemplate> Templates = null;
        public List<ViewPropertyDefinition> PropertyDefinitions = null;
        public List<APP_RolePropertyDefinitions> RolePropertyDefinitionsRfi = null;
        public List<ViewQuickField> QuickFields = null;
        public List<TaskTypePermissions> TaskTypePermissionsList = null;

        /// <summary>
        /// Creates the TaskConfigEntry table so that GetEntry, SaveToCache and Clear have a table
        /// to work on.
        /// </summary>
        public TaskConfigurationCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<TaskConfigEntry>();
        }

        protected override async Task LoadRemoteData()
        {
            // Awaits the service call and reads its Value. Every list below is replaced with the
            // returned one, including null lists.
            var configData = (await GetFieldSlowService().GetTaskConfigurationAsync()).Value;

            Roles = configData.Roles;
            Subordinates = configData.Subordinates;
            WorkPackages = configData.WorkPackages;
            Templates = configData.Templates;
            QuickFields = configData.QuickFields;
            TaskTypePermissionsList = configData.TaskTypePermissionsList;

            PropertyDefinitions = configData.PropertyDefinitions;
            RolePropertyDefinitionsRfi = configData.RolePropertyDefinitionsRfi;
        }

        internal APP_Role GetRole(int roleID)
        {
            return Roles?.FirstOrDefault(x => x.RoleID == roleID);
        }

        /// <summary>
        /// Takes two lookups: first the role's RootRoleID, then the role with that ID. It returns
        /// null when the role is unknown or has no RootRoleID. Both lookups read the Roles list
        /// exposed through ProjectCache.Instance.TaskConfiguration, not this object's own field.
        /// </summary>
        public APP_Role GetRootRoleForRole(int roleID)
        {
            int? rootRoleID = ProjectCache.Instance.TaskConfiguration.Roles?.FirstOrDefault(r => r.RoleID == roleID)?.RootRoleID;
            if (rootRoleID != null)
            {
                return ProjectCache.Instance.TaskConfiguration.Roles?.FirstOrDefault(r => r.RoleID == rootRoleID);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A user role that is unknown yields an empty list. A role with AllowCreateTask gets the
        /// subordinates of every creating role, filtered by the task type and the role's own
        /// discipline. Any other role gets only its direct children.
        /// </summary>
        internal List<APP_Subordinate> GetSubordinates(int taskTypeID, int recentUserRoleID)
        {
            var roleOfUser = GetRole(recentUserRoleID);

            if (roleOfUser == null)
            {
                return new List<APP_Subordinate>();
            }

            if (roleOfUser.AllowCreateTask)
            {
                return GetSubordinatesAllowedToCreate(taskTypeID, roleOfUser.DisciplineID);
            }
            else
            {
                return GetSubordinatesWithParentRoleID(recentUserRoleID);
            }
        }

        /// <summary>
        /// Gathers the direct children of each role with AllowCreateTask, then removes the ones
        /// whose discipline is disabled for the task type. A subordinate in taskDisciplineID's
        /// discipline is always kept.
        /// </summary>
        internal List<APP_Subordinate> GetSubordinatesAllowedToCreate(int taskTypeID, int? taskDisciplineID = null)
        {
            var subordinates = new List<APP_Subordinate>();
            if (Roles == null)
            {
                return subordinates;
            }

            foreach (var role in Roles)
            {
                if (role.AllowCreateTask)
                {
                    subordinates.AddRange(GetSubordinatesWithParentRoleID(role.RoleID));
                }
            }

            RemoveBlacklistedDisciplines(subordinates, taskTypeID, taskDisciplineID);

            return subordinates;
        }

        /// <summary>Gets all superiors of the specified role in ascending order.</summary>
        /// <param name="roleID">ID of role for which superiors to be fetched.</param>
        /// <returns>A list of <see cref="APP_Subordinate"/>s.</returns>
        internal List<APP_Subordinate> GetSuperiors(int roleID)
        {
            var superiors = new List<APP_Subordinate>();

            if (Roles == null || Subordinates == null)
            {
                return superiors;
            }

            var role = GetRole(roleID);
            if (role == null)
            {
                return superiors;
            }

            // Climbs the tree nearest parent first. For example, if C's parent is B, B's parent is
            // A and A's parent is None, GetSuperiors(C) returns [B, A]. The loop ends when a
            // ParentID equals RootRoles.None or when a parent is found in neither list.
            var parentRoleID = role.ParentID;
            while (parentRoleID != (int)RootRoles.None)
            {
                // Needs a non-null Role on every subordinate, because Role.RoleID is read without
                // a null check.
                var parentSubordinate = Subordinates?.FirstOrDefault(sub => sub.Role.RoleID == parentRoleID);
                if (parentSubordinate is not null)
                {
                    superiors.Add(parentSubordinate);
                    parentRoleID = parentSubordinate.Role.ParentID;
                }
                else
                {
                    //// If parent subordinate cannot be found one element from H&S, we add the owner role which is not in <see cref="Subordinates"/>
                    var parentRole = GetRole(parentRoleID);
                    if (parentRole is null)
                    {
                        break;
                    }

                    // This wrapper carries only Role and ends the walk, so no ancestors above that
                    // role are added.
                    superiors.Add(new APP_Subordinate { Role = parentRole });
                    break;
                }
            }

            return superiors;
        }

        internal List<APP_Subordinate> GetSubordinatesWithParentRoleID(int parentRoleID)
        {
            // Selects direct children only, and never returns null.
            return Subordinates?.Where(sub => sub.Role.ParentID == parentRoleID).ToList() ?? new List<APP_Subordinate>();
        }

        internal List<APP_Subordinate> GetSubordinatesFromOtherWorkflows(int currentRootRole, int taskTypeID)
        {
            if (Roles == null || Subordinates == null)
            {
                return new List<APP_Subordinate>();
            }

            // Root roles are those whose ParentID is RootRoles.None. The caller's own root is
            // excluded, so only other workflows remain.
            var rootRoles = Roles?.Where(role => role.ParentID == (int)RootRoles.None && role.RoleID != currentRootRole).Select(sub => sub.RoleID).ToList();
            var subordinates = new List<APP_Subordinate>();
            foreach (var ancestorID in rootRoles)
            {
                // Takes only the root's direct children, not deeper descendants.
                var subs = Subordinates?.Where(sub => sub.Role.ParentID == ancestorID);
                subordinates.AddRange(subs);
            }
            // Passes no taskDisciplineID, so every subordinate in a disabled discipline is
            // removed.
            RemoveBlacklistedDisciplines(subordinates, taskTypeID);

            return subordinates;
        }

        internal void RemoveBlacklistedDisciplines(List<APP_Subordinate> subordinates, int taskTypeID, int? taskDisciplineID = null)
        {
            // Uses the first permission entry for the task type. With no entry, or a null list,
            // the blacklist is null and nothing is removed. Example: the blacklist is [3, 5] and
            // taskDisciplineID is 5. Then a subordinate with discipline 3 is removed, one with
            // discipline 5 is kept, and one with a null discipline is kept.
            var blackListedDisciplines = TaskTypePermissionsList?.FirstOrDefault(x => x.TaskTypeID == taskTypeID)?.ProjectWideDisabledDisciplines;

            /*
             * For role A returned to be subordinate, it cannot have a taskDisciplineID such that it blacklisted A's disciplineID.
             * Note: A still can have a Disciplineblacklist.
             * 
             * Example: BIM manager creates task of type CRITERIA with D, who is allowed by CRITERIA task type.
             * D has blacklist [D], so D cannt assign tasks of T.
             * taskDisciplineID = A.DisciplineID = D.DisciplineID, so we do not allow D to  be subordinate
             */
            subordinates.RemoveAll(x => x.Role.DisciplineID != null && blackListedDisciplines != null && blackListedDisciplines.Contains(x.Role.DisciplineID.Value) && x.Role.DisciplineID != taskDisciplineID);
        }

        /// <summary>
        /// Returns every definition of the type regardless of role, or an empty list.
        /// </summary>
        public List<ViewPropertyDefinition> GetPropertyDefinitions(int typeID)
        {
            return PropertyDefinitions?.Where(x => x.TypeID == typeID).ToList() ?? new List<ViewPropertyDefinition>();
        }

        /// <summary>
        /// A null or non-positive roleID gives an empty list. Otherwise the type's definitions are
        /// narrowed to those whose MasterID is in the role's RolePropertyDefinitionsRfi entry.
        /// Example: the type has masters 1, 2 and 4, and the role lists [2, 4], so the result is
        /// masters 2 and 4. A role without an entry gets nothing.
        /// </summary>
        public List<ViewPropertyDefinition> GetPropertyDefinitions(int typeID, int? roleID)
        {
            if (roleID is null || roleID <= 0)
            {
                return new List<ViewPropertyDefinition>();
            }

            List<ViewPropertyDefinition> propertyDefinitions = PropertyDefinitions?.Where(x => x.TypeID == typeID).ToList() ?? new List<ViewPropertyDefinition>();
            List<int> rolePropertyDefinitionMasterIDs = RolePropertyDefinitionsRfi?.FirstOrDefault(x => x.RoleID == roleID)?.PropertyDefinitionMasterIDs ?? new List<int>();

            propertyDefinitions = propertyDefinitions.Where(x => rolePropertyDefinitionMasterIDs.Contains(x.MasterID)).ToList();

            return propertyDefinitions;
        }


        public List<APP_TaskTemplate> GetTemplates()
        {
            return Templates ?? new List<APP_TaskTemplate>();
        }

        public APP_TaskTemplate GetTemplate(int typeID)
        {
            return Templates?.FirstOrDefault(x => x.TypeID == typeID);
        }

        /// <summary>
        /// The inner join drops templates with no matching permission entry. If a type had several
        /// permission entries, its template would appear once per entry. A template is kept when it
        /// is active and site users may create it; when the flag is set, it must also have an
        /// inspection plan.
        /// </summary>
        public List<APP_TaskTemplate> GetTaskTemplatesAllowed(bool removeTemplatesWithoutInspectionPlan = false)
        {
            List<APP_TaskTemplate> templates = GetTemplates();
            if (TaskTypePermissionsList == null || !TaskTypePermissionsList.Any() || !templates.Any())
            {
                return new List<APP_TaskTemplate>();
            }

            return templates
                .Join(
                    TaskTypePermissionsList,
                    template => template.TypeID,
                    taskTypePermissions => taskTypePermissions.TaskTypeID,
                    (template, typePermissions) => new { Template = template, SiteUserCreateAllowed = typePermissions.SiteUserCreateAllowed })
                .Where(x =>
                    (!removeTemplatesWithoutInspectionPlan || x.Template.HasInspectionPlan) &&
                    x.SiteUserCreateAllowed &&
                    x.Template.IsActive)
                .Select(x => x.Template).ToList();
        }

        /// <summary>
        /// Only templates with an inspection plan are considered. Each is kept when its type's
        /// disabled-discipline list exists and does not contain the control plan's discipline. An
        /// item with no control plan, or a plan without a discipline, yields an empty list.
        /// </summary>
        public List<APP_TaskTemplate> GetAllowedTemplatesForInspectionPlan(int itemID)
        {
            List<APP_TaskTemplate> allowedTemplatesForInspectionPlan = new List<APP_TaskTemplate>();
            int? disciplineID = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(itemID)?.DisciplineID;
            if (disciplineID is null)
            {
                return new List<APP_TaskTemplate>();
            }

            foreach (var template in GetTaskTemplatesAllowed(true) ?? new List<APP_TaskTemplate>())
            {
                // A missing entry or a null list excludes the template here.
                // RemoveBlacklistedDisciplines instead treats a null blacklist as nothing to
                // remove.
                var blackListedDisciplines = TaskTypePermissionsList.FirstOrDefault(x => x.TaskTypeID == template.TypeID)?.ProjectWideDisabledDisciplines;
                if (blackListedDisciplines != null && !blackListedDisciplines.Contains(disciplineID.Value))
                {
                    allowedTemplatesForInspectionPlan.Add(template);
                }
            }

            return allowedTemplatesForInspectionPlan;
        }

        /// <summary>
        /// A workflowID takes precedence over workPackageID. With neither one, the private overload
        /// gets null and applies no workflow filter. With only a work package, its workflows' IDs
        /// are used, and an unknown package yields an empty list.
        /// </summary>
        public List<APP_TaskTemplate> GetAllowedTemplatesForAttachedChecklist(int? workPackageID, int? workflowID)
        {
            if (workPackageID == null && workflowID == null)
            {
                return GetAllowedTemplatesForAttachedChecklist(null);
            }
            else if (workflowID != null)
            {
                return GetAllowedTemplatesForAttachedChecklist(workflowID.Value.LYield());
            }
            else
            {
                var workPackage = GetWorkPackageByID(workPackageID.Value);
                if (workPackage == null)
                {
                    return new List<APP_TaskTemplate>();
                }

                var workFlows = workPackage.Workflows.Select(wf => wf.ID).ToList();
                return GetAllowedTemplatesForAttachedChecklist(workFlows);
            }
        }

        /// <summary>
        /// RFI templates are excluded first. The same join and active and site-user-create checks
        /// as GetTaskTemplatesAllowed are then applied, keeping the permission entry so its
        /// disabled list can be read later.
        /// </summary>
        private List<APP_TaskTemplate> GetAllowedTemplatesForAttachedChecklist(List<int>? workflowIDs)
        {
            var templates = GetTemplates().Where(template => !template.IsRfi);
            if (TaskTypePermissionsList == null || !TaskTypePermissionsList.Any() || !templates.Any())
            {
                return new List<APP_TaskTemplate>();
            }

            // join, remove tasks for user which does not have permissions, and those that are not active.
            var allowedTemplates = templates
                .Join(
                    TaskTypePermissionsList,
                    template => template.TypeID,
                    taskTypePermissions => taskTypePermissions.TaskTypeID,
                    (template, typePermissions) => new { Template = template, TaskTypePermissions = typePermissions })
                .Where(x => x.TaskTypePermissions.SiteUserCreateAllowed && x.Template.IsActive)
                .ToList();

            if (workflowIDs is null || !workflowIDs.Any())
            {
                return allowedTemplates.Select(x => x.Template).ToList();
            }
            else
            {
                // A template is kept if at least one workflow ID is absent from its
                // ProjectWideDisabledDisciplines. For example, with IDs [7, 9] and a disabled list
                // of [7], the template is kept through 9. DistinctBy on TypeID keeps the first
                // occurrence, so each template appears once.
                return workflowIDs.SelectMany(wfid => allowedTemplates.Where(x => !x.TaskTypePermissions.ProjectWideDisabledDisciplines.Contains(wfid))).DistinctBy(x => x.Template.TypeID).Select(x => x.Template).ToList();
            }
        }

        public List<APP_TaskTemplate> GetAllowedTemplatesForLinkedTask()
        {
            // Builds on GetTaskTemplatesAllowed without the inspection-plan filter and then drops
            // safety observations. The IsActive check repeats a filter that was already applied.
            return GetTaskTemplatesAllowed(false).Where(x => !x.IsSafetyObservation && x.IsActive).ToList();
        }

        public List<APP_WorkPackage> GetWorkPackagesByWorkflow(List<APP_Workflow>? workflows)
        {
            // A null workflow list gives no IDs, so the result is an empty list rather than every
            // work package.
            IEnumerable<int> workPackageIDs = workflows?.Select(wf => wf.WorkPackageID).Distinct() ?? new List<int>();

            return WorkPackages?.Where(wp => workPackageIDs.Contains(wp.ID)).ToList() ?? new List<APP_WorkPackage>();
        }

        public APP_WorkPackage GetWorkPackageByID(int workPackageID)
        {
            return WorkPackages?.FirstOrDefault(wp => wp.ID == workPackageID);
        }

        protected override Task SaveToCache()
        {
            // Deletes this project's row and inserts a new one inside the same callback, so at
            // most one row per project is written. The whole configuration is stored as a single
            // Data object.
            return Database.ExecuteAsync(db =>
            {
                try
                {
                    db.Table<TaskConfigEntry>().Delete(x => x.ProjectID == ProjectID);
                    db.Insert(new TaskConfigEntry
                    {
                        Data = new APP_TaskConfiguration
                        {
                            Subordinates = Subordinates,
                            Roles = Roles,
                            Templates = Templates,
                            WorkPackages = WorkPackages,
                            QuickFields = QuickFields,
                            TaskTypePermissionsList = TaskTypePermissionsList,
                            PropertyDefinitions = PropertyDefinitions,
                            RolePropertyDefinitionsRfi = RolePropertyDefinitionsRfi
                        },
                        ProjectID = ProjectID
                    });
                }
                catch (Exception e)
                {
                }
            });
        }

        public override void Reset()
        {
            // Runs the base reset first, then drops every list so later queries see an unloaded
            // cache.
            base.Reset();

            Subordinates = null;
            Roles = null;
            Templates = null;
            WorkPackages = null;
            QuickFields = null;
            TaskTypePermissionsList = null;
            PropertyDefinitions = null;
            RolePropertyDefinitionsRfi = null;
        }

        public override void Clear()
        {
            // The delete has no ProjectID condition, so stored configuration for all projects is
            // removed, not just this one.
            Database.Execute(db => db.Table<TaskConfigEntry>().Delete(x => true));
            Reset();
        }

        /// <summary>
        /// Returns true only when a row exists for this project, after copying all eight lists from
        /// its Data. Returns false when there is no row.
        /// </summary>
        protected override async Task<bool> LoadFromCache()
        {
            var entry = await GetEntry();
            if (entry != null)
            {
                try
                {
                    Subordinates = entry.Data.Subordinates;
                    Roles = entry.Data.Roles;
                    Templates = entry.Data.Templates;
                    TaskTypePermissionsList = entry.Data.TaskTypePermissionsList;
                    PropertyDefinitions = entry.Data.PropertyDefinitions;
                    RolePropertyDefinitionsRfi = entry.Data.RolePropertyDefinitionsRfi;
                    WorkPackages = entry.Data.WorkPackages;
                    QuickFields = entry.Data.QuickFields;

                    return true;
                }
                catch (Exception e)
                {
                }
            }

            return false;
        }

        private async Task<TaskConfigEntry> GetEntry()
        {
            return await Database.ExecuteAsync(db =>
            {
                // Returns null when no row matches this ProjectID, and LoadFromCache treats that
                // as a cache miss.
                return db.Table<TaskConfigEntry>().FirstOrDefault(x => x.ProjectID == ProjectID);
            });
        }
    }
}
