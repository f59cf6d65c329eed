/*
 * Loads the user's daily logs from the field web service and shows them grouped by status, newest
 * first by entry date. The list reloads on construction, on pull-to-refresh or the refresh button,
 * and whenever a daily-log task action changes state in the task outbox. Each row's More button
 * can offer a duplicate action, which is handed back to the owner through the DuplicateDailyLog
 * callback.
 */
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching.Synchronization;
using Field.Controls.Cells;
using Field.Service;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Common.ViewModels.ViewModelSearchable<Common.Controls.ListItem>;

namespace Field.ViewModels
{
  public class DailyLogListViewModel : SelectItemViewModel
  {
    /// <summary>
    /// Set by the owner and called with the chosen log's ID once the duplicate action sheet is
    /// confirmed.
    /// </summary>
    public Action<int> DuplicateDailyLog { get; set; }

    public DailyLogListViewModel() : base()
    {
      this.PageTitle = L.T("Daily logs");
      this.IsPullToRefreshEnabled = true;
      this.PullToRefreshCommand = new Xamarin.Forms.Command(async () =>
      {
        // The flag is set before awaiting so the refresh indicator stays on until UpdateStatus
        // clears it.
        IsPullingToRefresh = true;
        await Update();
      });
      this.ShowRefreshButton = true;
      this.RefreshCommand = new Xamarin.Forms.Command(() => Update());
      this.SetOrderBy(SortType.Date);
      this.OrderDirection = SortDirection.Descending;
      Common.Caching.Synchronization.Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;
      // The first load runs on the thread pool so the constructor returns without waiting for the
      // network call.
      Task.Run(Update);
    }

    protected override void DisposeViewModel()
    {
      Common.Caching.Synchronization.Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;
      base.DisposeViewModel();
    }
    private void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
    {
      // Only outbox changes for daily-log actions trigger a reload; other task actions are
      // ignored.
      if (e.Action.IsDailyLog)
      {
        //Update ui
        Task.Run(Update);
      }
    }
    public async Task Update()
    {
      // When offline, an error status is shown and the current list is left unchanged, with no
      // busy state started.
      if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
      {
        this.ShowErrorStatus(L.T("No internet connection"));
        return;
      }
      this.UpdateStatus(true);
      try
      {
        var value = (await Services.WS.Field.GetDailyLogListAsync()).Value;
        SetUpListItems(value);
        this.UpdateStatus();
        // Empty-state is derived from the rebuilt groups, so a response with all four categories
        // empty shows "No entries".
        this.NoData = !this.GroupedItems.Any();
        this.UpdateNoData(false, false, L.T("No entries"));
      }
      catch (Exception ex)
      {
        this.NoData = true;
        this.UpdateStatus();
        this.ShowErrorStatus();
        //crashreporting
        CrashReporting.ReportError(ex);
      }
    }

    /// <summary>
    /// Groups are added in a fixed order: Rejected, Drafts, Submitted, Approved. Empty categories
    /// are skipped, so a response with only drafts and approved logs gives two groups in that
    /// order.
    /// </summary>
    private void SetUpListItems(APP_DailyLogList dailyLogs)
    {
      List<ItemGroup> list = new List<ItemGroup>();
      if (dailyLogs.RejectedDailyLogs.Any())
        list.Add(ToItemGroup(dailyLogs.RejectedDailyLogs, L.T("Rejected")));
      if (dailyLogs.DraftDailyLogs.Any())
        list.Add(ToItemGroup(dailyLogs.DraftDailyLogs, L.T("Drafts")));
      if (dailyLogs.SubmittedDailyLogs.Any())
        list.Add(ToItemGroup(dailyLogs.SubmittedDailyLogs, L.T("Submitted")));
      if (dailyLogs.ApprovedDailyLogs.Any())
        list.Add(ToItemGroup(dailyLogs.ApprovedDailyLogs, L.T("Approved")));
      this.SetCollectionFromList(list);
    }

    private ItemGroup ToItemGroup(List<APP_CompactDailyLog> logs, string name)
    {
      return new ItemGroup(logs.Select(ToListItem))
      {
        Name = name
      };
    }

    /// <summary>
    /// SubmittedDate is filled from EntryDate, and GetOrderByDate sorts on it, so the descending
    /// order follows entry dates.
    /// </summary>
    private DailyLogListItem ToListItem(APP_CompactDailyLog dailyLog)
    {
      return new DailyLogListItem()
      {
        Name = DateUtilities.FormatDate(dailyLog.EntryDate, false), 
        Data = new DailyLogListItemAuxiliaryData()
        {
          DailyLogID = dailyLog.ID, 
          CreatorRoleID = dailyLog.CreatorRoleID, 
          SubmittedDate = dailyLog.EntryDate
        }, 
        StatusColor = CalbedexColors.UIntToColor(dailyLog.StatusColor), 
        StatusText = dailyLog.StatusText,
        ShowMoreButton = true,
        VerticalDetail = dailyLog.WorkPackageText,
        MoreButtonClicked = new Action<ListItem>(MoreButtonClicked)
      };
    }

    protected override DateTime? GetOrderByDate(ListItem item)
    {
      return ((DailyLogListItemAuxiliaryData)item.Data).SubmittedDate;
    }

    /// <summary>
    /// If the creator role is null, 0 is passed to the action sheet. If the sheet returns false,
    /// nothing is duplicated.
    /// </summary>
    private async void MoreButtonClicked(ListItem item)
    {
      DailyLogListItemAuxiliaryData itemData = (DailyLogListItemAuxiliaryData)item.Data;
      if (!await DailyLogUtilities.ShowDailyLogDuplicateActionSheet(itemData.CreatorRoleID.GetValueOrDefault()))
        return;
      DuplicateDailyLog(itemData.DailyLogID);
    }
  }

  public class DailyLogListItemAuxiliaryData
  {
    public int DailyLogID { get; set; }

    public int? CreatorRoleID { get; set; }

    public DateTime SubmittedDate { get; set; }
  }
}
