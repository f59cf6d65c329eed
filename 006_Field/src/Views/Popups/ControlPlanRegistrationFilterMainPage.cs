/*
 * Builds the control plan registration filter popup. It has a type picker, the base class's
 * location filter, two sort rows, a checkbox per combined check status for the filter's plan type,
 * and a clear section. Sort rows re-read their accessory from the view model each time the sort
 * changes. Status checkboxes write straight into the filter through UpdateFilter. Clear resets the
 * view model and then calls SetListItems to refresh the rows, and accepting raises FilterSelected
 * with the view model's filter.
 */
using Common.Caching;
using Common.Caching.Repositories;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Utilities;
using Field.Models;
using Field.Utilities;
using Field.ViewModels.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Field.Views.Popups
{
  internal class ControlPlanRegistrationFilterMainPage : RegistrationListFilterMainPageBase<ControlPlanRegistrationFilter>
  {
    /// <summary>
    /// Kept as fields so ChangeSort can refresh both accessories. GetListItems reassigns them each
    /// time it runs, so they always point at the current rows.
    /// </summary>
    private NavigateFormEntry SortChangeEntry;
    private NavigateFormEntry SortByCreatedDateEntry;
    private FormSection ControlPlanRegistrationStatusEntries;

    private ControlPlanRegistrationFilterMainViewModel ViewModel => (ControlPlanRegistrationFilterMainViewModel)base.ViewModel;

    public event EventHandler<ControlPlanRegistrationFilter> FilterSelected;

    public ControlPlanRegistrationFilterMainPage(ControlPlanRegistrationFilter filter, bool ZoneIsLocked, bool BuildingIsLocked) : base(new ControlPlanRegistrationFilterMainViewModel(filter, ZoneIsLocked, BuildingIsLocked)) { }

    protected override List<FormSection> GetListItems()
    {
      SortChangeEntry = new NavigateFormEntry(L.T("Sort by last change"), "");
      // The accessory marks whichever sort the view model currently holds.
      SortChangeEntry.CellAccessory = ViewModel.GetSortAccessory(RegistrationSorting.SortByLastChange);
      SortChangeEntry.Clicked = () => ChangeSort(RegistrationSorting.SortByLastChange);

      SortByCreatedDateEntry = new NavigateFormEntry(L.T("Sort by creation date"), "");
      SortByCreatedDateEntry.CellAccessory = ViewModel.GetSortAccessory(RegistrationSorting.SortByCreatedDate);
      SortByCreatedDateEntry.Clicked = () => ChangeSort(RegistrationSorting.SortByCreatedDate);

      return new List<FormSection>
      {
        GetRegistrationSection(),
        GetLocationFilterSection(),
        new FormSection
        {
          Title="",
          Children = new List<FormEntry>
          {
            SortChangeEntry,SortByCreatedDateEntry
          }
        },
        GetRegistrationStatusSection(),
        GetClearSection()
      };
    }

    private FormSection GetRegistrationSection() => new FormSection
    {
      Children = new List<FormEntry>
      {
        new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.RegistrationTypeNames)){ Label = L.T("Type"), Clicked = SelectType }
      }
    };
    private FormSection GetRegistrationStatusSection()
    {
      ControlPlanRegistrationStatusEntries = new FormSection();
      // There is one row per status in the default list for the plan type. A row starts checked
      // when the filter already contains that status.
      var combinedChecklist = RegistrationUtilities.GetDefaultCombinedCheckStatusFilter(ViewModel.Filter.PlanType);
      foreach (var checklistStatus in combinedChecklist)
      {
        var includeValue = ViewModel.Filter.Contains(checklistStatus);
        var checkBoxRow = new BoolFormEntry
        {
          Label = RegistrationUtilities.CombinedCheckToStringWithIncludeText(checklistStatus),
          Image = "RegistrationDot.png",
          ImageTintColor = RegistrationUtilities.IconColor(checklistStatus),
          Value = includeValue,
          DataObject = checklistStatus
        };

        ControlPlanRegistrationStatusEntries.Children.Add(checkBoxRow);

        // Attached after Value is set, so the initial value does not reach UpdateFilter.
        checkBoxRow.ValueChanged += ControlPlanStatusBoolFormEntry_ValueChanged;
      }
      return ControlPlanRegistrationStatusEntries;
    }

    private void ControlPlanStatusBoolFormEntry_ValueChanged(object sender, bool enable)
    {
      // DataObject holds the status assigned when the row was built, so the cast matches that
      // type.
      var checklistStatus = (Service.CombinedCheckStatusEnum)((BoolFormEntry)sender).DataObject;
      ViewModel.Filter.UpdateFilter(enable, checklistStatus);
    }

    /// <summary>
    /// The last argument tells the picker whether the plan type is InspectionPlan. The picked items
    /// replace the view model's RegistrationType.
    /// </summary>
    private void SelectType() =>
      FilterUtilities.ShowSelectRegistrationTypePage(ViewModel.RegistrationType, result =>
        ViewModel.RegistrationType = result.SelectedItems, null, ViewModel.Filter.PlanType == Service.ControlPlanTypeEnum.InspectionPlan);
    private void SelectStatus() =>
      FilterUtilities.ShowSelectRegistrationStatusPage(ViewModel.Filter.PlanType, ViewModel.Status, result =>
        ViewModel.Status = result.SelectedItems, null);

    /// <summary>
    /// Both accessories are recomputed so the row that was selected before loses its marker.
    /// </summary>
    private void ChangeSort(RegistrationSorting sort)
    {
      ViewModel.Sort = sort;
      SortChangeEntry.CellAccessory = ViewModel.GetSortAccessory(RegistrationSorting.SortByLastChange);
      SortByCreatedDateEntry.CellAccessory = ViewModel.GetSortAccessory(RegistrationSorting.SortByCreatedDate);
    }

    protected override void Clear()
    {
      // The view model is cleared before the rows are refreshed, so the rebuilt rows show the
      // reset values.
      ViewModel.Clear();
      SetListItems();
    }

    protected override void AcceptHandler() => FilterSelected?.Invoke(this, ViewModel.Filter);
  }
}
