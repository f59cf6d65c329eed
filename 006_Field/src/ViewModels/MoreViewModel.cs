/*
 * Backs the modules page of the current project. The constructor copies the project's flags into
 * the Show properties and subscribes to status events of two project caches; DisposeViewModel
 * removes those subscriptions. Pull-to-refresh fires the outboxes and refreshes the caches on the
 * thread pool. The refreshing indicator is cleared once neither cache reports Updating.
 * UpdateOutbox counts pending outbox items in the background. The static UpdateUserProfileData
 * copies a saved profile into UserData and rebuilds the tabbed page when the effective language
 * changes.
 */
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Controls.Form;
using Field.Controls.ListForms;
using Field.ModuleFileStore.Caching;
using Field.ModuleFreeBIM.Views;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.ViewModels
{
	internal class MoreViewModel : ViewModelBase
	{
        private bool _IsFreeBIMProject = default(bool);
        private UserProfileEntry.Data _UserProfileData = default(UserProfileEntry.Data);
        private string _OutboxNumber = default(string);
        private bool _ShowOutbox = default(bool);
        private bool _ShowTestPlans = default(bool);
        private bool _ShowInspectionPlans = default(bool);
        private bool _ShowForms = default(bool);
        private bool _ShowTasks = default(bool);

        public bool IsFreeBimProject
        {
            get
            {
                return _IsFreeBIMProject;
            }
            set
            {
                _IsFreeBIMProject = value;
                OnPropertyChanged(nameof(IsFreeBimProject));
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification; only the constructor sets them.
        /// </summary>
        public bool IsSoldUnitsOnlyProject { get; set; }

        public bool IsFieldPunchlist { get; set; }

        public UserProfileEntry.Data UserProfileData
        {
            get
            {
                return _UserProfileData;
            }
            set
            {
                _UserProfileData = value;
                OnPropertyChanged(nameof(UserProfileData));
            }
        }

        public string OutboxNumber
        {
            get
            {
                return _OutboxNumber;
            }
            set
            {
                _OutboxNumber = value;
                OnPropertyChanged(nameof(OutboxNumber));
            }
        }

        public bool ShowOutbox
        {
            get
            {
                return _ShowOutbox;
            }
            set
            {
                _ShowOutbox = value;
                OnPropertyChanged(nameof(ShowOutbox));
            }
        }

        public bool ShowTestPlans
        {
            get
            {
                return _ShowTestPlans;
            }
            set
            {
                _ShowTestPlans = value;
                OnPropertyChanged(nameof(ShowTestPlans));
            }
        }

        public bool ShowInspectionPlans
        {
            get
            {
                return _ShowInspectionPlans;
            }
            set
            {
                _ShowInspectionPlans = value;
                OnPropertyChanged(nameof(ShowInspectionPlans));
            }
        }

        public bool ShowForms
        {
            get
            {
                return _ShowForms;
            }
            set
            {
                _ShowForms = value;
                OnPropertyChanged(nameof(ShowForms));
            }
        }

        public bool ShowTasks
        {
            get
            {
                return _ShowTasks;
            }
            set
            {
                _ShowTasks = value;
                OnPropertyChanged(nameof(ShowTasks));
            }
        }

        public MoreViewModel(ProjectItem currentProject)
        {
			PageTitle = ModulesUtilities.TabName(ModulesTabbedPage.FieldTab.Modules, true);
            IsFreeBimProject = currentProject.HasModuleFreeBim;
            ShowTestPlans = currentProject.TestPlansEnabled;
            ShowInspectionPlans = currentProject.InspectionPlansEnabled;
            ShowForms = currentProject.FormsEnabled;
            // Tasks are shown only when the project's module list contains the Field module.
            ShowTasks = currentProject.Modules.Contains(CalbedexFieldModuleEnum.Field);
            IsFieldPunchlist = currentProject.IsFieldPunchlist;
            IsSoldUnitsOnlyProject = currentProject.IsSoldUnitProject;
            // These handlers keep the view model referenced from ProjectCache until
            // DisposeViewModel removes them.
            ProjectCache.Instance.Bim.StatusChanged += Bim_StatusChanged;
            ProjectCache.Instance.ProjectConfiguration.StatusChanged += ProjectConfiguration_StatusChanged;
            PullToRefreshCommand = new Command(PullToRefresh);
        }

        private void PullToRefresh()
        {
            // The flag set here is cleared later through UpdateBusy, once both caches have stopped
            // updating.
            IsPullingToRefresh = true;
            Update(false);
            UpdateOutbox();
        }

        public void Update(bool loadFromCache = false)
        {
            // Runs on the thread pool and is not awaited, so Update returns at once.
            _ = Task.Run(delegate
            {
                RegistrationUtilities.FireAllOutboxes(true);
                ProjectCache.Instance.UpdateCaches(loadFromCache, true);
				// Checked after UpdateCaches returns; if a cache is still updating then, a later
				// StatusChanged event calls UpdateBusy again.
				UpdateBusy();
			});
		}

		private void UpdateBusy()
		{
			// The updating state is read on the calling thread, and only the flag change is
			// marshalled to the main thread.
			bool updating = ProjectCache.Instance.Bim.Updating || ProjectCache.Instance.ProjectConfiguration.Updating;

			Device.BeginInvokeOnMainThread(() =>
			{
				// This only clears the indicator and never sets it, so event-driven calls made
				// while nobody is pulling change nothing.
				if (IsPullingToRefresh && !updating)
				{
					IsPullingToRefresh = false;
				}
			});
		}

		private void ProjectConfiguration_StatusChanged(object sender, bool failed)
        {
            UpdateBusy();
            // Rebuilds the profile entry from UserData on every configuration status change,
            // including failed ones.
            UpdateUserProfileEntryData();
        }

        public void UpdateUserProfileEntryData()
        {
            UserProfileData = new UserProfileEntry.Data
            {
                Name = UserData.DisplayedName,
                Email = UserData.Email,
                ShowBadge = FieldUtilities.ShowPhoneRequired,
            };
        }

        private void Bim_StatusChanged(object sender, bool failed)
        {
            UpdateBusy();
        }

        public void UpdateOutbox()
        {
            // Runs off the main thread, so these property-changed notifications are raised from a
            // background thread.
            _ = Task.Run(delegate
            {
                int? totalOutboxCount = RegistrationUtilities.GetTotalOutboxCount();
                // A null count hides the outbox entry and leaves OutboxNumber at "0"; any count,
                // even zero, shows the entry.
                ShowOutbox = totalOutboxCount.HasValue;
                OutboxNumber = totalOutboxCount.GetValueOrDefault().ToString();
                ModulesTabbedPage.UpdateModuleTabBadge(totalOutboxCount);
            });
        }

        protected override void DisposeViewModel()
        {
            ProjectCache.Instance.Bim.StatusChanged -= Bim_StatusChanged;
            ProjectCache.Instance.ProjectConfiguration.StatusChanged -= ProjectConfiguration_StatusChanged;
        }

        public static bool UpdateUserProfileData(UserProfileData userProfileData)
        {
            // For example, "Ann" and "Lee" give "Ann Lee"; an empty last name leaves a trailing
            // space.
            UserData.DisplayedName = userProfileData.FirstName + " " + userProfileData.LastName;
            UserData.PhoneNumber = userProfileData.Phone;
            UserData.UseProjectLanguage = userProfileData.LanguagePerProject;
            UserData.UserLanguageID = userProfileData.Language;
            UserData.SaveSettings();
            ModulesTabbedPage.UpdateModuleTabBadge(null);

            ProjectItem currentProject = UserCache.Instance.ProjectItemCache.CurrentProject;
            // Compares the active language with the one preferred for the current project,
            // ignoring case. When there is no current project, the preferred-language lookup gets
            // a null ID.
            bool flag = string.Equals(Language.LanguageID, FieldLanguageUtilities.GetPreferredLanguage(currentProject?.LanguageID), StringComparison.OrdinalIgnoreCase);
            // A mismatch rebuilds the tabbed page without switching to the home tab and returns
            // true; a match returns false.
            if (!flag)
            {
                ModulesTabbedPage.ResetModulesTabbedPage(setToHomeTab: false);
                return true;
            }
            return false;
        }
    }
}
