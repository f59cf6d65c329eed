/*
 * Backs a popup that lets the user pick, type or save a short title. Two lists are built once in
 * the constructor from the project cache: personal quick fields, which have a site user, and
 * work-package subjects that match the role's discipline or work package. Every change to Title
 * reruns ApplyFilter, which rebuilds Groups from those lists plus a leading group holding the
 * "Use" and "Save" actions. AddQuickField and RemoveQuickField change the cache, queue a
 * QuickFieldAction in the outbox and fire it, then update the local lists so the popup shows the
 * change at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Common.Caching.Synchronization;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    public class QuickFieldsViewModel : Common.ViewModels.ViewModelBase
    {
        List<QuickFieldItem> personalQuickFields;
        List<QuickFieldItem> workPackageQuickFields;

        /// <summary>
        /// One instance is reused across filter passes. ApplyFilter rewrites its Title after adding
        /// it, so the item already placed in a group still shows the current text.
        /// </summary>
        QuickFieldItem enteredQuickField = new QuickFieldItem
        {
            Type = QuickFieldItem.QuickFieldItemType.UseThis,
            Icon = Device.RuntimePlatform == Device.iOS ? "CheckmarkSquare.png" : "Checkmark.png",
            TintColor = CalbedexColors.CalbedexGreen
        };

        QuickFieldItem saveQuickField = new QuickFieldItem
        {
            Type = QuickFieldItem.QuickFieldItemType.Save,
            Icon = "Add.png",
            TintColor = CalbedexColors.Gray
        };

        QuickFieldItemGroup addQuickFieldsGroup = new QuickFieldItemGroup
        { 
            Name = null
        };

        QuickFieldItemGroup personalQuickFieldsGroup = new QuickFieldItemGroup
        { 
            Name = L.T("Personal (pl)", "Personal")
        };

        QuickFieldItemGroup workPackageQuickFieldsGroup = new QuickFieldItemGroup
        { 
            Name = L.T("Work package", null)
        };

        public ICommand ClearCommand { get; set; }

        private ObservableCollection<QuickFieldItemGroup> _Groups = new ObservableCollection<QuickFieldItemGroup>();
        public ObservableCollection<QuickFieldItemGroup> Groups
        {
            get { return _Groups; }
            set { _Groups = value; OnPropertyChanged("Groups"); }
        }

        /// <summary>
        /// True when any trimmed personal or work-package title equals the trimmed entry.
        /// &amp;&amp; binds before ||, so each list is null-checked on its own side. The comparison
        /// is case-sensitive, so "Paint" does not hide the save option for "paint".
        /// </summary>
        private bool HasCurrentTitleAsQuickField => this.personalQuickFields != null
            && this.personalQuickFields.Any(x => x.Title?.Trim() == this.TrimmedTitle)
            || this.workPackageQuickFields != null 
            && this.workPackageQuickFields.Any(x => x.Title?.Trim() == this.TrimmedTitle);

        private string _Title;
        public string Title
        {
            get { return _Title; }
            // Refiltering here keeps Groups in step with typing. The clear button appears only on
            // Android, and only when the text is not blank.
            set 
            {
                _Title = value; 
                OnPropertyChanged("Title");
                ApplyFilter();
                IsClearButtonVisible = Device.RuntimePlatform == Device.Android && !string.IsNullOrWhiteSpace(Title);
            } 
        }

        private bool _IsClearButtonVisible;
        public bool IsClearButtonVisible
        {
            get { return _IsClearButtonVisible; }
            set { _IsClearButtonVisible = value; OnPropertyChanged("IsClearButtonVisible"); }
        }

        public APP_Role Role { get; set; }

        public Color EntryBackgroundColor => Device.RuntimePlatform == Device.iOS
                        ? Color.FromHex("#c9c9ce")
                        : CalbedexColors.White;

        public string TrimmedTitle => Title?.Trim();

        public QuickFieldsViewModel(APP_Role role, string title)
        {
            Role = role;

            // This runs before the lists are built, so the first ApplyFilter sees null lists and
            // shows only the action group. The explicit call below repeats the filter with data.
            Title = title;
            ClearCommand = new ClickCommand(() =>
            {
                Title = string.Empty;
            });

            // Personal entries are those with a positive SiteUserID. If QuickFields is null, both
            // queries fall back to empty lists.
            personalQuickFields = ProjectCache.Instance.TaskConfiguration.QuickFields
                ?.Where(x => x.SiteUserID > 0)
                .Select(x => new QuickFieldItem(x) { HasMoreButton = true })
                .ToList() ?? new List<QuickFieldItem>();
            
            // An entry matches when its discipline or contract equals the role's. DistinctBy keeps
            // one entry per Subject, so repeated subjects show once. These items have no ID and no
            // more button.
            workPackageQuickFields = ProjectCache.Instance.TaskConfiguration.QuickFields
                ?.Where(x => 
                    x.DisciplineID > 0 && x.DisciplineID == Role?.DisciplineID || 
                    x.ContractID > 0 && x.ContractID == Role?.WorkPackageID)
                .DistinctBy(x => x.Subject)
                .Select(x => new QuickFieldItem { Title = x.Subject, Type = QuickFieldItem.QuickFieldItemType.WorkPackage })
                .ToList() ?? new List<QuickFieldItem>();
        
            ApplyFilter();
        }

        void ApplyFilter()
        {
            ObservableCollection<QuickFieldItemGroup> groups = new ObservableCollection<QuickFieldItemGroup>();
            
            // Groups are recreated on each pass rather than cleared, and the Groups setter then
            // raises a single property change.
            personalQuickFieldsGroup = new QuickFieldItemGroup { Name = L.T("Personal (pl)", "Personal") };
            workPackageQuickFieldsGroup = new QuickFieldItemGroup { Name = Role?.WorkPackageName };
            addQuickFieldsGroup = new QuickFieldItemGroup { Name = null };

            if (personalQuickFields != null)
            {
                // Personal items are sorted by title, while work-package items keep their source
                // order.
                foreach (var item in personalQuickFields.OrderBy(x => x.Title).ToList())
                {
                    if (CalbedexUtil.ContainsWords(TrimmedTitle, item.Title))
                    {
                        personalQuickFieldsGroup.Add(item);
                    }
                }
            }

            if (workPackageQuickFields != null)
            {
                foreach (var item in workPackageQuickFields.ToList())
                {
                    if (CalbedexUtil.ContainsWords(TrimmedTitle, item.Title))
                    {
                        workPackageQuickFieldsGroup.Add(item);
                    }
                }
            }

            if (!String.IsNullOrWhiteSpace(TrimmedTitle))
            {
                addQuickFieldsGroup.Add(enteredQuickField);
            }

            // Save is offered only for non-blank text that matches no existing title. For example,
            // typing " Paint " when a personal "Paint" exists shows Use but not Save.
            if (!HasCurrentTitleAsQuickField && !string.IsNullOrWhiteSpace(TrimmedTitle))
            {
                addQuickFieldsGroup.Add(saveQuickField);
            }

            enteredQuickField.Title = String.Format(L.T("Use \"{0}\"", null), TrimmedTitle);
            saveQuickField.Title = String.Format(L.T("Save \"{0}\"", null), TrimmedTitle);

            // Empty groups are left out, so the order is actions, personal, work package, with any
            // of them possibly absent.
            if (addQuickFieldsGroup.Any())
            {
                groups.Add(addQuickFieldsGroup);
            }
            if (personalQuickFieldsGroup.Any())
            {
                groups.Add(personalQuickFieldsGroup);
            }
            if (workPackageQuickFieldsGroup.Any())
            {
                groups.Add(workPackageQuickFieldsGroup);
            }
            
            Groups = groups;
        }

        /// <summary>
        /// Blank input is ignored. Otherwise the trimmed title is stored in the cache with ID 0 and
        /// the current project's site user, then queued and sent. It is also added as a personal
        /// item, so the refilter lists it and hides Save for that title.
        /// </summary>
        public void AddQuickField(string title)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                return;
            }

            title = title.Trim();

            var viewQuickField = new ViewQuickField
            {
                ID = 0,
                Subject = title,
                SiteUserID = UserCache.Instance.ProjectItemCache.CurrentProject.SiteUserID
            };
            ProjectCache.Instance.TaskConfiguration.QuickFields.Add(viewQuickField);
            
            var action = new QuickFieldAction(viewQuickField);
            Outbox<QuickFieldAction>.Instance.AddAction(action);
            ((IOutbox)Outbox<QuickFieldAction>.Instance).Fire(false);

            var item = new QuickFieldItem
            {
                Title = title,
                Type = QuickFieldItem.QuickFieldItemType.Personal,
                HasMoreButton = true
            };
            this.personalQuickFields.Add(item);

            ApplyFilter();
        }

        /// <summary>
        /// Queues an action that carries only the item's ID and a null Subject, then drops every
        /// cache entry with that ID. Unlike AddQuickField, this edits the displayed group directly
        /// instead of refiltering, and it removes the group from Groups once the group is empty.
        /// </summary>
        public void RemoveQuickField(QuickFieldItem item)
        {
            var viewQuickField = new ViewQuickField
            {
                ID = item.ID,
                Subject = null
            };
            var action = new QuickFieldAction(viewQuickField);
            Outbox<QuickFieldAction>.Instance.AddAction(action);
            ((IOutbox)Outbox<QuickFieldAction>.Instance).Fire(false);

            ProjectCache.Instance.TaskConfiguration.QuickFields.RemoveAll(x => x.ID == item.ID);
            personalQuickFieldsGroup.Remove(item);
            this.personalQuickFields.Remove(item);
            
            if (!personalQuickFieldsGroup.Any())
            {
                Groups.Remove(personalQuickFieldsGroup);
            }
        }
    }

    public class QuickFieldItem
    {
        public int ID { get; set; }
        public ImageSource Icon { get; set; }
        public Color TintColor { get; set; }
        public bool HasMoreButton { get; set; }
        public string Title { get; set; }
        public QuickFieldItemType Type { get; set; } = QuickFieldItemType.UseThis;

        public QuickFieldItem()
		{
		}

        /// <summary>
        /// Maps a cached quick field to a personal item; callers set HasMoreButton themselves.
        /// </summary>
        public QuickFieldItem(ViewQuickField quickField)
        {
            this.ID = quickField.ID;
            this.Title = quickField.Subject;
            this.Type = QuickFieldItemType.Personal;
        }

        public enum QuickFieldItemType
        {
            UseThis,
            Save,
            Personal,
            WorkPackage,
        }
    }

    /// <summary>
    /// A named list of items, so the view can show each group as a section under its header. The
    /// action group's Name is null.
    /// </summary>
    public class QuickFieldItemGroup : ObservableCollection<QuickFieldItem>
    {
        public string Name { get; set; }
    }
}
