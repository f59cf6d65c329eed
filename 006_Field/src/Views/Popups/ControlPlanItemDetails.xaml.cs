/*
 * Shows one inspection point: a heading with the plan name and its type and group, then titled
 * boxes for subject, method, extent, time, acceptance criteria and documentation. Per-zone extent
 * data is loaded asynchronously and inserted under a "Zones" heading. The constructor and every
 * change event from the checklist and control plan outboxes run that load. Cached extents are
 * shown first, and freshly loaded ones replace them only when they differ field by field.
 * DisposePage removes both outbox handlers so the page stops reacting once it is gone.
 */
using Common.Caching.Synchronization;
using Common.Controls;
using Common.UI;
using Common.Utilities;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ControlPlanItemDetails : ExtendedPopupPage
  {
    private int ProjectID { get; }
    /// <summary>
    /// Created on the first non-empty extent list and then reused, so later refreshes swap its
    /// children instead of adding a second zone section.
    /// </summary>
    private StackLayout ExtentDetailsStackLayout;
    private int ControlPlanItemID;


    public ControlPlanItemDetails(int projectID, int controlPlanItemID)
    {
      InitializeComponent();
      ProjectID = projectID;
      ControlPlanItemID = controlPlanItemID;
      (APP_ControlPlan controlPlan, APP_ControlPlanType controlPlanType, APP_ControlPlanGroup controlPlanGroup, APP_ControlPlanItem controlPlanItem) = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(controlPlanItemID);
      if (controlPlan != null && controlPlanType != null && controlPlanGroup != null && controlPlanItem != null)
      {
        MainStack.Children.Add(new Label
        {
          Text = controlPlan.Name,
          TextColor = CalbedexColors.Gray,
          FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
          Margin = new Thickness(10, 10, 10, 0)
        });
        MainStack.Children.Add(new Label
        {
          Text = CalbedexUtil.Join(" · ", controlPlanType.Name, controlPlanGroup.Name),
          TextColor = CalbedexColors.GrayLight,
          FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
          Margin = new Thickness(10, 0, 10, 0)
        });
        AddItem(L.T("Subject"), controlPlanItem.GetSubjectWithNumber());
        AddItem(L.T("Method"), controlPlanItem.Method);
        AddItem(L.T("Extent"), controlPlanItem.Extent);
        AddItem(L.T("Time"), controlPlanItem.Time);
        AddItem(L.T("Acceptance criteria"), controlPlanItem.AcceptCriterion);
        AddItem(L.T("Documentation"), controlPlanItem.Documentation);
        // This async void call is not awaited, so the zone section appears after the constructor
        // returns.
        GetExtents(controlPlanItemID);
      }
      else
        ShowErrorStatus(L.T("The inspection point has been deleted."));

      // The subscriptions are made even when the item is missing, so a change event can still call
      // GetExtents for it.
      Outbox<ChecklistAction>.Instance.Changed2 += ChecklistInstance_Changed;
      Outbox<ControlPlanRegistrationAction>.Instance.Changed2 += ControlPlanInstance_Changed;
    }

    private void ControlPlanInstance_Changed(object sender, ActionStateChangedEventArgs<ControlPlanRegistrationAction> e)
    {
      GetExtents(ControlPlanItemID);
    }

    private void ChecklistInstance_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
    {
      GetExtents(ControlPlanItemID);
    }

    private void ShowErrorStatus(string errorMessage)
    {
      MainStack.Children.Add(new Label
      {
        VerticalOptions = LayoutOptions.CenterAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        HorizontalTextAlignment = TextAlignment.Center,
        Margin = new Thickness(20, 0),
        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
        TextColor = CalbedexColors.Gray,
        Text = errorMessage
      });
    }

    /// <summary>
    /// Works in two steps. First the cached data from GetExtentDataForControlPlanItem is drawn.
    /// Then LoadExtentDataForControlPlanItem's result is compared with it: if they are equal
    /// nothing more happens, otherwise the new list is drawn. A null second result leaves the first
    /// display as is. Errors are reported rather than thrown, since nothing awaits this method.
    /// </summary>
    private async void GetExtents(int controlPlanItemID)
    {
      try
      {
        APP_ControlPlanItemExtentData extents = await ProjectCache.Instance.GetControlPlanItemExtentsCache(ProjectID).GetExtentDataForControlPlanItem(controlPlanItemID);
        if (extents != null)
        {
          UpdateExtentDetailItems(extents.Extents);
        }

        APP_ControlPlanItemExtentData syncExtents = await ProjectCache.Instance.GetControlPlanItemExtentsCache(ProjectID).LoadExtentDataForControlPlanItem(controlPlanItemID);
        // Two null lists count as equal and end the method. A null list against an empty one
        // counts as different, because null Count is not equal to 0.
        if (CompareValues(syncExtents?.Extents, extents?.Extents))
          return;

        if (syncExtents != null)
        {
          UpdateExtentDetailItems(syncExtents.Extents);
        }
      }
      catch (Exception ex)
      {
        CrashReporting.ReportError(ex);
      }
    }

    private void AddItem(string title, string text)
    {
      // Whitespace-only text is treated as empty and shown as a light-gray "None".
      var isNotEmpty = !string.IsNullOrWhiteSpace(text);

      var frame = new StackLayout
      {
        BackgroundColor = CalbedexColors.White,
        Padding = 10,
        Children =
        {
          new Label
          {
            TextColor = isNotEmpty ? CalbedexColors.Black : CalbedexColors.GrayLighter,
            Text = isNotEmpty ? text : L.T("None")
          }
        }
      };

      MainStack.Children.Add(new Label
      {
        Text = title?.ToUpper(),
        TextColor = CalbedexColors.Gray,
        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
        Margin = new Thickness(10, 20, 10, 0)
      });

      MainStack.Children.Add(frame);
    }

    private void UpdateExtentDetailItems(List<APP_ControlPlanItemExtent> detailExtents)
    {
      // An empty list with no section yet is skipped, so no empty "Zones" heading appears. An
      // empty list after the section exists clears its rows but leaves the heading and box in
      // place.
      if (detailExtents.Count == 0 && ExtentDetailsStackLayout == null)
        return;

      if (ExtentDetailsStackLayout == null)
      {
        ExtentDetailsStackLayout = new StackLayout
        {
          BackgroundColor = CalbedexColors.White,
          Padding = 10,
        };
      }

      // Only ExtentDetails and Hairline children are removed. They are collected first because the
      // children collection cannot change while it is being enumerated.
      var viewsToRemove = new List<View>();
      viewsToRemove.AddRange(ExtentDetailsStackLayout.Children.OfType<ExtentDetails>());
      viewsToRemove.AddRange(ExtentDetailsStackLayout.Children.OfType<Hairline>());
      foreach (var viewToRemove in viewsToRemove)
      {
        ExtentDetailsStackLayout.Children.Remove(viewToRemove);
      }

      // Hairlines go only between entries. For example, three extents give extent, hairline,
      // extent, hairline, extent.
      for (int i = 0; i < detailExtents.Count; i++)
      {
        ExtentDetailsStackLayout.Children.Add(new ExtentDetails(detailExtents[i]));
        if (i < detailExtents.Count - 1)
        {
          ExtentDetailsStackLayout.Children.Add(new Hairline());
        }
      }

      // The heading and box go in at indexes 2 and 3 of MainStack. When MainStack holds only what
      // the constructor added, that is right after the two header labels and before the Subject
      // box.
      if (!MainStack.Children.Contains(ExtentDetailsStackLayout))
      {
        MainStack.Children.Insert(2, new Label
        {
          Text = L.T("Zones")?.ToUpper(),
          TextColor = CalbedexColors.Gray,
          FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
          Margin = new Thickness(10, 20, 10, 0)
        });
        MainStack.Children.Insert(3, ExtentDetailsStackLayout);
      }
    }

    /// <summary>
    /// Both extents must be non-null. The first differing field returns false, and donut segments
    /// are compared by their own CompareValues.
    /// </summary>
    private bool CompareValue(APP_ControlPlanItemExtent itemExtent, APP_ControlPlanItemExtent itemExtentToCompare)
    {
      if (itemExtent.ControlPlanItemID != itemExtentToCompare.ControlPlanItemID)
        return false;
      if (itemExtent.ClosedCount != itemExtentToCompare.ClosedCount)
        return false;
      if (itemExtent.OpenCount != itemExtentToCompare.OpenCount)
        return false;
      if (itemExtent.PlannedCount != itemExtentToCompare.PlannedCount)
        return false;
      if (itemExtent.TotalCount != itemExtentToCompare.TotalCount)
        return false;
      if (itemExtent.PercentageText != itemExtentToCompare.PercentageText)
        return false;
      if (itemExtent.ZoneName != itemExtentToCompare.ZoneName)
        return false;
      if (!itemExtent.DonutSegments.CompareValues(itemExtentToCompare.DonutSegments))
        return false;

      return true;
    }

    /// <summary>
    /// Items are paired by position, so the same extents in a different order count as a change and
    /// cause a redraw.
    /// </summary>
    private bool CompareValues(List<APP_ControlPlanItemExtent> itemExtents, List<APP_ControlPlanItemExtent> itemExtentsToCompare)
    {
      if (itemExtents?.Count != itemExtentsToCompare?.Count)
        return false;

      for (int i = 0; i < itemExtents?.Count; i++)
      {
        if (!CompareValue(itemExtents[i], itemExtentsToCompare[i]))
          return false;
      }

      return true;
    }

    /// <summary>
    /// The outbox instances are shared, so without this they would keep calling GetExtents on a
    /// disposed page.
    /// </summary>
    protected override void DisposePage()
    {
      Outbox<ChecklistAction>.Instance.Changed2 -= ChecklistInstance_Changed;
      Outbox<ControlPlanRegistrationAction>.Instance.Changed2 -= ControlPlanInstance_Changed;
      base.DisposePage();
    }
  }
}
