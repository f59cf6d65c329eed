/*
 * Builds the checklist filter popup from three sections: users who created or modified a
 * checklist, the base class's location filter, and a clear section. Each user row opens a user
 * picker, and the picker's callback writes the chosen users back into the view model. Accepting
 * raises FilterSelected with the view model's filter.
 */
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Utilities;
using Field.Models;
using Field.Utilities;
using Field.ViewModels.Popups;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Field.Views.Popups
{
  internal class ChecklistFilterMainPage : RegistrationListFilterMainPageBase<ChecklistFilter>
  {
    /// <summary>
    /// The cast holds because the constructor always hands the base a ChecklistFilterMainViewModel.
    /// </summary>
    private ChecklistFilterMainViewModel ViewModel => (ChecklistFilterMainViewModel)base.ViewModel;

    public event EventHandler<ChecklistFilter> FilterSelected;

    public ChecklistFilterMainPage(ChecklistFilter filter, bool isZoneLocked, bool isBuildingLocked) : base(new ChecklistFilterMainViewModel(filter, isZoneLocked, isBuildingLocked)) { }

    protected override List<FormSection> GetListItems() => new List<FormSection>
      {
        GetChecklistSection(),
        GetLocationFilterSection(),
        GetClearSection()
      };

    private FormSection GetChecklistSection() => new FormSection { Children = new List<FormEntry>
      {
        new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.CreatedByNames)){ Label = L.T("Created by"), Clicked = SelectCreatedBy },
        new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.ModifiedByNames)){ Label = L.T("Modified by"), Clicked = SelectModifiedBy }
      }
    };

    /// <summary>
    /// The picker callback replaces the whole CreatedBy selection with the picked items rather than
    /// adding to it.
    /// </summary>
    private void SelectCreatedBy() => FilterUtilities.ShowSelectUserPage(L.T("Created by"), ViewModel.CreatedBy, filterResultUsers => ViewModel.CreatedBy = filterResultUsers.SelectedItems, null, null);
    private void SelectModifiedBy() => FilterUtilities.ShowSelectUserPage(L.T("Modified by"), ViewModel.ModifiedBy, filterResultUsers => ViewModel.ModifiedBy = filterResultUsers.SelectedItems, null, null);
    protected override void Clear() => ViewModel.Clear();
    /// <summary>
    /// Subscribers receive the view model's Filter object, built from whatever the rows set.
    /// </summary>
    protected override void AcceptHandler() => FilterSelected?.Invoke(this, ViewModel.Filter);
  }
}
