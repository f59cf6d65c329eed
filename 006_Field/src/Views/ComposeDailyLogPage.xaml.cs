/*
 * Builds and runs a page that composes, edits or shows a daily log. It turns the view model's
 * template and stored property values into form sections displayed by EditView. Each type template
 * becomes one section keyed by its type ID. Each instance of a type gets a header entry whose UID
 * is the type instance ID, followed by property entries whose UIDs are instance IDs built from the
 * type ID, property master ID and type instance ID, so finding, removing and collapsing entries
 * all work by matching those UIDs. Entry callbacks send edits to the view model, which holds the
 * property values and the list of visible instance IDs, and a DataChanged event from it rebuilds
 * the toolbar and every section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Controls.Form;
using Field.Models;
using Field.Service;
using Field.Utilities;
using static Field.Utilities.DailyLogDataRecovery;
using Field.ViewModels;
using Field.Views.Popups;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Common.Views.Popups;
using Common.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Views
{
  public partial class ComposeDailyLogPage : ExtendedContentPage, IComposePage
  {
    /// <summary>
    /// Holds all log state; both constructors create it before SetupUI, which subscribes to its
    /// events and binds it to the page.
    /// </summary>
    private readonly ComposeDailyLogViewModel ViewModel;

    public Action<RegistrationSentResult> RegistrationSentCallback { get; set; }
        
    public ComposeDailyLogPage(int existingDailyLogID = 0, bool isDuplicateDailyLog = false)
    {
      ViewModel = new ComposeDailyLogViewModel(existingDailyLogID, isDuplicateDailyLog);

      SetupUI();
    }

    /// <summary>
    /// Rebuilds the page from a recovery data container instead of from an ID, then runs the same
    /// SetupUI path.
    /// </summary>
    public ComposeDailyLogPage(DailyLogRecoveryDataContainer recoveryDataContainer)
    {
      ViewModel = new ComposeDailyLogViewModel(recoveryDataContainer);

      SetupUI();
    }

    /// <summary>
    /// Events are hooked and the view model set before InitializeComponent; toolbar items come last
    /// because they read view model flags such as SendButtonEnabled and CanCreateDrafts.
    /// </summary>
    private void SetupUI()
    {
      ViewModel.TaskSent += ViewModel_SendHandler;
      ViewModel.DataChanged += ViewModel_DataChanged;

      this.SetViewModel(ViewModel);

      InitializeComponent();

      SetupToolbarItems();
    }

    /// <summary>
    /// Called again on every DataChanged, so the whole toolbar list is rebuilt from the current
    /// flags and replaced with SetToolbarItems.
    /// </summary>
    private void SetupToolbarItems()
    {
      NavigationPage.SetBackButtonTitle(this, L.T("Back"));
      List<ExtendedToolbarItem> toolbarItems = new List<ExtendedToolbarItem>();
      
      // Only iOS gets a close button; on other platforms the hardware back button reaches the same
      // CancelHandler through OnBackButtonPressed.
      if (Device.RuntimePlatform == Device.iOS)
      {
        toolbarItems.Add(ToolbarExtensions.CreateCloseButton(new ClickCommand(CancelHandler)));
      }

      if (ViewModel.SendButtonEnabled)
      {
        ExtendedToolbarItem toolbarItem = new ExtendedToolbarItem
        {
          Text = ViewModel.SendLabel,
          IconImageSource = "Send.png",
          Order = ToolbarItemOrder.Primary,
          Priority = 1,
          Command = ViewModel.SendCommand
        };

        toolbarItems.Add(toolbarItem);
      }

      if (ViewModel.CanCreateDrafts)
      {
        // Draft and submitted logs use the same SaveAsDraft command; only the label changes below
        // ("Save changes" for drafts, "Move to drafts" for submitted logs, otherwise "Save
        // draft").
        ExtendedToolbarItem draftItem = new ExtendedToolbarItem
        {
          Text = L.T("Save draft"),
          Order = ToolbarItemOrder.Secondary,
          Command = new ClickCommand(async () => await ViewModel.SaveAsDraft())
        };

        if (ViewModel.IsDraftDailyLog)
        {
          draftItem.Text = L.T("Save changes");
        }
        else if (ViewModel.IsSubmittedDailyLog)
        {
          draftItem.Text = L.T("Move to drafts");
        }

        toolbarItems.Add(draftItem);
      }

      SetToolbarItems(toolbarItems);
    }

    /// <summary>
    /// Produces the full section list assigned to EditView.Items: an optional rejection section,
    /// then the general section (photos, work package, date), then one section per type template.
    /// </summary>
    private List<FormSection> GetEditItems()
    {
      var formSections = new List<FormSection>();
      NavigateMultiLineFormEntry responsibleEntry;
      DailyLogDateFormEntry dateEntry;

      FormSection rejectionSection = null;
      FormSection generalSection = new FormSection
      {
        Children = new List<FormEntry>()
      };
      
      // The rejection banner appears only when the rejection text has non-whitespace content.
      if (!string.IsNullOrWhiteSpace(ViewModel.NewDailyLog.RejectedDescription))
      {
        rejectionSection = GetRejectedDailyLogDescriptionSection(ViewModel.NewDailyLog.RejectedDescription);
      }

      // The EditView header is kept, with a top margin, only for submitted logs that can be moved
      // to drafts; in every other case it is removed.
      if (ViewModel.IsSubmittedDailyLog && ViewModel.CanCreateDrafts)
      {
        EditView.Margin = new Thickness(0, 15, 0, 0);
      }
      else
      {
        EditView.Header = null;
      }
      
      // Photos are left out only for a read-only log with no photos, so a read-only log still
      // shows photos it already has.
      if (!ViewModel.IsReadOnlyDailyLog || ViewModel.Photos.Any())
      {
        PhotoFormEntry photosEntry = new PhotoFormEntry(this, new PhotoManager { IncludeFieldActions = false }, ViewModel, nameof(ViewModel.Photos), nameof(ViewModel.ShowPhotos))
        {
          // Deleting a photo marks the log changed, so closing afterwards asks before discarding.
          ItemDeleted = deletedDocument =>
          {
            SetIsChanged();
          },
          IsReadOnly = ViewModel.IsReadOnlyDailyLog
        };

        generalSection.Children.Add(photosEntry);
      }

      NavigateMultiLineFormEntry GetResponsibleNameEntry()
      {
        var entry = new NavigateMultiLineFormEntry(ViewModel, nameof(ViewModel.ResponsibleNameFormatted), nameof(ViewModel.ShowResponsible))
        {
          Label = L.T("Work package"),
          IsRequired = true
        };

        return entry;
      }

      DailyLogDateFormEntry GetDateEntry()
      {
        var entry = new DailyLogDateFormEntry(ViewModel, nameof(ViewModel.SubmittedDate), "ShowSubmittedDate")
        {
          Label = L.T("Date"),
          IsRequired = true,
          IsReadOnly = ViewModel.IsReadOnlyDailyLog
        };

        return entry;
      }
      
      responsibleEntry = GetResponsibleNameEntry();
      
      generalSection.Children.Add(responsibleEntry);

      dateEntry = GetDateEntry();
      
      generalSection.Children.Add(dateEntry);

      // Read-only logs get no handlers on these entries. Editable logs get the date picker, and
      // the work package can be picked only on new logs; otherwise it is locked.
      if (!ViewModel.IsReadOnlyDailyLog)
      {
        dateEntry.ShowDateTimePickerClicked = ShowDateTimePickerClicked;

        if (ViewModel.IsNew)
        {
          responsibleEntry.Clicked = Responsible_Tapped;
        }
        else
        {
          responsibleEntry.IsReadOnly = true;
        }
      }

      // Section order is fixed: rejection first, then general, then the type sections.
      if (rejectionSection != null)
      {
        formSections.Add(rejectionSection);
      }

      formSections.Add(generalSection);

      formSections.AddRange(GetDailyLogTypeFormSections());

      return formSections;
    }

    /// <summary>
    /// Opens the date picker with days blocked for the chosen work package, so a work package must
    /// be selected first.
    /// </summary>
    private void ShowDateTimePickerClicked(DateTime dateSelected, Action<DateTime> onDateSelected)
    {
      if (ViewModel.Responsible == null)
      {
        DisplayAlert(null, L.T("Please select a work package"), L.T("OK"));
      }
      else
      {
        var unselectableDates = new List<DateTime>();
        // A day is blocked when CanSelectDate rejects an existing entry and that entry covers the
        // current work package ID.
        foreach (var dailyLogEntry in ViewModel.ExistingDailyLogEntries)
        {
          if (!ViewModel.CanSelectDate(dailyLogEntry))
          {
            // GetValueOrDefault turns a missing work package ID into 0 before the Contains check.
            if (dailyLogEntry.WorkPackageIDs.Contains(ViewModel.Responsible.Role.WorkPackageID.GetValueOrDefault()))
            {
              unselectableDates.Add(dailyLogEntry.EntryDate);
            }
          }
        }

        // The preselected date is dropped when its day is blocked, unless it equals
        // OriginalSelectedDate (compared as full DateTime values). An existing log's own day is
        // therefore in the blocked list but stays preselected when editing it.
        bool defaultDateUnselectable = unselectableDates.Any(x => x.Date == dateSelected.Date) &&
                                       dateSelected != ViewModel.OriginalSelectedDate;

        MainThread.BeginInvokeOnMainThread(() =>
        {
          DateTime? dateValue = defaultDateUnselectable ? (DateTime?)null : dateSelected;
          // onDateSelected is handed straight to the popup, so the date entry receives the picked
          // date; the template's maximum and minimum dates bound the choice.
          DatePickerPopup.Show(dateValue, unselectableDates, onDateSelected, ViewModel.Template.MaximumDate,
            ViewModel.Template.MinimumDate);
        });
      }
    }

    /// <summary>
    /// Wraps the rejection text in a single small heading entry, with 7 top padding on Android and
    /// 15 elsewhere.
    /// </summary>
    private FormSection GetRejectedDailyLogDescriptionSection(string description)
    {
      HeadingEntry descriptionHeading = new HeadingEntry
      {
        Value = description,
        BackgroundColor = CalbedexColors.Yellow,
        TopPadding = Device.RuntimePlatform == Device.Android ? 7 : 15,
        TextSize = NamedSize.Small,
        IsSmallCapsiOS = false
      };

      return new FormSection()
      {
        Children = descriptionHeading.Yield<FormEntry>().ToList()
      };
    }

    /// <summary>
    /// Gesture handler that saves the log as a draft through the view model.
    /// </summary>
    private void OnTapGestureRecognizerTapped(object sender, EventArgs args)
    {
      ViewModel.SaveAsDraft();
    }

    //entry.UID in case of task type header entryheader - contains type instance ID (timestamp)
    //entry.UID in case of task - contains instance ID
    private List<FormEntry> GetDailyLogTypeInstanceEntries(APP_DailyLogTypeTemplate typeTemplate, string typeInstanceID, int instanceIndex)
    {
      //NOTE ID can't be used as UID for entries because the IDs are the same as the ones from the main task form
      var entries = new List<FormEntry>();

      // The instance name combines the type name with its 1-based position, the same helper used
      // when renumbering after a delete.
      string instanceName = ChecklistUtilities.GetDynamicInstanceName(typeTemplate.Name, instanceIndex);
      var instanceHeadingEntry = GetDailyLogTypeInstanceHeader(typeInstanceID, instanceName, typeTemplate);
      entries.Add(instanceHeadingEntry);

      // Read-only logs get no property entries: the header starts collapsed and shows a name/value
      // summary of visible properties that have a non-empty display value.
      if (ViewModel.IsReadOnlyDailyLog)
      {
        List<(string, string)> valueSummary = new List<(string, string)>();

        foreach (ViewPropertyDefinition viewPropertyDefinition in ViewModel.GetVisiblePropertyDefinitions(typeTemplate, typeInstanceID))
        {
          string instanceID = DailyLogUtilities.GetInstanceID(typeTemplate.ID, viewPropertyDefinition.MasterID, typeInstanceID);
          var value = ViewModel.GetPropertyDisplayValue(viewPropertyDefinition, instanceID);
          if (!string.IsNullOrEmpty(value))
          {
            valueSummary.Add(new ValueTuple<string, string>(viewPropertyDefinition.Name, value));
          }
        }

        instanceHeadingEntry.Value = GetInstanceSummaryFormattedString(valueSummary);
        instanceHeadingEntry.ValueSummary = valueSummary;
        instanceHeadingEntry.IsExpanded = false;
      }
      else
      {
        // Editable logs get one entry per flattened property, including nested children. Entries
        // are created with createNewIfNeeded set, and then hidden or shown by
        // ShowVisibleItemsOnly.
        foreach (ViewPropertyDefinition viewPropertyDefinition in GetTypeViewPropertyDefinitionsFlattened(typeTemplate))
        {
          var instanceID = DailyLogUtilities.GetInstanceID(typeTemplate.ID, viewPropertyDefinition.MasterID, typeInstanceID);

          entries.Add(GetPropertyEntry(viewPropertyDefinition, instanceID, viewPropertyDefinition.IsRequired, true));
        }

        ShowVisibleItemsOnly(entries, typeTemplate, typeInstanceID);
      }

      return entries;
    }

    private List<ViewPropertyDefinition> GetTypeViewPropertyDefinitions(APP_DailyLogTypeTemplate type)
    {
      // Read-only logs keep inactive properties; editable logs offer only active ones.
      return type.Properties.Where(property => ViewModel.IsReadOnlyDailyLog || property.IsActive).ToList();
    }

    private IEnumerable<ViewPropertyDefinition> GetTypeViewPropertyDefinitionsFlattened(APP_DailyLogTypeTemplate type)
    {
      return TaskUtilities.GetChildrenRecursively(GetTypeViewPropertyDefinitions(type));
    }

    private List<string> GetUniqueTypeInstanceIDs(APP_DailyLogTypeTemplate typeTemplate)
    {
      // Keeps stored values whose instance ID is valid and belongs to this type (first part),
      // takes the type instance ID (third part), and removes duplicates; the sort order here sets
      // the instance numbering.
      return ViewModel.NewDailyLog.PropertyValues
        .Where(v => DailyLogUtilities.IsValidInstanceID(v.InstanceID) && DailyLogUtilities.ParseInstanceID(v.InstanceID).Item1 == typeTemplate.ID)
        .Select(v => DailyLogUtilities.ParseInstanceID(v.InstanceID).Item3)
        .Distinct()
        .OrderBy(typeInstanceID => DailyLogUtilities.ParseTypeInstanceID(typeInstanceID).Item2) // Parse 2nd value which is the DateTime.ToJSONstring() which can be correctly sorted
        .ToList();
    }

    /// <summary>
    /// Builds one section per type template, whichever of the three cases below applies, so every
    /// type ID always has a section for later lookups.
    /// </summary>
    private List<FormSection> GetDailyLogTypeFormSections()
    {
      // Each section represents a type inside the daily log form
      //FormSection UID is the type ID
      var formSections = new List<FormSection>();

      foreach (APP_DailyLogTypeTemplate typeTemplate in ViewModel.Template?.TypeTemplates ?? new List<APP_DailyLogTypeTemplate>())
      {
        var entries = new List<FormEntry>();
        HeadingEntry headingEntry = new HeadingEntry { Value = typeTemplate.Name };
        var uniqueTypeInstanceIDs = GetUniqueTypeInstanceIDs(typeTemplate);

        if (uniqueTypeInstanceIDs.Any())
        {
          var propertyDefinitionEntries = new List<FormEntry>();

          for (int i = 0; i < uniqueTypeInstanceIDs.Count; i++)
          {
            // Instances are numbered i + 1; for type instance IDs [a, b], a becomes instance 1 and
            // b instance 2.
            propertyDefinitionEntries.AddRange(GetDailyLogTypeInstanceEntries(typeTemplate, uniqueTypeInstanceIDs[i], i + 1));
          }

          // True when any built entry's UID maps to a value with content. In read-only mode the
          // list holds only headers, whose UIDs are type instance IDs.
          bool hasSavedValues = propertyDefinitionEntries.Any(entry => DailyLogUtilities.HasAnyValue(ViewModel.GetInstancePropertyValue(entry.UID)));

          // Check IsDeleted first for short circuit because other conditions don't matter if deleted
          if (!typeTemplate.IsDeleted || ((hasSavedValues && !ViewModel.IsDuplicatedDailyLog) || ViewModel.IsReadOnlyDailyLog))
          {
            // A deleted type is shown only if it has saved values in a log that is not a
            // duplicate, or if the log is read-only. When the condition fails, the section below
            // is still added but empty.
            entries.Add(headingEntry);
            entries.AddRange(propertyDefinitionEntries);

            // Multi-entry types on editable logs get an "Add" button after their instances.
            if (typeTemplate.IsMultiEntry && !ViewModel.IsReadOnlyDailyLog)
            {
              entries.Add(GetDynamicAddButtonEntry(typeTemplate));
            }
          }
        }
        else if (typeTemplate.AddByDefault && !typeTemplate.IsDeleted && ViewModel.IsNew && !ViewModel.IsDuplicatedDailyLog && !ViewModel.IsReadOnlyDailyLog && !ViewModel.IsRecoveredDailyLog)
        {
          // Add section with all properties from type to host type instance
          entries.Add(headingEntry);
          // New, editable logs that are neither duplicated nor recovered start with one generated
          // instance of each AddByDefault type; a fresh type instance ID is made for it.
          entries.AddRange(GeneratePropertyDefinitionFormEntriesForType(typeTemplate));

          if (typeTemplate.IsMultiEntry && !ViewModel.IsReadOnlyDailyLog)
          {
            entries.Add(GetDynamicAddButtonEntry(typeTemplate));
          }
        }
        else if (!ViewModel.IsReadOnlyDailyLog && !typeTemplate.IsDeleted)
        {
          //Add type entry plus (+) button
          entries.Add(GetDynamicEntry(typeTemplate));
        }

        // The section UID is the type ID as a string. Expand, add and delete find their section by
        // this value.
        formSections.Add(new FormSection
        {
          Children = entries,
          UID = typeTemplate.ID.ToString()
        });
      }

      return formSections;
    }

    /// <summary>
    /// The plus entry creates the first instance; passing false makes AddNewDynamicInstanceEntries
    /// clear and rebuild the section.
    /// </summary>
    private DynamicEntry GetDynamicEntry(APP_DailyLogTypeTemplate typeTemplate)
    {
      var entry = new DynamicEntry
      {
        Label = typeTemplate.Name,
        CellAccessory = AccessoryType.Plus,
        Clicked = () => AddNewDynamicInstanceEntries(typeTemplate, false)
      };

      return entry;
    }

    /// <summary>
    /// The add button appends another instance after the existing ones; passing true makes the new
    /// instance number follow the current count.
    /// </summary>
    private DynamicAddButtonEntry GetDynamicAddButtonEntry(APP_DailyLogTypeTemplate typeTemplate)
    {
      var entry = new DynamicAddButtonEntry
      {
        Value = string.Format(L.T("Add '{0}'"), typeTemplate.Name),
        Clicked = () => AddNewDynamicInstanceEntries(typeTemplate, true),
        TextColor = CalbedexColors.CalbedexGreen
      };

      return entry;
    }

    /// <summary>
    /// Toggles one instance between its property entries and a collapsed header that shows a value
    /// summary.
    /// </summary>
    private void ExpandOrCollapseInstanceEntries(DailyLogTypeHeaderEntry entry, string typeInstanceID,
      APP_DailyLogTypeTemplate typeTemplate)

    {
      List<ViewPropertyDefinition> viewPropertyDefinitions = ViewModel.GetVisiblePropertyDefinitions(typeTemplate, typeInstanceID);

      if (entry.IsExpanded)
      {
        // Contains works because every property UID embeds the type instance ID; the header and
        // the add button are skipped below so the instance can still be reopened and extended.
        List<FormEntry> entriesToCollapse = EditView.AllEntries.Where(formEntry => formEntry.UID.Contains(typeInstanceID)).ToList();

        foreach (FormEntry entityToRemove in entriesToCollapse)
        {
          //Don't collapse the header and don't remove the Add task type button
          if (entry.UID != entityToRemove.UID && !(entityToRemove is DynamicAddButtonEntry))
          {
            EditView.RemoveEntry(entityToRemove.UID);
          }
        }

        List<(string, string)> valueSummary = new List<(string, string)>();
        foreach (ViewPropertyDefinition viewPropertyDefinition in viewPropertyDefinitions)
        {
          string instanceID = DailyLogUtilities.GetInstanceID(typeTemplate.ID, viewPropertyDefinition.MasterID, typeInstanceID);
          string value = ViewModel.GetPropertyDisplayValue(viewPropertyDefinition, instanceID);

          if (!string.IsNullOrEmpty(value))
          {
            valueSummary.Add(new ValueTuple<string, string>(viewPropertyDefinition.Name, value));
          }
        }

        entry.Value = GetInstanceSummaryFormattedString(valueSummary);
        entry.ValueSummary = valueSummary;
        // The summary is computed only from visible properties with non-empty display values, the
        // same rule used for read-only logs.
        entry.IsExpanded = !entry.IsExpanded;
      }
      else
      {
        //We have to add the type instance entries under the correct type, in case there are more than one type with the same header ID

        var propertyDefinitionEntries = new List<FormEntry>();

        // Expanding recreates entries only for currently visible properties, without
        // createNewIfNeeded.
        foreach (ViewPropertyDefinition viewPropertyDefinition in viewPropertyDefinitions)
        {
          string instanceID = DailyLogUtilities.GetInstanceID(typeTemplate.ID, viewPropertyDefinition.MasterID, typeInstanceID);
          propertyDefinitionEntries.Add(GetPropertyEntry(viewPropertyDefinition, instanceID, viewPropertyDefinition.IsRequired));
        }

        // Looks up the header's position within this type's section, because several types can
        // share a header ID; the new entries go directly below it. First throws if the section is
        // missing.
        var index = EditView.Items.First(section => section.UID.Equals(typeTemplate.ID.ToString())).Children.IndexOf(entry);
        EditView.AddEntries(typeTemplate.ID.ToString(), propertyDefinitionEntries, index + 1);
        entry.IsExpanded = !entry.IsExpanded;
      }

      EditView.NotifyItemsChanged();
    }

    /// <summary>
    /// Asks for confirmation, then removes the instance's entries, stored values and visible IDs,
    /// renumbers the remaining instances, and marks the log changed.
    /// </summary>
    private async void DeleteDynamicInstanceEntries(string typeInstanceID, string dynamicInstanceName, APP_DailyLogTypeTemplate typeTemplate)
    {
      var title = string.Format(L.T("Are you sure you want to delete '{0}'?"), dynamicInstanceName);

      if (!await DisplayAlert(title, null, L.T("Delete"), L.T("Cancel")))
      {
        return;
      }

      //Remove FormView instance entries
      IEnumerable<FormEntry> entriesToRemove = EditView.AllEntries.Where(formView => formView.UID.Contains(typeInstanceID)).ToList();

      foreach (FormEntry entryToRemove in entriesToRemove)
      {
        // Every entry whose UID contains the type instance ID goes: the header and all of its
        // property entries.
        EditView.RemoveEntry(entryToRemove.UID, false);
      }

      //Remove property values
      ViewModel.NewDailyLog.PropertyValues.RemoveAll(value => value.InstanceID?.Contains(typeInstanceID) ?? false);

      //Remove entry ids from visible entry list
      ViewModel.VisibleEntryInstanceIDs.RemoveAll(instanceID => instanceID.Contains(typeInstanceID));

      //Rename the number part of task name
      var index = 0;
      // Stays true only if no instance header is left in the section after removal.
      var removedHeader = true;

      // A missing section yields an empty list rather than an exception.
      var entries = EditView.Items.FirstOrDefault(section => section.UID.Equals(typeTemplate.ID.ToString()))?.Children ?? new List<FormEntry>();

      foreach (DailyLogTypeHeaderEntry subHeader in entries.Where(entry => entry is DailyLogTypeHeaderEntry))
      {
        // Remaining headers are renamed in order; deleting instance 2 of 1, 2, 3 leaves names 1
        // and 2.
        subHeader.HeaderDisplayValue = ChecklistUtilities.GetDynamicInstanceName(typeTemplate.Name, ++index);
        removedHeader = false;
      }

      //The last subheader was deleted, so we have to delete all entries under the parent and recreate the add entry
      if (removedHeader)
      {
        // UIDs are copied with ToList before any removal. This clears the heading and the add
        // button, and then the plus entry is restored, bringing the section back to its empty
        // state.
        foreach (var uid in entries.Select(d => d.UID).ToList())
        {
          EditView.RemoveEntry(uid, false);
        }

        EditView.AddEntry(typeTemplate.ID.ToString(), GetDynamicEntry(typeTemplate));
      }

      SetIsChanged();

      // Recovery data is saved after every structural change, so a later recovery reflects the
      // delete.
      ViewModel.SaveRecoveryData();

      EditView.NotifyItemsChanged();
    }

    private void AddNewDynamicInstanceEntries(APP_DailyLogTypeTemplate typeTemplate, bool hasExistingEntries)
    {
      // First throws if the type's section is not present.
      var entries = EditView.Items.First(s => s.UID == typeTemplate.ID.ToString()).Children;

      if (hasExistingEntries)
      {
        // Counts distinct instances in the section. Property UIDs map to their type instance ID,
        // header UIDs map to themselves, and other entries map to null and are ignored. With two
        // instances of three properties each, the values are a and b, so the count is 2 and the
        // new instance becomes 3.
        var count = entries
          .Select(v =>
          {
            if (DailyLogUtilities.IsValidInstanceID(v.UID))
            {
              (int, int, string) parseInstanceID = DailyLogUtilities.ParseInstanceID(v.UID);
              return parseInstanceID.Item3;
            }
            else if (DailyLogUtilities.IsValidTypeInstanceID(v.UID))
            {
              return v.UID;
            }
            else
            {
              return null;
            }
          })
          .Distinct()
          .Count(s => !string.IsNullOrWhiteSpace(s));

        // Multi-entry sections end with the add button, so new entries go before it (Count − 1);
        // otherwise they are appended at the end.
        var AddEntryBelowEntryNumber = typeTemplate.IsMultiEntry ? entries.Count - 1 : entries.Count;

        EditView.AddEntries(typeTemplate.ID.ToString(), GeneratePropertyDefinitionFormEntriesForType(typeTemplate, ++count), AddEntryBelowEntryNumber);
      }
      else
      {
        //Create type + entries
        var sectionUID = typeTemplate.ID.ToString();
        // First instance: the section's plus entry is cleared and replaced by a heading, one
        // instance and, for multi-entry types, an add button.
        EditView.ClearSectionEntries(sectionUID);
        EditView.AddEntry(sectionUID, new HeadingEntry {Value = typeTemplate.Name});
        EditView.AddEntries(sectionUID, GeneratePropertyDefinitionFormEntriesForType(typeTemplate));

        if (typeTemplate.IsMultiEntry)
        {
          EditView.AddEntry(sectionUID, GetDynamicAddButtonEntry(typeTemplate));
        }
      }

      SetIsChanged();

      ViewModel.SaveRecoveryData();

      EditView.NotifyItemsChanged();
    }

    /// <summary>
    /// The header UID is the type instance ID, which is what collapse, delete and
    /// AddNewDynamicInstanceEntries match on.
    /// </summary>
    private DailyLogTypeHeaderEntry GetDailyLogTypeInstanceHeader(string typeInstanceID, string name, APP_DailyLogTypeTemplate typeTemplate)
    {
      DailyLogTypeHeaderEntry instanceHeadingEntry = new DailyLogTypeHeaderEntry
      {
        HeaderDisplayValue = name,
        UID = typeInstanceID,
        IsExpanded = true,
        ShowDeletebutton = !ViewModel.IsReadOnlyDailyLog
      };

      // HeaderDisplayValue is read at click time, so the confirmation shows the name as renumbered
      // by earlier deletes.
      instanceHeadingEntry.DeleteClicked = () => DeleteDynamicInstanceEntries(typeInstanceID, instanceHeadingEntry.HeaderDisplayValue, typeTemplate);
      instanceHeadingEntry.HeaderClicked = () =>
      {
        ExpandOrCollapseInstanceEntries(instanceHeadingEntry, typeInstanceID, typeTemplate);
      };

      return instanceHeadingEntry;
    }
    
    /// <summary>
    /// Creates a brand-new instance: a generated type instance ID, its header and one entry per
    /// flattened property. A null instanceNumber names it instance 1.
    /// </summary>
    private List<FormEntry> GeneratePropertyDefinitionFormEntriesForType(APP_DailyLogTypeTemplate typeTemplate, int? instanceNumber = null)
    {
      var currentInstanceName = ChecklistUtilities.GetDynamicInstanceName(typeTemplate.Name, instanceNumber ?? 1);
      var typeInstanceID = DailyLogUtilities.GenerateTypeInstanceID();
      var instanceHeadingEntry = GetDailyLogTypeInstanceHeader(typeInstanceID, currentInstanceName, typeTemplate);
      List<FormEntry> formEntries = instanceHeadingEntry.Yield<FormEntry>().ToList();
      // createNewIfNeeded is passed as true so the view model can create value records for the new
      // instance IDs.
      List<FormEntry> propertyEntries = GetTypeViewPropertyDefinitionsFlattened(typeTemplate).Select(pd => GetPropertyDefinitionFormEntry(pd, DailyLogUtilities.GetInstanceID(typeTemplate.ID, pd.MasterID, typeInstanceID), createNewIfNeeded: true)).ToList();
      
      ShowVisibleItemsOnly(propertyEntries, typeTemplate, typeInstanceID);

      formEntries.AddRange(propertyEntries);
      
      return formEntries;
    }

    /// <summary>
    /// The entry UID is the instance ID. Text, segmented and list callbacks all carry that ID, so
    /// edits land on the matching stored value.
    /// </summary>
    private FormEntry GetPropertyEntry(ViewPropertyDefinition viewPropertyDefinition, string instanceID, bool isRequired, bool createNewIfNeeded = false)
    {
      var entry = new RegistrationItemFormEntry 
      {
        Label = viewPropertyDefinition.Name,
        Value = GetPropertyEntryValue(viewPropertyDefinition, instanceID, createNewIfNeeded),
        IsRequired = isRequired,
        UID = instanceID,
        IsReadOnly = ViewModel.IsReadOnlyDailyLog,
      };

      entry.InfoClicked = () => PropertyEntry_InfoClicked(viewPropertyDefinition);

      entry.TextValueChanged = v => PropertyEntry_TextChanged(entry, viewPropertyDefinition, instanceID, v);
      entry.SegmentedControlValueChanged = v => PropertyEntry_SegmentedValueChanged(entry, viewPropertyDefinition, instanceID, v);
      entry.ListButtonClicked = () => PropertyEntry_DataValueClicked(entry, viewPropertyDefinition, instanceID);

      return entry;
    }

    /// <summary>
    /// Opens the work package picker. On editable logs only active subordinates with write
    /// permission are offered, and the current role and work description are passed in.
    /// </summary>
    private async void Responsible_Tapped()
    {
      var subOrdinates = ViewModel.Template.Subordinates;

      if (!ViewModel.IsReadOnlyDailyLog)
      {
        subOrdinates = subOrdinates.Where(x => x.IsActive && x.WritePermission).ToList();
      }

      var page = new SelectDailyLogResponsiblePage(subOrdinates.Select(x => x.Subordinate).ToList(),
        ViewModel.NewTask.ResponsibleRoleID, ViewModel.NewTask.WorkDescriptionID);
      page.ItemSelected += SelectResponsiblePage_OnSelected;
      page.Popped += SelectResponsiblePage_OnPopped;

      await Navigation.PushAsyncFixed(page);
    }

    /// <summary>
    /// Detaches both handlers when the picker closes, whether or not an item was chosen.
    /// </summary>
    private void SelectResponsiblePage_OnPopped(object sender, EventArgs e)
    {
      var page = (SelectDailyLogResponsiblePage)sender;
      page.ItemSelected -= SelectResponsiblePage_OnSelected;
      page.Popped -= SelectResponsiblePage_OnPopped;
    }

    /// <summary>
    /// Setting the work package marks the log changed and saves recovery data before closing the
    /// picker.
    /// </summary>
    private void SelectResponsiblePage_OnSelected(object sender, APP_Subordinate responsible)
    {
      ViewModel.Responsible = responsible;
      ViewModel.IsChanged = true;
      ViewModel.SaveRecoveryData();
      Navigation.PopAsyncFixed();
    }

    /// <summary>
    /// Only the listed value types are supported, and all of them produce the same registration
    /// entry; any other type throws ArgumentOutOfRangeException.
    /// </summary>
    private FormEntry GetPropertyDefinitionFormEntry(ViewPropertyDefinition propertyDefinition, string instanceID, bool createNewIfNeeded = false)
    {
      FormEntry formEntry;

      switch (propertyDefinition.ValueType)
      {
        case PropertyTypeEnum.Text:
        case PropertyTypeEnum.Integer:
        case PropertyTypeEnum.Float:
        case PropertyTypeEnum.DateTime:
        case PropertyTypeEnum.Enum:
        case PropertyTypeEnum.ProjectCompany:
        {
          formEntry = GetPropertyEntry(propertyDefinition, instanceID, propertyDefinition.IsRequired, createNewIfNeeded);
          break;
        }
        default:
        {
          throw new ArgumentOutOfRangeException(nameof(propertyDefinition.ValueType));
        }
      }

      return formEntry;
    }

    private RegistrationItemData GetPropertyEntryValue(ViewPropertyDefinition viewPropertyDefinition, string instanceID, bool createNewIfNeeded = false)
    {
      string value = ViewModel.GetPropertyDisplayValue(viewPropertyDefinition, instanceID, createNewIfNeeded);

      // Segmented options are attached only when CanShowSegmentedControl accepts them; otherwise
      // an empty list is used.
      List<SegmentedControlOption> listOptions = ComposeTaskViewModel.GetSegmentedControlOptions(viewPropertyDefinition);
      RegistrationItemData data = new RegistrationItemData
      {
        Type = TaskUtilities.ToCellValueType(viewPropertyDefinition.ValueType),
        Value = value,
        HasHelpTextOrDocument = TaskUtilities.HasHelpTextOrDocument(viewPropertyDefinition),
        ListOptions = ChecklistUtilities.CanShowSegmentedControl(listOptions) ? listOptions : new List<SegmentedControlOption>()
      };

      return data;
    }

    private void PropertyEntry_TextChanged(RegistrationItemFormEntry entry, ViewPropertyDefinition viewPropertyDefinition, string instanceID, RegistrationItemTextData e)
    {
      // TextIsCompleted is passed along with the new text.
      ViewModel.SetPropertyValue(e.NewTextValue, viewPropertyDefinition, instanceID, e.TextIsCompleted);
    }

    private void PropertyEntry_SegmentedValueChanged(RegistrationItemFormEntry Entry, ViewPropertyDefinition vpd, string instanceID, SegmentedControlOption selectedOption)
    {
      // A null option clears both the stored value and the entry value. Otherwise the entry holds
      // the option ID while the view model stores the option Data as a one-item list.
      string newTextValue = selectedOption?.Data;
      Entry.Value.Value = selectedOption?.ID;
      ViewModel.SetListPropertyValue(new []{ newTextValue }, vpd, instanceID);
      // Changing a conditional property can show or hide other properties of the same instance.
      ShowTemplateConditionalItems(vpd, instanceID);
    }
    
    /// <summary>
    /// Recomputes visibility for every entry of one type instance after a conditional value
    /// changed.
    /// </summary>
    private void UpdateTemplateConditionalItems(int templateTypeID, string typeInstanceID)
    {
      //Find all formentries for type instance

      var formViewsForTypeInstance = EditView.AllEntries.Where(formView => formView.UID.Contains(typeInstanceID)).ToList();

      if (formViewsForTypeInstance.Any())
      {
        //Find related type definition
        var typeDefinition =
          ViewModel.Template?.TypeTemplates.FirstOrDefault(type => type.ID == templateTypeID);

        // typeDefinition is null when no template or matching type exists; that value is passed on
        // unchanged.
        ShowVisibleItemsOnly(formViewsForTypeInstance, typeDefinition, typeInstanceID);
      }
    }

    /// <summary>
    /// Sets each entry's Visible flag from the view model's visible property definitions and
    /// replaces this instance's IDs in VisibleEntryInstanceIDs.
    /// </summary>
    private void ShowVisibleItemsOnly(List<FormEntry> entries, APP_DailyLogTypeTemplate typeTemplate, string typeInstanceID)
    {
      // The visibility change handler is turned off while flags are set and turned back on
      // afterwards.
      EditView.IsVisibleChangedHandlerEnabled = false;
      var updateLayout = false;

      //Find visible properties
      List<ViewPropertyDefinition> visibleProperties = ViewModel.GetVisiblePropertyDefinitions(typeTemplate, typeInstanceID);

      //Update visibility for formentries and invoke UI update only for touched items
      var visibleEntries = new List<string>();
      foreach (FormEntry entry in entries)
      {
        if (entry is DailyLogTypeHeaderEntry)
        {
          continue;
        }

        // Visible means the UID is a valid instance ID whose property master ID matches a visible
        // definition; headers are skipped above and never hidden.
        var isVisible = DailyLogUtilities.IsValidInstanceID(entry.UID) && visibleProperties.Any(item => DailyLogUtilities.ParseInstanceID(entry.UID).viewPropertyMasterID == item.MasterID);

        if (isVisible)
        {
          visibleEntries.Add(entry.UID);
        }

        // Only entries whose flag actually changes are touched, and the layout is refreshed only
        // if at least one changed.
        if (isVisible != entry.Visible)
        {
          updateLayout = true;
          entry.Visible = isVisible;
        }
      }

      //Update visible entry list inside the view model
      ViewModel.VisibleEntryInstanceIDs.RemoveAll(instanceID => instanceID.Contains(typeInstanceID));
      // Old IDs for this type instance are removed first, so the list holds exactly the currently
      // visible entries for it.
      ViewModel.VisibleEntryInstanceIDs.AddRange(visibleEntries);

      EditView.IsVisibleChangedHandlerEnabled = true;

      if (updateLayout)
      {
        EditView.NotifyItemsChanged();
      }
    }

    /// <summary>
    /// Shows a list popup for a property; selection can be multiple when the property is a
    /// multi-select list.
    /// </summary>
    private async void PropertyEntry_DataValueClicked(RegistrationItemFormEntry entry, ViewPropertyDefinition propertyDefinition, string instanceID)
    {
      var page = new SelectItemPopupPage(propertyDefinition.Name, ViewModel.GetListItems(propertyDefinition, instanceID), new SelectItemPopupPage.Configuration
      {
        OrderBy = SortType.Ascending,
        MultiSelect = TaskUtilities.IsMultiSelectList(propertyDefinition)
      });

      // The handlers are variables so Cleanup can detach both, whichever one fires first.
      EventHandler<List<ListItem>> itemsSelectedHandler = null;
        
      EventHandler cancelledHandler = null;

      cancelledHandler = (sender, args) =>
      {
        Cleanup();
      };

      itemsSelectedHandler = (sender, args) =>
      {
        Cleanup();
        List_ItemSelected(entry, propertyDefinition, instanceID, args.Select(x => x.MatchName).ToArray());
      };

      page.ItemsSelected += itemsSelectedHandler;
      page.Cancelled += cancelledHandler;
      await Navigation.PushPopupAsyncFixed(page);
      
      // A local function, callable from the handlers even though it is declared after the await.
      void Cleanup()
      {
        page.Cancelled -= cancelledHandler;
        page.ItemsSelected -= itemsSelectedHandler;
      }
    }

    /// <summary>
    /// Closes the popup, stores the chosen match names, then reads the value back from the view
    /// model for display.
    /// </summary>
    private void List_ItemSelected(RegistrationItemFormEntry entry, ViewPropertyDefinition propertyDefinition, string instanceID, params string[] selectedValues)
    {
      Navigation.PopPopupAsyncFixed();

      ViewModel.SetListPropertyValue(selectedValues, propertyDefinition, instanceID);

      var value = ViewModel.GetPropertyListValue(propertyDefinition, instanceID);
      entry.UpdateDisplayValue(value);
      ShowTemplateConditionalItems(propertyDefinition, instanceID);
    }

    private void PropertyEntry_InfoClicked(ViewPropertyDefinition vpd)
    {
      // Nothing opens when the property has neither help text nor a document; otherwise only the
      // first description file is shown.
      if (!TaskUtilities.HasHelpTextOrDocument(vpd))
      {
        return;
      }

      FieldUtilities.ShowHelpTextAndDocumentPage(this, vpd.DescriptionFiles?.FirstOrDefault(), vpd.Description);
    }

    /// <summary>
    /// Only conditional properties trigger a visibility update; the instance ID gives the type ID
    /// (part 1) and the type instance ID (part 3).
    /// </summary>
    private void ShowTemplateConditionalItems(ViewPropertyDefinition propertyDefinition, string instanceID)
    {
      if (!TaskUtilities.IsConditionalProperty(propertyDefinition))
      {
        return;
      }

      var idParts = DailyLogUtilities.ParseInstanceID(instanceID);
      var templateTypeID = idParts.Item1;
      var typeInstanceID = idParts.Item3;

      UpdateTemplateConditionalItems(templateTypeID, typeInstanceID);
    }

    /// <summary>
    /// Builds the collapsed header text: a bold "Name: " span followed by a dim "Value\n" span for
    /// each pair. ("Crew", "5") gives "Crew: " then "5\n".
    /// </summary>
    private FormattedString GetInstanceSummaryFormattedString(List<(string, string)> valueSummary)
    {
      Span CreateSpan(string text, bool isValue)
      {
        string displayText = isValue ? text + "\n" : text + ": ";
        var span = new Span { Text = displayText };

        if (!isValue)
        {
          span.FontAttributes = FontAttributes.Bold;
        }
        else
        {
          span.TextColor = CalbedexColors.GrayDim;
        }

        return span;
      }

      var instancePropertySpans = GetInstancePropertySpans(valueSummary);
      var result = new FormattedString();

      foreach (var propertySpan in instancePropertySpans)
      {
        // Only Name and Value from each span record are read here.
        result.Spans.Add(CreateSpan(propertySpan.Name, false));
        result.Spans.Add(CreateSpan(propertySpan.Value, true));
      }

      return result;
    }

    /// <summary>
    /// Gets spans for FormattedString on Android and UWP, which don't allow adding to the Text of a span
    /// </summary>
    /// <param name="valueSummary"></param>
    /// <returns></returns>
    private List<DynamicInstancePropertySpan> GetInstancePropertySpans(List<(string, string)> valueSummary)
    {
      // Tracks character ranges within a combined text. For ("Crew", "5"), the name range is (0,
      // 6) and the value "5 " is (6, 8); "\n" is appended, so the next name starts at 9.
      var summaryText = "";
      List<DynamicInstancePropertySpan> spanRanges = new List<DynamicInstancePropertySpan>();

      // A null summary is treated as empty and gives an empty list.
      foreach ((string, string) propertyValueref in valueSummary ?? new List<(string, string)>())
      {
        var (columnName, columnValue) = propertyValueref;
        var name = columnName + ": ";
        var nameStartIndex = summaryText.Length;
        summaryText += name;

        var value = columnValue + " ";
        var valueStartIndex = summaryText.Length;
        summaryText += value + "\n";

        spanRanges.Add(new DynamicInstancePropertySpan
        {
          NameIndices = new ValueTuple<int, int>(nameStartIndex, nameStartIndex + name.Length),
          ValueIndices = new ValueTuple<int, int>(valueStartIndex, valueStartIndex + value.Length),
          Name = columnName,
          Value = columnValue
        });
      }

      return spanRanges;
    }

    /// <summary>
    /// Any view model data change rebuilds the toolbar and replaces every form section.
    /// </summary>
    private void ViewModel_DataChanged(object sender, EventArgs e)
    {
      SetupToolbarItems();
      EditView.Items = GetEditItems();
    }

    private async void CancelHandler()
    {
      // With unsaved changes the user must choose: Discard clears recovery data and closes; Cancel
      // keeps the page open.
      if (ViewModel.IsChanged)
      {
        var items = new List<AlertButton>
        {
          new AlertButton(L.T("Discard changes"), AlertButton.Type.Destroy, async () =>
          {
            DailyLogDataRecovery.Clear();
            await Navigation.PopModalAsyncFixed();
          }),
          new AlertButton(L.T("Cancel"), AlertButton.Type.Cancel, () => {})
        }.ToArray();

        DependencyServiceFactory.AppUtils.DisplayAlert(L.T("Do you want to discard your changes?"), null, items);
      }
      else
      {
        // Without changes, recovery data is cleared and the modal closes immediately.
        DailyLogDataRecovery.Clear();
        await Navigation.PopModalAsyncFixed();
      }
    }

    /// <summary>
    /// After sending, reports a task result carrying the new task's Guid to the caller's callback,
    /// if one is set, and then closes the modal.
    /// </summary>
    private async void ViewModel_SendHandler(object sender, EventArgs e)
    {
      var registrationSentResult = new RegistrationSentResult
      {
        Mode = RegistrationMode.Task,
        Type = RegistrationType.Task,
        Guid = ViewModel.NewTask.Guid
      };

      RegistrationSentCallback?.Invoke(registrationSentResult);

      await Navigation.PopModalAsyncFixed();
    }

    protected override bool OnBackButtonPressed()
    {
      CancelHandler();
      // Returning true suppresses the default back navigation; CancelHandler decides whether and
      // when to close.
      return true;
    }

    /// <summary>
    /// Detaches the view model events that SetupUI attached.
    /// </summary>
    protected override void DisposePage()
    {
      ViewModel.TaskSent -= ViewModel_SendHandler;
      ViewModel.DataChanged -= ViewModel_DataChanged;
    }

    /// <summary>
    /// Marks the log as changed so that closing asks before discarding.
    /// </summary>
    public void SetIsChanged()
    {
      ViewModel.IsChanged = true;
    }
  }
}
