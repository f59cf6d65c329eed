/*
 * Backs a page for composing, viewing or duplicating a daily log. It loads a template and,
 * optionally, an existing log or recovered draft from the web service, exposes the log's property
 * values for editing, and sends the result through the outbox. GetData must finish loading before
 * most members are usable, because SubmittedDate, validation and responsible selection read
 * Template without null checks. Edits flow through the SetPropertyValue overloads and the
 * Responsible and Photos setters, which raise IsChanged and write recovery data. ValidateAndSend
 * and SaveAsDraft check required fields, copy the selected property values onto NewTask and commit
 * it as a TaskAction.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Services;
using Field.Utilities;
using static Field.Utilities.DailyLogDataRecovery;
using Field.Utilities.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.ViewModels
{
	class ComposeDailyLogViewModel : ViewModelBase
	{
		public event EventHandler TaskSent;
		public event EventHandler DataChanged;

		/// <summary>
		/// Start of the current compose session; Init resets it and Send reports the elapsed
		/// seconds to analytics.
		/// </summary>
		DateTime _ComposeStarted = DateTime.Now;

		/// <summary>
		/// Set to true only after GetData has loaded everything it needs, and back to false by
		/// UpdateErrorStatus. It gates SendButtonEnabled, CanCreateDrafts and the NoData state.
		/// </summary>
		bool _HasSufficientTaskData;
		public bool IsDuplicatedDailyLog = false;
		/// <summary>
		/// True for new logs; for existing logs GetData takes it from the responsible subordinate's
		/// WritePermission.
		/// </summary>
		bool _canEditDailyLog;
		public bool IsRecoveredDailyLog = false;
		private bool _IsChanged = false;
		/// <summary>
		/// Lets the first recovery save after a change include photos even when the caller did not
		/// ask for them.
		/// </summary>
		private bool _PhotosSavedToRecovery = false;

		public ICommand SendCommand { get; private set; }

		private FormattedString _draftLabelText = new FormattedString
		{
			Spans = {new Span { Text = L.T("This entry has already been submitted.") + "\n"}
				, new Span { Text = L.T("If you want to revoke it, you can move it to drafts.")}
			}
		};

		public bool HasType
		{
			get
			{
				return Template?.TypeID > 0;
			}
		}

		public bool IsNew
		{
			get { return NewTask.TaskID == 0; }
		}

		public bool IsReadOnlyDailyLog
		{
			get
			{
                // A missing current project does not make the log read-only by the first clause,
                // since null == false is false. CanCreateDrafts, by contrast, treats a missing
                // project as unable to create.
                return UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateDailyLogs == false || IsApprovedDailyLog || IsSubmittedDailyLog || !_canEditDailyLog;
			}
		}

		public bool SendButtonEnabled
		{
			get
			{
				return Template != null && _HasSufficientTaskData && !IsReadOnlyDailyLog;
			}
		}

		public bool IsDraftDailyLog
		{
			get { return NewDailyLog.DailyLogState == DailyLogStateEnum.DraftDailyLog; }
		}

		public bool IsNewDailyLog
		{
			get { return NewDailyLog.DailyLogState == DailyLogStateEnum.NewDailyLog; }
		}

		public bool IsRejectedDailyLog
		{
			get { return NewDailyLog.DailyLogState == DailyLogStateEnum.RejectedDailyLog; }
		}

		public bool IsApprovedDailyLog
		{
			get { return NewDailyLog.DailyLogState == DailyLogStateEnum.ApprovedDailyLog; }
		}

		public bool IsSubmittedDailyLog
		{
			get { return NewDailyLog.DailyLogState == DailyLogStateEnum.SubmittedDailyLog; }
		}

		public bool CanCreateDrafts
		{
			// Drafts need loaded data, a project that allows daily logs, edit permission, and a
			// state other than approved.
			get { return (_HasSufficientTaskData && (UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateDailyLogs ?? false) && (IsSubmittedDailyLog || IsNewDailyLog || IsDraftDailyLog || IsRejectedDailyLog) && _canEditDailyLog); }
		}

		public string DraftButtonText => L.T("Move to drafts");

		public FormattedString DraftLabelText
		{
			get { return _draftLabelText; }
			set	{ _draftLabelText = value; }
		}

		public List<string> VisibleEntryInstanceIDs { get; set; } = new List<string>();

		/// <summary>
		/// Once true, IsChanged stays true through this setter, so later edits cannot clear it.
		/// Only Init writes the backing field directly.
		/// </summary>
		public bool IsChanged
		{
			get
			{
				return _IsChanged;
			}

			set
			{
				if (!IsChanged)
				{
					this._IsChanged = value;
				}
			}
		}

		public APP_PostTask NewTask { get; set; }
		public APP_DailyLogTemplate Template { get; set; }

		APP_DailyLog _NewDailyLog { get; set; }
		public APP_DailyLog NewDailyLog
		{
			get
			{
				if (_NewDailyLog == null)
				{
					_NewDailyLog = new APP_DailyLog
					{
						Attachments = new List<APP_TaskReportEntryAttachment>(),
						PropertyValues = new List<PropertyValue>(),
						DailyLogState = DailyLogStateEnum.NewDailyLog
					};
				}

				return _NewDailyLog;
			}

			set { this._NewDailyLog = value; }
		}

		public List<APP_DailyLogEntryWorkPackageAssociation> ExistingDailyLogEntries { get; set; }
		public List<PropertyValue> ExistingTypeInstanceIDs { get; set; }

		ObservableCollection<DocumentFile> _Photos;
		public ObservableCollection<DocumentFile> Photos
		{
			get { return _Photos ?? new ObservableCollection<DocumentFile>(); }
			set
			{
				// Marks a change when the photo count differs from the previous collection or when
				// any incoming PhotoFile reports IsChanged. The first assignment, while _Photos is
				// still null, counts only the IsChanged check.
				if ((_Photos != null && _Photos.Count != value?.Count) || (value?.OfType<PhotoFile>().Any(p => p.IsChanged) == true))
				{
					this.IsChanged = true;
				}

				_Photos = value;
				OnPropertyChanged(nameof(Photos));
                // Passes true so that the photos themselves are written to recovery along with the
                // other data.
                SaveRecoveryData(true);
			}
		}

		public APP_Subordinate OriginalResponsible;
		APP_Subordinate _Responsible;

        public APP_Subordinate Responsible
		{
			get { return _Responsible; }
			set
			{
				// Skips all work when both the old and the new responsible are null, so clearing
				// an already empty selection has no side effects.
				if (_Responsible == null && value == null)
				{
					return;
				}
				// New logs compare against the role on NewTask and existing logs against the role
				// on NewDailyLog. For example, an existing log with role 12 and a new value with
				// role 12 gives false.
				var isChanged = IsNew && NewTask.ResponsibleRoleID != value?.Role?.RoleID || !IsNew && !(NewDailyLog.ResponsibleRoleID == value?.Role?.RoleID);
				IsChanged = isChanged;

				_Responsible = value;
				// A null responsible writes 0, which ValidateForm then reports as a missing work
				// package.
				NewTask.ResponsibleRoleID = _Responsible?.Role?.RoleID ?? 0;
				NewTask.WorkDescriptionID = _Responsible?.WorkDescriptionID ?? 0;

				OnPropertyChanged(nameof(ResponsibleNameFormatted));

                if (isChanged)
                {
                    // Changing the work package clears the chosen date, so a date valid for the
                    // old responsible is not kept.
                    SubmittedDate = null;
                }
				SaveRecoveryData();
			}
		}

		public DateTime? OriginalSelectedDate { get; set; }

		public DateTime? SubmittedDate
		{
			// Reads through GetPropertyValue with createNewIfNeeded true, so even reading adds an
			// empty entry-date PropertyValue to NewDailyLog when none exists.
			get { return GetPropertyDateValue(Template.EntryDateViewPropertyDefinition); }
			set
			{
				// Only a non-null date that differs from the current one counts as a change;
				// setting null never raises IsChanged.
				IsChanged = value.HasValue && !(SubmittedDate.HasValue && SubmittedDate.Value == (value ?? default(DateTime)));
				SetPropertyValue(value, Template.EntryDateViewPropertyDefinition);
				OnPropertyChanged(nameof(SubmittedDate));
                SaveRecoveryData();
			}
		}

        private string _SendLabel = L.T("Send");
        public string SendLabel
        {
            get
            {
                return _SendLabel;
            }
            set
            {
                _SendLabel = value;
                OnPropertyChanged(nameof(SendLabel));
            }
        }

        public bool ShowResponsible { get => true; }
		public bool ShowSubmittedDate { get => true; }
        public bool ShowPhotos { get => true; }

		public FormattedString ResponsibleNameFormatted
		{
			get
			{
				return DailyLogResponsibleItem.GetSubordinateFormattedString(Responsible);
			}
		}

		public ComposeDailyLogViewModel(int existingDailyLogID, bool isDuplicateDailyLog)
		{
			// Every path starts from a fresh task; GetData may replace it from recovery data or
			// mark it as an update.
			NewTask = TaskUtilities.CreateTask();

			ShowRefreshButton = true;
			_HasSufficientTaskData = false;
			IsDuplicatedDailyLog = isDuplicateDailyLog;

			// GetData is not awaited here, so the view model is returned while loading is still in
			// progress; DataChanged signals when it has finished.
			GetData(existingDailyLogID);

			RefreshCommand = new Command(() =>
			{
				GetData(existingDailyLogID);
			});
		}

		public ComposeDailyLogViewModel(DailyLogRecoveryDataContainer recoveryDataContainer)
		{
			NewTask = TaskUtilities.CreateTask();

			ShowRefreshButton = true;
			_HasSufficientTaskData = false;
			IsRecoveredDailyLog = true;

			// An ID of 0 skips fetching an existing log, so the recovered container supplies the
			// task and the log.
			GetData(0, recoveryDataContainer);

			RefreshCommand = new ClickCommand(() =>
			{
                GetData(0, recoveryDataContainer);
			});
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();
			((IOutbox)Outbox<TaskAction>.Instance).UnlockAction(NewTask?.Guid);
		}

		private void Init()
		{
			_ComposeStarted = DateTime.Now;

			NewTask.ProjectID = ProjectCache.Instance.ProjectID;
			SendCommand = new ClickCommand(() =>
			{
				ValidateAndSend();
			});

			SendLabel = L.T("Send");
			PageTitle = L.T("Daily log");

            // An existing TaskID turns the outbox action into an update.
            if (!IsNew)
			{
				NewTask.Action = TaskActionEnum.Update;
			}

			SetResponsible();

			OnPropertyChanged(nameof(SubmittedDate));
			// Setting the responsible and notifying the date above can raise IsChanged. Resetting
			// it here means loading does not count as an edit, while a recovered log stays marked
			// as changed.
			_IsChanged = IsRecoveredDailyLog;
		}

		private void UpdateStatus()
		{
			NoDataText = null;
			NoDataDetail = null;
			// NoData is set when the template has no type ID or when loading has not succeeded.
			// The messages below are chosen only in the second case.
			NoData = !HasType || !_HasSufficientTaskData;

			if (!_HasSufficientTaskData)
			{
				if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
				{
					// No network
					NoDataText = L.T("No connection");
					NoDataDetail = L.T("Make sure that you have an internet connection.");
				}
				else
				{
					// Something went wrong
					NoDataText = L.T("An error occurred");
				}
			}

			OnPropertyChanged(nameof(SendButtonEnabled));
			SetStatusChanged();
		}

		public async Task SaveAsDraft()
		{
			// The draft action is set only after validation passes, and field checks are skipped.
			// Date and work package are still required.
			if (!await ValidateForm(true))
			{
				return;
			}

			NewTask.Action = TaskActionEnum.SaveDraftDailyLog;

			// Validates a second time with the same skip flag before building and sending the
			// task.
			await ValidateAndSend(true);
		}

		public async Task ValidateAndSend(bool skipFieldValidation = false)
		{
			if (!await ValidateForm(skipFieldValidation))
			{
				return;
			}

			// Submitted logs send every property value. Other logs send only values whose instance
			// belongs to a visible entry, plus the base entry-date value matched by its MasterID.
			var properties = IsSubmittedDailyLog
				? NewDailyLog.PropertyValues
				: NewDailyLog.PropertyValues
					.Where(p => VisibleEntryInstanceIDs.Contains(p.InstanceID)
								|| p.MasterID == Template.EntryDateViewPropertyDefinition.MasterID)
					.ToList();

			NewTask.Properties.AddRange(properties);

			Send();
		}

		private void Send()
		{
			// Reports the seconds since _ComposeStarted, for example 95 for a session started 1
			// minute 35 seconds earlier.
			Analytics.TrackEvent("Registration", "Send", "Task", Convert.ToInt32((DateTime.Now - _ComposeStarted).TotalSeconds));

            NewTask.Photos = Photos?.Select(x => x.ToPostPhoto(true))?.ToList();
            // The task title is the submitted date formatted by FormatDate.
            NewTask.Title = SubmittedDate.FormatDate(false);

			var action = new TaskAction(NewTask, null, null, null, null, false, false, Photos);
			Outbox<TaskAction>.Instance.CommitAction(action);

			TaskSent?.Invoke(this, EventArgs.Empty);

			// Recovery data is cleared only after the action has been committed and TaskSent
			// raised.
			DailyLogDataRecovery.Clear();

		}

		private async Task<bool> ValidateForm(bool skipFieldValidation)
		{
			var missingFields = new List<(string Name, bool Header)>();

			// The entry date is looked up without creating a value, so a missing one is reported
			// rather than added.
			if (GetPropertyValue(Template.EntryDateViewPropertyDefinition, null, false)?.DateValue == null)
			{
				missingFields.Add((L.T("Date"), false));
			}

			if (NewTask.ResponsibleRoleID <= 0)
			{
				missingFields.Add((L.T("Work package"), false));
			}

			// For drafts, the per-entry field checks below are skipped.
			if (skipFieldValidation)
			{
				return await MissingFieldCheck(missingFields);
			}

			var currentEntryTypeName = "";
			var currentEntryIndex = 0;
			var currentFieldGroupName = "";
			var currentEntryNumber = 1;
			var instanceIDPropertyGroups = new List<PropertyValue>();

			// Builds a flat list in which values with a valid instance ID are grouped by the first
			// part of the parsed ID, the daily log type. Within each group they are ordered by the
			// second part of the parsed type-instance ID.
			foreach (var pv in NewDailyLog.PropertyValues.Where(pv => DailyLogUtilities.IsValidInstanceID(pv.InstanceID))
																.GroupBy(pv => DailyLogUtilities.ParseInstanceID(pv.InstanceID).Item1))
			{
				var propertyValues = pv.OrderBy(p => DailyLogUtilities.ParseTypeInstanceID(DailyLogUtilities.ParseInstanceID(p.InstanceID).Item3).Item2);

				instanceIDPropertyGroups.AddRange(propertyValues);
			}

			foreach (var instanceIDGroup in instanceIDPropertyGroups)
			{
				(var dailyLogTypeID, var viewPropertyMasterID, var typeInstanceID) = DailyLogUtilities.ParseInstanceID(instanceIDGroup.InstanceID);
				var template = Template.TypeTemplates.FirstOrDefault(x => x.ID == dailyLogTypeID)?.Name;

				// Entry numbers restart when the type changes: the counter is set to 0 and the
				// increment below brings it to 1. For type 5 with instances a, a, b followed by
				// type 7 with instance c, the numbers are 1, 1, 2, 1.
				if (currentEntryIndex > 0 && currentEntryIndex != dailyLogTypeID)
				{
					currentEntryNumber = 0;
				}

				if (!string.IsNullOrEmpty(currentEntryTypeName) && currentEntryTypeName != typeInstanceID)
				{
					currentEntryNumber++;
				}

				currentEntryTypeName = typeInstanceID;
				currentEntryIndex = dailyLogTypeID;

				var dailyLogTemplate = Template.TypeTemplates.FirstOrDefault(typeTemplate => typeTemplate.ID == dailyLogTypeID);
				var propertyDefinition = dailyLogTemplate?.Properties.FirstOrDefault(property => property.MasterID == viewPropertyMasterID
																 && property.IsActive && !property.IsDeleted);
				var propertyValue = GetInstancePropertyValue(instanceIDGroup.InstanceID);

				// A field is missing when its type template exists, its definition is required,
				// active and not deleted, and its value holds nothing.
				if (template != null &&
					propertyDefinition?.IsRequired == true &&
					propertyDefinition.IsActive && !propertyDefinition.IsDeleted &&
					!propertyValue.HasAnyValue())
				{
					// Adds one header per entry instance before its first missing field, so
					// several missing fields of one entry share a single heading.
					if (currentFieldGroupName != typeInstanceID)
					{
						var instanceName = string.Format("{0} {1}", currentEntryNumber, template);
						missingFields.Add((instanceName, true));
						currentFieldGroupName = typeInstanceID;
					}
					missingFields.Add((propertyDefinition.Name, false));
				}
			}

			return await MissingFieldCheck(missingFields);
		}

		private async Task<bool> MissingFieldCheck(List<(string Name, bool Header)> missingFields)
		{
			if (missingFields.Any())
			{
				var missingFieldsString = L.T("The following fields are required") + "\n";
				foreach (var missingField in missingFields)
				{
					// Headers get an extra blank line and a trailing colon, while fields get a
					// bullet. For example, a header "1 Weather" followed by "Temperature" renders
					// as "\n\n1 Weather:\n• Temperature".
					missingFieldsString += "\n" + (missingField.Header ? "\n" : "• ") + missingField.Name + (missingField.Header ? ":" : "");
				}

				await Navigation.DisplayAlert(L.T("Missing fields"), missingFieldsString, L.T("OK"));
				// Returning false stops the caller from sending; the alert is awaited first.
				return false;
			}

			return true;
		}

		public string GetPropertyListValue(ViewPropertyDefinition propertyDefinition, string instanceID)
		{
			// Returns an empty string instead of null when nothing is selected and there is no
			// default.
			return GetPropertySingleSelectListValueItem(propertyDefinition, instanceID)?.Value ?? "";
		}

		public void SetPropertyValue(string newValue, ViewPropertyDefinition propertyDefinition, string instanceID, bool saveRecoveryData = true)
		{
			var value = GetPropertyValue(propertyDefinition, instanceID, true);

			// The value is created on demand, so a new PropertyValue whose StoredValue differs
			// from newValue also counts as a change.
			if (value.StoredValue != newValue)
			{
				IsChanged = true;
			}

			value.StoredValue = newValue;
            if (saveRecoveryData)
            {
                SaveRecoveryData();
            }
		}

		public void SetListPropertyValue(string[] values, ViewPropertyDefinition propertyDefinition, string instanceID)
		{
			var value = GetPropertyValue(propertyDefinition, instanceID, true);
			var currentValueList = values != null ? values.ToList() : null;

			// For a single-select list only the first value is kept, and picking the current
			// selection again clears it. For example, with "A" stored, passing ["A"] stores null,
			// while passing ["B"] stores ["B"].
			if (!TaskUtilities.IsMultiSelectList(propertyDefinition))
			{
				var selectedValue = currentValueList?.FirstOrDefault();
				var sameValue = value.ListSelectionValues?.FirstOrDefault() == selectedValue;
				currentValueList = (string.IsNullOrWhiteSpace(selectedValue) || sameValue)
									? null : new List<string> { selectedValue };
			}

			// UnorderedEqual compares selections without regard to order, so ["A","B"] against
			// ["B","A"] does not mark a change.
			if (!value.ListSelectionValues.UnorderedEqual(currentValueList))
			{
				IsChanged = true;
			}

			value.ListSelectionValues = currentValueList;
            SaveRecoveryData();
		}

		public void SetPropertyValue(DateTime? dateValue, ViewPropertyDefinition propertyDefinition, string instanceID = null)
		{
			var value = GetPropertyValue(propertyDefinition, instanceID, true);

			// Date properties store their value in DateValue via ToSimpleDate; every other type
			// uses DateTimeValue via ToSimpleDateTime.
			if (propertyDefinition.ValueType == PropertyTypeEnum.Date)
			{
				if (!value.DateValue.IsEqual(dateValue))
				{
					IsChanged = true;
				}
				value.DateValue = dateValue.ToSimpleDate();
			}
			else
			{
				if (!value.DateTimeValue.IsEqual(dateValue))
				{
					IsChanged = true;
				}
				value.DateTimeValue = dateValue.ToSimpleDateTime();
			}
            SaveRecoveryData();
		}

		public string GetPropertyDisplayValue(ViewPropertyDefinition propertyDefinition, string instanceID, bool createNewIfNeeded = false)
		{
			var value = GetInstancePropertyValue(instanceID, createNewIfNeeded)?.StoredValue;
			string displayValue = value;

			// Text and unhandled types keep the stored string as it is. Integer and Float values
			// are parsed and re-formatted, and Enum and ProjectCompany show the selected list
			// item's value.
			switch (propertyDefinition.ValueType)
			{
				case PropertyTypeEnum.Text:
					displayValue = value;
					break;
				case PropertyTypeEnum.Integer:
					displayValue = value.ParseInteger()?.ToString();
					break;
				case PropertyTypeEnum.Float:
					displayValue = value.ParseDouble().ToCalbedexDoubleString();
					break;
                case PropertyTypeEnum.Enum:
                case PropertyTypeEnum.ProjectCompany:
                    displayValue = GetPropertySingleSelectListValueItem(propertyDefinition, instanceID)?.Value;
					break;
			}
			return displayValue;
		}

		public DateTime? GetPropertyDateValue(ViewPropertyDefinition propertyDefinition, string instanceID = null)
		{
			var value = GetPropertyValue(propertyDefinition, instanceID, true);

			if (propertyDefinition.ValueType == PropertyTypeEnum.Date)
			{
				return value?.DateValue.ToDateTime();
			}
			return value?.DateTimeValue.ToDateTime();
		}

		public EnumerationItem GetPropertySingleSelectListValueItem(ViewPropertyDefinition propertyDefinition,
			string instanceID)
		{
			var propertyValue = GetInstancePropertyValue(instanceID);
			// An explicit selection wins; the first enum item whose key is among the selected keys
			// is returned.
			if (propertyValue?.ListSelectionValues?.Any() == true)
			{
				return propertyDefinition.EnumListItems.FirstOrDefault(x => propertyValue.ListSelectionValues.Contains(x.Key));
			}

			// With no selection, a non-blank default is looked up and written back into
			// ListSelectionValues, so reading a value can change the stored log. The default is
			// applied only when the PropertyValue already exists.
			if (propertyValue != null && !string.IsNullOrWhiteSpace(propertyDefinition.DefaultValue))
			{
				var defaultEnumerationItem = propertyDefinition.EnumListItems.FirstOrDefault(x => x.Key == propertyDefinition.DefaultValue);
				propertyValue.ListSelectionValues = defaultEnumerationItem?.Key.LYield();

				return defaultEnumerationItem;
			}
			return null;
		}

		public PropertyValue GetPropertyValue(ViewPropertyDefinition propertyDefinition,
			string instanceID = null, bool createNewIfNeeded = false)
		{
			// A non-empty instance ID selects a per-entry value; otherwise the template-level
			// value is matched by MasterID alone.
			if (!string.IsNullOrEmpty(instanceID))
			{
				return GetInstancePropertyValue(instanceID, createNewIfNeeded);
			}

			return GetBaseTemplatePropertyValue(propertyDefinition, createNewIfNeeded);
		}

		public PropertyValue GetBaseTemplatePropertyValue(ViewPropertyDefinition propertyDefinition, bool createNewIfNeeded = false)
		{
			var value = NewDailyLog.PropertyValues.FirstOrDefault(x => x.MasterID == propertyDefinition.MasterID);

			if (value == null && createNewIfNeeded)
			{
				value = new PropertyValue { MasterID = propertyDefinition.MasterID };
				NewDailyLog.PropertyValues.Add(value);
			}

			return value;
		}

		public PropertyValue GetInstancePropertyValue(string instanceID, bool createNewIfNeeded = false)
		{
			var value = NewDailyLog.PropertyValues.FirstOrDefault(x => x.InstanceID == instanceID);

			if (value == null && createNewIfNeeded)
			{
				value = new PropertyValue
				{
					MasterID = DailyLogUtilities.ParseInstanceID(instanceID).Item2,
					InstanceID = instanceID
				};
				NewDailyLog.PropertyValues.Add(value);
			}

			return value;
		}

		public List<ListItem> GetListItems(ViewPropertyDefinition propertyDefinition, string instanceID)
		{
			var value = GetInstancePropertyValue(instanceID);
			var listSelectionValues = new List<string>();
			if (value?.ListSelectionValues?.Any() == true)
			{
				listSelectionValues.AddRange(value.ListSelectionValues);
			}

			// Returns one ListItem per enum entry, checked when its key is among the current
			// selections.
			return propertyDefinition.EnumListItems.Select(x => new ListItem
			{
				MatchName = x.Key,
				Name = x.Value,
				SearchString = x.Value,
				Checked = listSelectionValues.Contains(x.Key)
			}).ToList();
		}

		public List<ViewPropertyDefinition> GetVisiblePropertyDefinitions(APP_DailyLogTypeTemplate type, string typeInstanceID)
		{
			List<ViewPropertyDefinition> ret = new List<ViewPropertyDefinition>();

			// Read-only logs also show inactive properties so that stored values remain visible;
			// deleted properties are always hidden.
			foreach (var property in type.Properties.Where(property => (IsReadOnlyDailyLog ||property.IsActive) && !property.IsDeleted).ToList())
			{
				ret.Add(property);
				ret.AddRange(GetVisibleConditionalItems(property, type, typeInstanceID));
			}

			return ret;
		}

		private List<ViewPropertyDefinition> GetVisibleConditionalItems(ViewPropertyDefinition propertyDefinition, APP_DailyLogTypeTemplate type, string typeInstanceID)
		{
			List<ViewPropertyDefinition> visibleConditionalItems = new List<ViewPropertyDefinition>();
			var instanceID = DailyLogUtilities.GetInstanceID(type.ID, propertyDefinition.MasterID, typeInstanceID);

			foreach (var child in propertyDefinition?.Children ?? new List<ViewPropertyDefinition>())
			{
				// A conditional child is never added itself. Its descendants are added only when
				// its condition holds for the parent's selected value, while non-conditional
				// children are added and then searched for their own children.
				if (child.ValueType == PropertyTypeEnum.Conditional)
				{
					if (!IsConditionalFulfilled(propertyDefinition, child, instanceID))
						continue;
				}
				else
				{
					visibleConditionalItems.Add(child);
				}

				visibleConditionalItems.AddRange(GetVisibleConditionalItems(child, type, typeInstanceID));

			}
			return visibleConditionalItems;
		}

		private bool IsConditionalFulfilled(ViewPropertyDefinition propertyDefinition, ViewPropertyDefinition child, string instanceID)
		{
			// An unselected parent is passed as an empty key, which is evaluated against the
			// child's condition.
			return TaskUtilities.IsChildConditionalFulfilled((GetPropertySingleSelectListValueItem(propertyDefinition, instanceID)?.Key ?? "").LYield(), child);
		}

		private async void GetData(int existingDailyLogID, DailyLogRecoveryDataContainer dataContainer = null)
		{
			// Without a connection, no request is made and the error state is shown.
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				IsBusy = false;
				UpdateErrorStatus();
				return;
			}

			IsBusy = true;
			UpdateStatus();

			try
			{
				var dailyLogTemplateResponse = await Field.Services.WS.Field.GetDailyLogTemplateAsync();
				Template = dailyLogTemplateResponse.Value;

				// The template is fetched first because the existing log and the later checks rely
				// on it.
				if (existingDailyLogID > 0)
				{
					var dailyLogResponse = await Field.Services.WS.Field.GetDailyLogAsync(existingDailyLogID);
					NewDailyLog = dailyLogResponse.Value;
				}

                if (Template == null || (existingDailyLogID > 0 && NewDailyLog == null))
				{
					UpdateErrorStatus();
					return;
				}

				_canEditDailyLog = true;
				if (existingDailyLogID > 0)
				{
					var responsible = GetResponsible(NewDailyLog.ResponsibleRoleID, Template.Subordinates);

                    // Edit permission defaults to true when the log's responsible role is not
                    // among the template's subordinates.
                    _canEditDailyLog = responsible?.WritePermission ?? true;  
                }

				// The load continues along one of four branches. A duplicate becomes a new,
				// dateless log; a read-only log is shown with its attachments; recovered data
				// replaces the task and the log; otherwise the existing or new log is prepared for
				// editing.
				if (IsDuplicatedDailyLog)
				{
					SetupNewTask();
					NewTask.TaskID = 0;
					// Setting the date to null does not raise IsChanged, so duplicating alone does
					// not trigger a recovery save.
					SubmittedDate = null;
					NewDailyLog.RejectedDescription = "";
					NewDailyLog.DailyLogState = DailyLogStateEnum.NewDailyLog;
				}
				else if (IsReadOnlyDailyLog)
				{
					Photos = new ObservableCollection<DocumentFile>((NewDailyLog?.Attachments ?? new List<APP_TaskReportEntryAttachment>()).ConvertDailyLogAttachmentsToDocumentFiles());

                    OnPropertyChanged(nameof(SendButtonEnabled));

                    NewTask.Description = NewDailyLog?.Description;

					NewTask.TaskID = existingDailyLogID;
                    if (IsSubmittedDailyLog)
                    {
                        SetupNewTask();
                    }
                }
                else if (dataContainer != null)
                {
                    Photos = dataContainer.GetDocumentFiles();
                    NewTask = dataContainer.DailyLogPostTask;
                    NewDailyLog = dataContainer.DailyLog;
                    // The recovered task's role is copied onto the log so that SetResponsible in
                    // Init finds the same responsible.
                    NewDailyLog.ResponsibleRoleID = NewTask.ResponsibleRoleID;
                    IsDuplicatedDailyLog = dataContainer.IsDuplicated;
                    // The date read here becomes the baseline that CanSelectDate compares work
                    // package dates against.
                    OriginalSelectedDate = SubmittedDate;
                }
                else
                {
                    Photos = new ObservableCollection<DocumentFile>((NewDailyLog?.Attachments ?? new List<APP_TaskReportEntryAttachment>()).ConvertDailyLogAttachmentsToDocumentFiles());
                    ExistingTypeInstanceIDs = NewDailyLog?.PropertyValues.Where(value => !string.IsNullOrEmpty(value.InstanceID)).ToList() ?? new List<PropertyValue>();
                    NewTask.TaskID = existingDailyLogID;
                    NewTask.Description = NewDailyLog?.Description;
                    OriginalSelectedDate = SubmittedDate;
                    SetupNewTask();
                }

				ExistingDailyLogEntries = Template.DailyLogEntryWorkPackageAssociation;
				_HasSufficientTaskData = true;

				// Init runs after the branches so that it sees the final NewTask, NewDailyLog and
				// IsDuplicatedDailyLog.
				Init();

				DataChanged?.Invoke(this, EventArgs.Empty);
				IsBusy = false;
                UpdateStatus();
			}
			catch
			{
				UpdateErrorStatus();
			}
		}

		public void SaveRecoveryData(bool savePhotos = false)
		{
			if (this.IsChanged)
			{
                // Photos are included on the first save after a change and whenever savePhotos is
                // true; after that first save they are skipped unless requested.
                DailyLogDataRecovery.Save(NewTask, Photos, NewDailyLog, !_PhotosSavedToRecovery | savePhotos, IsDuplicatedDailyLog);

				if (!_PhotosSavedToRecovery)
				{
					_PhotosSavedToRecovery = true;
				}
			}
		}

		public bool CanSelectDate(APP_DailyLogEntryWorkPackageAssociation association)
		{
			// A date is selectable only when it falls on the originally selected day and the
			// responsible is still the same object as the original. When there is no original
			// date, the result is always false.
			if (OriginalSelectedDate.HasValue)
			{
				if (association.EntryDate.Date == OriginalSelectedDate.Value.Date)
				{
					return OriginalResponsible == Responsible;
				}
			}

			return false;
		}

		private void SetupNewTask()
		{
			NewTask.Locations = new List<APP_PostLocation> { new APP_PostLocation() };
			NewTask.IsDailyLog = true;
			NewTask.Title = null;
			NewTask.TypeID = Template.TypeID;
			// Defaults the action to submit; SaveAsDraft overrides it and Init switches existing
			// tasks to update.
			NewTask.Action = TaskActionEnum.SubmitDailyLog;
		}

		private APP_DailyLogSubordinate GetResponsible(int responsibleRoleID, List<APP_DailyLogSubordinate> subordinates)
		{
			return subordinates.FirstOrDefault(x => x.Subordinate.Role.RoleID == responsibleRoleID);
		}

		private void SetResponsible()
		{
			// Duplicates may only pick active subordinates, while other logs accept any
			// subordinate so that an existing assignment can still be shown.
			var subordinates = Template.Subordinates.Where(x => !IsDuplicatedDailyLog || x.IsActive).ToList();

			Responsible = GetResponsible(NewDailyLog.ResponsibleRoleID, subordinates)?.Subordinate;
            // The original is recorded before the single-subordinate fallback, so an automatic
            // selection still differs from the original.
            OriginalResponsible = Responsible;
			// When exactly one subordinate is available and none matched, it is selected
			// automatically.
			if (Responsible == null && subordinates.Count == 1)
			{
				Responsible = subordinates.First().Subordinate;
			}
		}

		private void UpdateErrorStatus()
		{
			_HasSufficientTaskData = false;
			IsBusy = false;
			UpdateStatus();
		}
	}
}
