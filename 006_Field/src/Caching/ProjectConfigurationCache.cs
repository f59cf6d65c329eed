/*
 * Holds project-wide configuration (zone layers, the sold-unit zone name, the property whitelist
 * and the address book) fetched from the field service and kept as one serialized row per project.
 * Remote loading also updates the signed-in user's displayed name and phone and refreshes a module
 * tab badge. Zone helpers search every layer's zones in memory and return null when no layers are
 * loaded, so callers must handle null, except from GetZones.
 */
using Common.Caching;
using Common.Enums;
using Common.Models;
using Common.Utilities;
using RalsaRo.Logging;
using Field.Models;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels;
using Field.Views;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.Caching
{
    class ProjectConfigurationCache : FieldAsyncProgramCacheBase
    {
        public List<APP_ZoneLayer> ZoneLayers;

        public string SoldUnitZoneName;
        
        public APP_PropertyWhitelist WhitelistedProperties;

        public List<APP_AddressBookUser> AddressBookUsers;
        
        public List<APP_AddressBookCompany> AddressBookCompanies;
        
        public bool HasApproveFollowUp => true;

        public ProjectConfigurationCache(int projectID, ExtendedSQLiteConnection database)
            : base(projectID, database)
        {
            CreateTableLocked<ProjectEntry>();
        }

        protected override async Task LoadRemoteData()
        {
            // Uses the slow client, with its 600 timeout argument, instead of the default client.
            APP_ProjectConfiguration config = (await GetFieldSlowService().GetProjectConfigurationAsync()).Value;
            
            this.ZoneLayers = config.ZoneLayers;
            this.SoldUnitZoneName = config.SoldUnitZoneName;
            this.WhitelistedProperties = config.WhitelistedProperties;
            this.AddressBookUsers = config.AddressBook2.Users;
            this.AddressBookCompanies = config.AddressBook2.Companies;

            var profileData = config.UserProfileData;
            // Profile data is written to UserData only here and is not part of the cached row, so
            // a cache-only load leaves these values unchanged.
            UserData.DisplayedName = $"{profileData.FirstName} {profileData.LastName}";
            UserData.PhoneNumber = profileData.Phone;

            ModulesTabbedPage.UpdateModuleTabBadge();
        }

        /// <summary>
        /// Find a zone by ID.
        /// </summary>
        /// <param name="zoneID">The ID of the zone to find</param>
        /// <returns>The requested zone or <c>null</c> if no zone layers exist or the zone isn't found.</returns>
        public APP_Zone GetZone(int zoneID)
        {
            return GetAllZones()?.FirstOrDefault(zone => zone.ID == zoneID);
        }

        public APP_Zone GetZoneByName(string zoneName)
        {
            return GetAllZones()?.FirstOrDefault(zone => zone.Name == zoneName);
        }

        public IEnumerable<APP_Zone> GetAllZones()
        {
            // Flattens all layers into one lazy sequence; each enumeration walks ZoneLayers again.
            return ZoneLayers?.SelectMany(layer => layer.Zones);
        }

        public IEnumerable<APP_Zone> GetZonesOnDrawing(BimSelection selection)
        {
            // ZoneIsOnDrawing decides for each zone, and the result is materialized so later
            // enumeration does not repeat those checks.
            return GetAllZones()?.Where(zone => ZoneUtilities.ZoneIsOnDrawing(selection, zone))?.ToList();
        }

        public (IEnumerable<APP_Zone> zones, APP_ZoneLayer layer) GetZones(string zoneName)
        {
            // Unlike the other helpers, both missing layers and no matching name give an empty
            // list rather than null; the layer returned is the first one that holds a zone of that
            // name, or null.
            IEnumerable<APP_Zone> zones = GetAllZones()?.Where(zone => zone.Name == zoneName)
                .SortZones() ?? new List<APP_Zone>();

            APP_ZoneLayer layer = ZoneLayers?.FirstOrDefault(l => l.Zones.Any(z => z.Name == zoneName));
            
            return (zones, layer);
        }

        public APP_ZoneLayer GetZoneLayer(int id)
        {
            return ZoneLayers?.FirstOrDefault(layer => layer.ID == id);
        }
        
        public List<APP_Zone> GetSoldUnitZoneAreas()
        {
            // Returns null when no layers are loaded, and an empty list when no zone matches the
            // sold-unit name.
            return GetAllZones()?.Where(z => z.Name == SoldUnitZoneName).ToList();
        }

        public bool IsZoneAssignedToSoldUnit()
        {
            var list = GetSoldUnitZoneAreas();
            // Null from missing layers is treated the same as having no sold-unit zones.
            if (list == null) return false;
            return list.Any();
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db => {
                try {
                    // This project's old row is deleted before the insert, so the method leaves a
                    // single row for the project; any exception inside is swallowed, and the save
                    // completes without error.
                    db.Table<ProjectEntry>().Delete(x => x.ProjectID == ProjectID);
                    db.Insert(new ProjectEntry()
                    {
                        Data = new ProjectEntryData()
                        {
                            ZoneLayers = ZoneLayers,
                            SoldUnitZoneName = SoldUnitZoneName,
                            WhitelistedProperties = WhitelistedProperties,
                            AddressBookUsers = this.AddressBookUsers,
                            AddressBookCompanies = this.AddressBookCompanies
                        },
                        ProjectID = ProjectID
                    });
						
                } catch (Exception) {}
            });
        }

        public override void Reset()
        {
            // base.Reset runs first, then the fields are cleared so zone helpers return null until
            // the next load.
            base.Reset();
            ZoneLayers = null;
            SoldUnitZoneName = null;
            WhitelistedProperties = null;
            AddressBookUsers = null;
            AddressBookCompanies = null;
        }

        public override void Clear()
        {
            // Deletes rows for every project, not only ProjectID, before clearing the in-memory
            // fields.
            Database.Execute(db => db.Table<ProjectEntry>().Delete(x => true));
            Reset();
        }

        protected override async Task<bool> LoadFromCache()
        {
            var entry = await GetEntry();
            if (entry != null)
            {
                // Any exception while copying the stored data makes the load report false instead
                // of throwing.
                try
                {
					ZoneLayers = entry.Data.ZoneLayers;
                    SoldUnitZoneName = entry.Data.SoldUnitZoneName;
                    WhitelistedProperties = entry.Data.WhitelistedProperties;
                    AddressBookUsers = entry.Data.AddressBookUsers;
                    AddressBookCompanies = entry.Data.AddressBookCompanies;
                    return true;
                }
                catch (Exception) { }
            }
            return false;
        }

        private async Task<ProjectEntry> GetEntry()
        {
            // Looks up the row by ProjectID and gives null when this project has never been saved.
            return await Database.ExecuteAsync(db => db.Table<ProjectEntry>().FirstOrDefault(x => x.ProjectID == ProjectID));
        }
    }

    class ProjectEntryData
    {
        public List<APP_ZoneLayer> ZoneLayers { get; set; }
       
        public string SoldUnitZoneName { get; set; }
        
        public APP_PropertyWhitelist WhitelistedProperties { get; set; }

        public UserProfileData UserProfileData { get; set; }

        public List<APP_AddressBookUser> AddressBookUsers { get; set; }
        
        public List<APP_AddressBookCompany> AddressBookCompanies { get; set; }
    }

    /// <summary>
    /// ProjectID is kept beside Data so GetEntry and SaveToCache can select this project's row.
    /// </summary>
    class ProjectEntry : CacheEntry<ProjectEntryData>
    {
        public int ProjectID { get; set; }
    }
}
