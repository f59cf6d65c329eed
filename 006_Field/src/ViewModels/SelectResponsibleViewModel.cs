/*
 * Builds the "Select responsible" picker, where each subordinate becomes a list row grouped under
 * its work package. SelectResponsibleViewModel groups and sorts the subordinates and wraps each
 * one in a ResponsibleItem. The item whose role and work description match the current ones starts
 * checked. Every row gets a more button whose tap comes back through a shared callback and is
 * raised as Dropdown_Clicked. Search compares the typed words against a row's name, detail and
 * work package, and results are ordered by name. ResponsibleItem also offers a static helper that
 * renders a subordinate as stacked, gray, multi-size text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Utilities;
using Field.Service;
using static Common.ViewModels.ViewModelSearchable<Common.Controls.ListItem>;
using System.Collections.ObjectModel;
using Common.DependencyServices;
using Common.Models;

namespace Field.ViewModels
{
    class SelectResponsibleViewModel : Common.ViewModels.SelectItemViewModel
    {
        /// <summary>
        /// Raised with the row whose more button was tapped. Each row's callback reads this event
        /// when it is invoked, not when the row is built, so handlers added after construction
        /// still receive taps.
        /// </summary>
        public event EventHandler<ResponsibleItem> Dropdown_Clicked;

        /// <summary>
        /// Every subordinate and its Role must be non-null, because the grouping and sorting below
        /// dereference Role directly. Inside ResponsibleItem, the same access is null-conditional.
        /// </summary>
        public SelectResponsibleViewModel(List<APP_Subordinate> subordinates, int currentResponsibleRoleID, int? currentWorkDescriptionID)
        {
            this.PageTitle = L.T("Select responsible");
            GroupItems = true;
            var groups = new ObservableCollection<ItemGroup>();

            // Groups are ordered by work package name, for example packages "B", "A", "A" give
            // group "A" with two rows, then group "B" with one.
            foreach (var grp in subordinates.GroupBy(x => x.Role.WorkPackageName).OrderBy(x => x.Key))
            {
                var ig = new ItemGroup() { Name = grp.Key };
                // Rows within a group are ordered by the Pad10 form of the role's display name,
                // not by the raw name.
                foreach (var s in grp.OrderBy(s => s.Role.DisplayName.Pad10()))
                    ig.Add(new ResponsibleItem(s, currentResponsibleRoleID, currentWorkDescriptionID, (item) =>
                    {
                        // The cast gives null if the callback is handed a ListItem that is not a
                        // ResponsibleItem. Subscribers then receive a null item.
                        Dropdown_Clicked?.Invoke(this, item as ResponsibleItem);
                    }));
                groups.Add(ig);
            }

            // Assigned once, after every group is filled, so a single complete collection is
            // published.
            this.GroupedItems = groups;
        }

        /// <summary>
        /// A row passes the filter when ContainsWords accepts the search string against its name,
        /// vertical detail and work package. For rows that are not ResponsibleItem, the work
        /// package argument is null.
        /// </summary>
        protected override bool IncludeItem(string searchString, ListItem item)
        {
            return CalbedexUtil.ContainsWords(searchString, item.Name, item.VerticalDetail
                , (item as ResponsibleItem)?.Subordinate?.Role?.WorkPackageName);
        }

        /// <summary>
        /// Sorting uses only the display name, so the work package does not affect order here.
        /// </summary>
        protected override string GetOrderByString(ListItem item)
        {
            return item.Name;
        }
    }

    /// <summary>
    /// One selectable row wrapping a subordinate. It shows the role's display name with its detail
    /// beneath and always has a more button.
    /// </summary>
    public class ResponsibleItem : Common.Controls.ListItem
    {
        public APP_Subordinate Subordinate { get; set; }

        public ResponsibleItem(APP_Subordinate s, int currentResponsibleRoleID, int? currentWorkDescriptionID, Action<ListItem> detailsClickedHandler)
        {
            Subordinate = s;
            Name = s?.Role?.DisplayName;
            VerticalDetail = s?.Role?.DisplayDetail;
            // Checked only when both the role ID and the work description ID match. Two null work
            // description IDs count as a match, and a null subordinate or role yields false
            // because a null RoleID never equals an int.
            Checked = s?.Role?.RoleID == currentResponsibleRoleID && s?.WorkDescriptionID == currentWorkDescriptionID;
            ShowMoreButton = true;
            MoreButtonClicked = detailsClickedHandler;

        }

        /// <summary>
        /// Builds up to three gray spans, in this order: work package in micro size, then display
        /// name and display detail in small size. Any part that is null, empty or whitespace is
        /// skipped.
        /// </summary>
        public static Xamarin.Forms.FormattedString GetSubordinateFormattedString(APP_Subordinate s)
        {
            var str = new Xamarin.Forms.FormattedString();
            var workPackage = s?.Role?.WorkPackageName;
            if (!string.IsNullOrWhiteSpace(workPackage))
            {
                str.Spans.Add(new Xamarin.Forms.Span()
                {
                    Text = workPackage,
                    FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Micro, typeof(Xamarin.Forms.Label)),
                    ForegroundColor = CalbedexColors.Gray
                });
            }
            if (!string.IsNullOrWhiteSpace(s?.Role?.DisplayName))
            {
                str.Spans.Add(new Xamarin.Forms.Span()
                {
                    Text = s.Role?.DisplayName,
                    FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Xamarin.Forms.Label)),
                    ForegroundColor = CalbedexColors.Gray
                });
            }
            if (!string.IsNullOrWhiteSpace(s?.Role?.DisplayDetail))
            {
                str.Spans.Add(new Xamarin.Forms.Span()
                {
                    Text = s.Role?.DisplayDetail,
                    FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Xamarin.Forms.Label)),
                    ForegroundColor = CalbedexColors.Gray
                });
            }
            // Add linefeed to all - except the first
            for (var i = 0; i < str.Spans.Count; ++i)
                if (i > 0)
                    str.Spans[i].Text = "\n" + str.Spans[i].Text;
            // Every span after the first gets a leading newline, so the parts stack vertically.
            // With a blank work package, the result is "Name" followed by "\nDetail"; with all
            // three blank, the string has no spans.
            return str;
        }

    }
}
