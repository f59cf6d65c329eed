/*
 * Turns a checklist into a fillable PDF form and reads the edited form back into the checklist.
 * The checklist is loaded through ChecklistManager (or handed in directly), then the template is
 * loaded. Lookup dictionaries are built from both, the template PDF is fetched, and its fields are
 * filled. List-backed text boxes are swapped for combo boxes, and the result is published as a
 * memory stream for the viewer. On save, each field of the edited PDF is mapped back to its
 * checklist item, an action is committed to the outbox, and the cached checklist is deleted.
 * TemplateItemsDict and ChecklistItemsDict must exist before any PDF is filled or read, so Setup
 * has to run to completion first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Xamarin.Forms;
using DataCache = Common.Caching.DataCache;
using PdfField = Syncfusion.Pdf.Interactive.PdfField;
using PdfLoadedComboBoxField = Syncfusion.Pdf.Parsing.PdfLoadedComboBoxField;
using PdfLoadedTextBoxField = Syncfusion.Pdf.Parsing.PdfLoadedTextBoxField;
using KeyValue = Common.Models.Checklist.KeyValue;

namespace Field.ViewModels
{
	public sealed class ComposeChecklistPDFViewModel : ViewModelBase
	{
		public readonly ChecklistManager ChecklistManager;

		/// <summary>
		/// Lookup chain used for every PDF field: the field name finds the template item (keyed by
		/// Name), and that item's Key finds the checklist item.
		/// </summary>
		private Dictionary<string, ChecklistTemplateItem> TemplateItemsDict;
		private Dictionary<string, ChecklistItem>         ChecklistItemsDict;

		private bool _IsNew;

		/// <summary>
		/// Set to true when Save starts.
		/// </summary>
		public  bool IsSaving;
		private bool _ShowPlannedRegistrationHint;

		public string TypeName;
		/// <summary>
		/// Set by the Location setter and reset in Setup after the initial assignment, so only
		/// later edits count; Save uses it to decide IgnoreLocation.
		/// </summary>
		public bool   LocationChanged;

		public event EventHandler Saved;

		public event EventHandler Ready;

		//Public fields and properties
		public string IdentificationField
		{
			get; private set;
		}

		public bool IsFormFieldValueChanged { get; set; }

		public bool StatusChanged { get; set; }

		/// <summary>
		/// Reads the checklist's own LocationChanged flag, not the LocationChanged field of this
		/// view model.
		/// </summary>
		public bool IsChanged => IsFormFieldValueChanged || (Checklist?.LocationChanged ?? false) || StatusChanged;

		public bool IsNew
		{
			get => _IsNew;
			set {
				_IsNew = value;
				OnPropertyChanged(nameof(CanChangeWorkPackage));
			}
		}

		public PlannedItem PlannedItem => Checklist?.PlannedItem;

		public bool IsPlanned => PlannedItem != null;

		/// <summary>
		/// Only CountOnZone planned items make a location mandatory.
		/// </summary>
		public bool IsPlannedLocationRequired => IsPlanned && PlannedItem != null && PlannedItem.Type == PlannedItemTypeEnum.CountOnZone;

		public bool ShowPlannedRegistrationHint {
			get => _ShowPlannedRegistrationHint;
			set {
				_ShowPlannedRegistrationHint = value;
				OnPropertyChanged(nameof(ShowPlannedRegistrationHint));
			}
		}

		/// <summary>
		/// True while an action for this checklist's Guid is pending in the outbox; Save then keeps
		/// sending the location even if it was not changed again.
		/// </summary>
		public bool InOutbox => Outbox<ChecklistAction>.Instance.ContainsAction(Checklist.Guid);

		public bool HasLocation => Location != null;

		/// <summary>
		/// Three spaces act as the "no choice" entry in restricted combo boxes; GetFormFieldValue
		/// turns it back into null, so picking it clears the item.
		/// </summary>
		public static string EmptyValue => "   ";

		public ImageSource StatusImage => (ImageSource)"RegistrationDot.png";

		public string StatusText => Closed ? L.T("Completed (singular)", "Completed") : L.T("Started (singular)", "Started");

		/// <summary>
		/// Joins the span texts of the formatted location; with no location the result is an empty
		/// string.
		/// </summary>
		public string LocationText => string.Join("", Location
			?.ToLocationTextFormatted(APP_Constants.DalahastSquareAsString)?.Spans
			?.Select(x => x.Text) ?? new List<string>());

		public FormattedString LocationFormattedText => GetLocationFormattedText();

		/// <summary>
		/// Hidden when the template disables locations, or when the form is read-only and there is
		/// nothing to show.
		/// </summary>
		public bool ShowLocation => (Template?.IsLocationActive ?? false) && (!IsReadOnly || Location != null);

		public bool LocationRequired => (Template?.IsLocationRequired ?? false) || IsPlannedLocationRequired;

		public bool IsAttachedToControlPlan => Template is { } ? Template.IsAttachedToControlPlan() : false;

		public bool ShowWorkPackage => (Template is { } ? Template.HasWorkPackages() : false) || IsAttachedToControlPlan;

		public FormattedString HeaderText => GetHeaderText();

		public string PageStatusBarMessage => L.T("The checklist is completed. It has to be re-opened in order to save any changes.");

		/// <summary>
		/// Editing copy for the location picker: the planned zone for a CountOnZone item without a
		/// location, else a clone of the current location, else a fresh selection built from
		/// project settings.
		/// </summary>
		public BimSelection LocationClone
		{
			get {
				if (Location == null && IsPlannedLocationRequired) {
					return DrawingUtilities.GetZoneSelectionForPlannedItem(PlannedItem.ZoneName);
				}

				return Location?.Clone() ?? BimSelection.From(ProjectCache.Instance.Settings);
			}
		}

		public bool SaveEnabled
		{
			get => _SaveEnabled;
			set {
				_SaveEnabled = value;
				OnPropertyChanged(nameof(SaveEnabled));
			}
		}

		public Stream PdfDocumentStream
		{
			get => _PdfDocumentStream;
			set {
				_PdfDocumentStream = value;
				OnPropertyChanged(nameof(PdfDocumentStream));
			}
		}

		public bool IsReadOnly { get; private set; } = true;

		public Checklist Checklist => ChecklistManager.Checklist;

		public ChecklistTemplate Template => ChecklistManager.Template;

		/// <summary>
		/// Writes through to Checklist.Location, so Checklist must already be loaded, and marks the
		/// location as changed.
		/// </summary>
		public BimSelection Location
		{
			get => _Location;
			set {
				_Location            = value;
				Checklist.Location   = value;
				LocationChanged      = true;
				UpdateHeader();
			}
		}

		private bool _SaveEnabled;

		private Stream _PdfDocumentStream;

		/// <summary>
		/// Reopening a checklist hides the "completed" status bar, since editing is allowed again.
		/// </summary>
		public bool Closed {
			get => Checklist?.Closed ?? false;
			set {
				Checklist.Closed = value;
				if (!Checklist.Closed && ShowStatusBar) {
					ShowStatusBar = false;
				}
				OnPropertyChanged(nameof(Closed));
				UpdateHeader();
			}
		}

		private bool _ExpandedHeaderIsVisible;

		public bool ExpandedHeaderIsVisible {
			get => _ExpandedHeaderIsVisible;
			set {
				_ExpandedHeaderIsVisible = value;
				OnPropertyChanged(nameof(ExpandedHeaderIsVisible));
			}
		}

		private bool _ShowStatusBar;

		private BimSelection _Location;

		public bool ShowStatusBar {
			get => _ShowStatusBar;
			set {
				_ShowStatusBar = value;
				OnPropertyChanged(nameof(ShowStatusBar));
			}
		}

		public bool CanChangeWorkPackage => IsNew;

		public string WorkPackageLabel => IsAttachedToControlPlan ? L.T("Inspection point") : L.T("Work package");

		public FormattedString WorkPackageAndFlowName => WorkPackage?.GetFormattedString();

		/// <summary>
		/// Assigning also sets the checklist's TypeIdentifier; null clears it.
		/// </summary>
		public ChecklistWorkPackage WorkPackage
		{
			get => _WorkPackage;
			set {
				_WorkPackage                    = value;
				Checklist.TypeIdentifier = value?.Identifier;
				OnPropertyChanged(nameof(WorkPackageAndFlowName));
			}
		}

		public APP_ControlPlan ControlPlan { get; private set; }


		/// <summary>
		/// Only the planned-ID constructor sets this; OnChecklistLoaded uses it to update
		/// ElementGroup locations.
		/// </summary>
		private BimSelection SelectionForPlannedItem { get; set; } = null;

		/// <summary>
		/// Update is async void, so the constructor returns before loading finishes; the page
		/// follows progress through NoData and property change notifications.
		/// </summary>
		private ComposeChecklistPDFViewModel(ChecklistManager checklistManager, string title, bool isReadOnly)
		{
			this.ChecklistManager = checklistManager;
			IsReadOnly            = isReadOnly;
			SetupCommands();

			PageTitle = title;
			Update(true);
		}

		public ComposeChecklistPDFViewModel(int checklistID, string title, bool isReadOnly, bool isCreatedFromPlanned2D3DRegistration) :
			this(new ChecklistManager(checklistID), title, isReadOnly)
		{
			ShowPlannedRegistrationHint = isCreatedFromPlanned2D3DRegistration;
		}

		public ComposeChecklistPDFViewModel(string plannedChecklistID, string title, BimSelection selectionForPlannedItem) :
			this(new ChecklistManager(plannedChecklistID), title, false)
		{
			this.SelectionForPlannedItem = selectionForPlannedItem;
		}

		/// <summary>
		/// For a checklist already in memory: loading is skipped and Setup runs directly with the
		/// given selection. The checklist's outbox action is locked here and unlocked in
		/// DisposeViewModel.
		/// </summary>
		public ComposeChecklistPDFViewModel(Checklist checklist, bool isReadOnly, BimSelection selection, bool isCreatedFromPlanned2D3DRegistration)
		{
			ChecklistManager = new ChecklistManager(checklist);
			Outbox<ChecklistAction>.Instance.LockAction(checklist.Guid);

			IsReadOnly                  = isReadOnly;
			ShowPlannedRegistrationHint = isCreatedFromPlanned2D3DRegistration;
			SetupCommands();

			Setup(selection);
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();
			Outbox<ChecklistAction>.Instance.UnlockAction(Checklist?.Guid);
		}

		/// <summary>
		/// Loads the checklist (from cache when getFromCache is true; RefreshCommand passes false),
		/// reports any exception message through UpdateNoData, then continues with Setup.
		/// </summary>
		public async void Update(bool getFromCache)
		{
			var fail        = false;
			var errorMessage = (string)null;

			// Marked as no data first so Save stays disabled while loading.
			NoData = true;
			UpdateNoData(false);
			UpdateButtons();

			try
			{
				await ChecklistManager.LoadChecklistAsync(getFromCache);
			}
			catch (Exception e)
			{
				fail = true;
				errorMessage = e.Message;
			}

			NoData = Checklist == null;
			UpdateNoData(fail, false, message: L.T("No data"), detail: errorMessage);

			if (Checklist != null) {
				Setup();
			}
		}

		private ChecklistWorkPackage _WorkPackage;

		/// <summary>
		/// Loads the template, then restores state in order. Location is set before
		/// OnChecklistLoaded, which may replace it for planned items. Both dictionaries are built
		/// before LoadPDF reads them.
		/// </summary>
		private async void Setup(BimSelection selection = null)
		{
			var fail        = false;
			var errorMessage = (string)null;

			NoData = true;
			UpdateNoData(false);
			UpdateButtons();

			try {
				await ChecklistManager.LoadTemplateAsync();
			} catch (Exception ex) {
				fail         = true;
				errorMessage = ex.Message;
			}


			NoData = Template == null;
			UpdateNoData(
				fail,
				false,
				message: L.T("Template not available"),
				detail: errorMessage);

			if (Template != null) {
				IsNew = Checklist.ID == 0;

				// A stored location wins over the passed selection, but LoadPDF is still told the
				// location is new whenever a selection was passed.
				if (Checklist.Location != null) {
					Location = Checklist.Location as BimSelection;
				} else if (selection != null) {
					Location = selection;
				}

				// The assignments above went through the Location setter, which sets the flag;
				// resetting it keeps the initial value from looking like a user edit.
				LocationChanged = false;
				TypeName          = Template.Name;
				IdentificationField = Checklist.IdentificationField;

				OnTemplateLoaded();
				OnChecklistLoaded();

				UpdateTitle();
				LoadPDF(selection != null);
			}
		}
		/// <summary>
		/// async void wrapper; any error while building the PDF is shown as a no-data message
		/// instead of propagating.
		/// </summary>
		private async void LoadPDF(bool newLocation)
		{
			try {
				await LoadFilledPDF(false, newLocation);
			}
			catch (Exception ex) {
				NoData = true;
				UpdateNoData(false, false, null, ex.Message, true, ex.Message);
				UpdateButtons();
			}
		}

		/// <summary>
		/// Fills every template-backed field of the template PDF from the checklist and publishes
		/// the result as a new stream; also called again by UpdateAutoFilledItems to refresh
		/// auto-filled values.
		/// </summary>
		private async Task LoadFilledPDF(bool updateOnCompletedItems = false, bool locationChanged = false)
		{
			var s = await DataCache.Instance.GetOrDownload(Template.ChecklistPdfTemplateUrl);

			// Replacements are collected and applied after the loop, so the field collection is
			// not modified while it is being enumerated.
			var editableFields = new List<(PdfField formField, PdfListField listField)>();

			using (var loadedDoc = new PdfLoadedDocument(s.Stream))
			{
				var form = loadedDoc.Form;

				foreach (PdfField formField in form.Fields)
				{
					var fieldName = formField.Name;

					if (TemplateItemsDict.TryGetValue(fieldName, out var templateItem))
					{
						// A template item with no checklist item yet gets an empty one (with
						// defaults only for new checklists). It is added to both the lookup and
						// Checklist.Items so it is saved later.
						if (!ChecklistItemsDict.TryGetValue(templateItem.Key, out var checklistItem)) 
						{
							checklistItem = CreateEmptyChecklistItem(templateItem, IsNew).CastAsField();
							ChecklistItemsDict.Add(checklistItem.Key, checklistItem);
							Checklist.Items.Add(checklistItem);
						}

						// Creation fill runs only for new checklists, edit fill on every load, and
						// completion fill only when requested.
						if (IsNew) {
							AutoFillOnCreationItems(templateItem, checklistItem, locationChanged);
						}

						AutoFillOnEditItems(templateItem, checklistItem, locationChanged);

						if (updateOnCompletedItems) {
							AutoFillOnCompletedItems(templateItem, checklistItem);
						}

						var displayValue = ChecklistManager.GetDisplayValue(templateItem, checklistItem, true);

						// A non-zero data type marks an auto-filled field; its field is flattened
						// into fixed content and dates are reformatted for display.
						var isAutoFillPdfField = templateItem.AutoFillPdfFieldDataType != 0;
						if (isAutoFillPdfField) {
							displayValue = AdjustAutoFilledValue(displayValue, templateItem.AutoFillPdfFieldDataType);
						}

						// Only editable forms get combo boxes; read-only forms keep the plain text
						// box showing the value.
						if ((templateItem.ListItems.Count != 0 || templateItem.IsPDFListType) && !IsReadOnly)
						{
							var newListField = GetPdfComboBoxField(formField as PdfLoadedTextBoxField, templateItem.ListItems, templateItem.OnlyAllowListValues);
							editableFields.Add((formField, newListField));
							// Typing free text is allowed only when the template does not restrict
							// input to list values.
							SetFormFieldValue(newListField, displayValue, isAutoFillPdfField, !templateItem.OnlyAllowListValues);
						}
						else
						{
							SetFormFieldValue(formField, displayValue, isAutoFillPdfField);
						}
					}
				}

				foreach (var (originalField, listField) in editableFields)
				{
					form.Fields.Remove(originalField);
					form.Fields.Add(listField);
				}

				form.ReadOnly = IsReadOnly;

				var stream = new MemoryStream();
				loadedDoc.Save(stream);
				loadedDoc.Close(true);

				// Skips publishing when the view model was disposed while the PDF was being built.
				if (!IsDisposed) {
					Device.BeginInvokeOnMainThread(() => {
						PdfDocumentStream = stream;
						UpdateButtons();
					});
				}
			}
		}

		/// <summary>
		/// Builds a combo box with the same page, name, bounds and font as the text box. Each list
		/// value is both text and value, and item keys are unused. With restriction, the blank
		/// entry goes last; for example, list A, B gives A, B, "   ".
		/// </summary>
		private PdfComboBoxField GetPdfComboBoxField(PdfLoadedTextBoxField originalField, List<KeyValue> listItems, bool onlyAllowListValues)
		{
			var pdfListBoxField = new PdfComboBoxField(originalField.Page, originalField.Name);

			listItems.ForEach(item => pdfListBoxField.Items.Add(new PdfListFieldItem(item.Value, item.Value)));

			if (onlyAllowListValues) {
				pdfListBoxField.Items.Insert(listItems.Count, new PdfListFieldItem(EmptyValue, EmptyValue));
			}

			pdfListBoxField.Bounds = originalField.Bounds;
			pdfListBoxField.Font   = originalField.Font;

			return pdfListBoxField;
		}

		private void SetupCommands()
		{
			RefreshCommand = new ClickCommand(()=> {
				Update(false);
			});
		}

		private void UpdateTitle()
		{
			PageTitle = IdentificationField ?? TypeName;
		}

		/// <summary>
		/// Runs on the main thread. Save needs a loaded checklist, a template and a rendered PDF,
		/// and no busy state.
		/// </summary>
		private void UpdateButtons()
		{
			Device.BeginInvokeOnMainThread(() => {
				SaveEnabled  = Checklist != null && Template != null && PdfDocumentStream != null && !IsBusy;
			});
		}

		private void OnChecklistLoaded()
		{
			// Rebuilt from Checklist.Items on every load; keys must be unique or ToDictionary
			// throws.
			ChecklistItemsDict = Checklist.Items.ToDictionary(x => x.Key, y => y.CastAsField());
			// The read-only hint only applies to existing checklists that are completed.
			ShowStatusBar      = Checklist.Closed && !IsNew;

			// For ElementGroup planned items, the location set in Setup is updated from the
			// selection passed at construction, when that selection has a drawing.
			if (PlannedItem?.Type == PlannedItemTypeEnum.ElementGroup) { // Update planned location
				if (SelectionForPlannedItem?.Drawing != null) {
					Location = Location.UpdatePlannedLocation(SelectionForPlannedItem);
				}
			}

			OnPropertyChanged(nameof(Closed));
			UpdateHeader();
		}

		private void OnTemplateLoaded()
		{
			// Template item names must be unique because ToDictionary throws on a duplicate.
			TemplateItemsDict = Template.Items.ToDictionary(x => x.Name, y => y.CastAsField());
			
			WorkPackage = ChecklistWorkPackage.From(Template, Checklist.TypeIdentifier);

			if (IsAttachedToControlPlan) {
				// The control plan is only looked up when the identifier carries a control plan
				// item ID.
				if (Checklist.TypeIdentifier.ControlPlanItemID.HasValue) {
					ControlPlan = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanFromItemID(
							Checklist.TypeIdentifier.ControlPlanItemID.Value);
				}
			}

			OnPropertyChanged(nameof(ShowLocation));
			OnPropertyChanged(nameof(LocationRequired));
			OnPropertyChanged(nameof(WorkPackageLabel));
		}

		/// <summary>
		/// Runs on a worker thread, so Saved is raised off the main thread. The edited PDF is read
		/// into the items before the outbox action is built from them.
		/// </summary>
		public async void Save(Stream savedStream)
		{
			IsSaving = true;
			SaveEnabled = false;

			await Task.Run(() => {
				Analytics.TrackEvent("Registration", "Send", "ChecklistPdf");
				Checklist.TemplateID = Template.ID;

				// 2D/3D planned items always send their location. Otherwise it is omitted only for
				// an existing checklist whose location was not changed and has no pending outbox
				// action. For example, checklist ID 5, unchanged location and no action gives
				// IgnoreLocation true.
				if (PlannedItem?.Is2DOr3D() ?? false) {
					Checklist.IgnoreLocation = false;
				} else {
					Checklist.IgnoreLocation = !LocationChanged && !IsNew && !InOutbox;
				}


				UpdateChecklistItemsFromPDF(savedStream);

				AddToOutbox();

				// New checklists (ID 0) have no cached copy to remove.
				if (Checklist.ID > 0) {
					ProjectCache.Instance.GetChecklistCache(ProjectID).Delete(Checklist.ID);
				}

				ProjectCache.Instance.Settings.UpdateChecklistRegistrationSettings(Checklist.TypeIdentifier);

				Saved?.Invoke(this, EventArgs.Empty);
			});
		}

		private void AddToOutbox()
		{
			// Falls back to the template prefix when the checklist has no identification field.
			var a = new ChecklistAction(Checklist, ProjectCache.Instance.ProjectID, false, null, PlannedItem, ShowPlannedRegistrationHint) {
				Detail = FieldChecklistUtilities.GetChecklistDetail(ChecklistManager, Checklist, Template.TypeID), IdentificationField = IdentificationField ?? Template.Prefix
			};
			Outbox<ChecklistAction>.Instance.CommitAction(a);
		}

		/// <summary>
		/// Copies values from PDF fields that map to both a template item and a checklist item;
		/// other fields are ignored. Every matched item is marked changed, even if its value is the
		/// same.
		/// </summary>
		private void UpdateChecklistItemsFromPDF(Stream pdfStream)
		{
			using (var loadedDoc = new PdfLoadedDocument(pdfStream))
			{
				foreach (PdfField pdfField in loadedDoc.Form.Fields)
				{
					var fieldName = pdfField.Name;

					if (TemplateItemsDict.TryGetValue(fieldName, out var templateItem) && ChecklistItemsDict.TryGetValue(templateItem.Key, out var checklistItem))
					{
						var formFieldValue = GetFormFieldValue(pdfField);
						SetChecklistItemValue(templateItem, checklistItem, formFieldValue);
					}
				}

				loadedDoc.Close(true);
			}
		}

		/// <summary>
		/// Captures the viewer's current edits first, so rebuilding the PDF with fresh auto-fill
		/// values does not discard them.
		/// </summary>
		public async Task UpdateAutoFilledItems(Stream pdfStream, bool updateOnCompletedItems = false, bool locationChanged = false)
		{
			await Task.Run(async () => {
				UpdateChecklistItemsFromPDF(pdfStream);
				await LoadFilledPDF(updateOnCompletedItems, locationChanged);
			});
		}

		private void AutoFillOnCreationItems(ChecklistTemplateItem templateItem, ChecklistItem checklistItem, bool locationChanged = false)
		{
			if (templateItem.AutoFillPdfFieldMode != APP_AutoFillPDFFieldModeEnum.OnCreate) {
				return;
			}

			AutoFillItem(templateItem, checklistItem, locationChanged);
		}

		private void AutoFillOnEditItems(ChecklistTemplateItem templateItem, ChecklistItem checklistItem, bool locationChanged = false)
		{
			if (templateItem.AutoFillPdfFieldMode != APP_AutoFillPDFFieldModeEnum.OnEdit) {
				return;
			}

			AutoFillItem(templateItem, checklistItem, locationChanged);
		}

		/// <summary>
		/// While the checklist is open, completion values are cleared, so reopening removes
		/// "completed by/on" data until it is closed again.
		/// </summary>
		private void AutoFillOnCompletedItems(ChecklistTemplateItem templateItem, ChecklistItem checklistItem)
		{
			if (templateItem.AutoFillPdfFieldMode != APP_AutoFillPDFFieldModeEnum.OnCompletion) {
				return;
			}

			if (Closed) {
				AutoFillItem(templateItem, checklistItem);
			} else {
				checklistItem.Value           = null;
				checklistItem.DateTimeValue = null;
			}
		}

		/// <summary>
		/// Location-based types keep the current value unless updateLocationItems is set; user and
		/// date types are overwritten on every call, and unknown types become null. Dates are
		/// stored as UTC strings.
		/// </summary>
		private void AutoFillItem(ChecklistTemplateItem templateItem, ChecklistItemBase checklistItem, bool updateLocationItems = false)
		{
			var displayValue = ChecklistManager.GetDisplayValue(templateItem, checklistItem, true);
			string newValue = null;
			switch (templateItem.AutoFillPdfFieldDataType) {
				case APP_AutoFillPDFDataTypeEnum.ProjectName:
					newValue = UserCache.Instance.ProjectItemCache.CurrentProject.Name;
					break;
				case APP_AutoFillPDFDataTypeEnum.ProjectNumber:
					newValue = UserCache.Instance.ProjectItemCache.CurrentProject.ProjectNumber;
					break;
				case APP_AutoFillPDFDataTypeEnum.BuildingName:
					newValue = updateLocationItems ? Location?.Building?.Name : displayValue;
					break;
				case APP_AutoFillPDFDataTypeEnum.RoomName:
					newValue = updateLocationItems ? Location?.Room?.GetDisplayName() : displayValue;
					break;
				case APP_AutoFillPDFDataTypeEnum.Level:
					newValue = updateLocationItems ? Location?.Level?.Name : displayValue;
					break;
				case APP_AutoFillPDFDataTypeEnum.Drawing:
					newValue = updateLocationItems ? Location?.Drawing?.Name : displayValue;
					break;
				case APP_AutoFillPDFDataTypeEnum.LastModifiedByUser:
				case APP_AutoFillPDFDataTypeEnum.CreatedByUser:
				case APP_AutoFillPDFDataTypeEnum.CompletedByUser:
					newValue = UserData.DisplayedName;
					break;
				case APP_AutoFillPDFDataTypeEnum.LastModifiedByCompany:
				case APP_AutoFillPDFDataTypeEnum.CreatedByCompany:
				case APP_AutoFillPDFDataTypeEnum.CompletedByCompany:
					newValue = UserData.Company;
					break;
				case APP_AutoFillPDFDataTypeEnum.LastModifiedDate:
				case APP_AutoFillPDFDataTypeEnum.CreatedDate:
				case APP_AutoFillPDFDataTypeEnum.CompletedDate:
					// Stored in UTC as a Calbedex string. AdjustAutoFilledValue turns it into a
					// date for display.
					newValue = DateTime.UtcNow.ToCalbedexDateTimeString();
					break;
				default:
					//Do nothing. Will be covered by returning a null value for newValue
					break;
			}

			checklistItem.Value = newValue;
		}

		/// <summary>
		/// Only the three date types are changed; a string that does not parse is shown as stored.
		/// </summary>
		private static string AdjustAutoFilledValue(string displayValue, APP_AutoFillPDFDataTypeEnum dataType)
		{
			switch (dataType) {
				case APP_AutoFillPDFDataTypeEnum.LastModifiedDate:
				case APP_AutoFillPDFDataTypeEnum.CreatedDate:
				case APP_AutoFillPDFDataTypeEnum.CompletedDate: {
					var parsedDate = displayValue.ParseCalbedexDateTimeString(true);
					if (parsedDate != null) {
						displayValue = parsedDate.FormatDate(true);
					}
				}
					break;
			}

			return displayValue;
		}

		/// <summary>
		/// Only single-value items take the PDF text; other value types are just flagged as
		/// changed.
		/// </summary>
		private static void SetChecklistItemValue(ChecklistTemplateItem templateItem, ChecklistItem postChecklistItem, string formFieldValue)
		{
			postChecklistItem.IsChanged = true;

			if(templateItem.ValueType == TemplateValueType.SingleValue) {
				postChecklistItem.Value = formFieldValue;
			}
		}

		/// <summary>
		/// Text boxes give their text and combo boxes their selection, with the blank placeholder
		/// read as null; any other field type yields null.
		/// </summary>
		private static string GetFormFieldValue(PdfField formField)
		{ 
			var value = (string) null;

			if (formField is PdfLoadedTextBoxField textField) {
				value = textField.Text;
			} else if (formField is PdfLoadedComboBoxField listField) {
				if (listField.SelectedValue != EmptyValue) {
					value = listField.SelectedValue;
				}
			}

			return value;
		}

		/// <summary>
		/// A null text becomes an empty text box. For combo boxes, a blank value leaves nothing
		/// selected. A value missing from the list is inserted at the top and selected, so stored
		/// value C with list A, B shows C, A, B.
		/// </summary>
		private static void SetFormFieldValue(PdfField formField, string displayValue, bool isFlatten, bool isEditable = true)
		{
			if (formField is PdfLoadedTextBoxField textField) {
				textField.Text = displayValue ?? string.Empty;
				textField.Flatten = isFlatten;
			} else if (formField is PdfComboBoxField comboField) {
				comboField.Editable = isEditable;
				comboField.Flatten = isFlatten;

				if (ValueExistsInListField(displayValue, comboField.Items)) {
					comboField.SelectedValue = displayValue;
				} else {
					if (string.IsNullOrWhiteSpace(displayValue)) {
						return;
					}
					
					var pdfListFieldItem = new PdfListFieldItem(displayValue, displayValue);
					comboField.Items.Insert(0, pdfListFieldItem);
					comboField.SelectedValue = displayValue;
				}
			}
		}

		/// <summary>
		/// Blank values never match; Text is compared exactly, case included.
		/// </summary>
		private static bool ValueExistsInListField(string displayValue, PdfListFieldItemCollection listFieldItems)
		{
			if (!string.IsNullOrWhiteSpace(displayValue)) {
				for (int i = 0; i < listFieldItems.Count; i++) {
					if (listFieldItems[i].Text == displayValue) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Raises change notifications for every header property derived from status and location.
		/// </summary>
		private void UpdateHeader()
		{
			OnPropertyChanged(nameof(HeaderText));
			OnPropertyChanged(nameof(StatusText));
			OnPropertyChanged(nameof(StatusImage));
			OnPropertyChanged(nameof(HasLocation));
			OnPropertyChanged(nameof(LocationText));
			OnPropertyChanged(nameof(LocationFormattedText));
			OnPropertyChanged(nameof(ShowWorkPackage));
			OnPropertyChanged(nameof(WorkPackageAndFlowName));
		}

		/// <summary>
		/// The location is shown one part per line; with no location, either a grey "Required" hint
		/// or a single space is added.
		/// </summary>
		private FormattedString GetLocationFormattedText()
		{
			var text = Location?.ToLocationTextFormatted("\n") ?? new FormattedString();

			if (Location == null && LocationRequired) {
				text.Spans.Add(new Span {
					Text = L.T("Required"),
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					ForegroundColor = CalbedexColors.Gray
				});
			} else if (Location == null) {
				//Empty space without this isnt shown in UI
				text.Spans.Add(new Span {
					Text = " "
				});
			}

			return text;
		}

		/// <summary>
		/// A dot that is green when completed and orange when started, followed by the status and,
		/// if present, the location text.
		/// </summary>
		private FormattedString GetHeaderText()
		{
			return new FormattedString {
				Spans = {
					new Span {
						Text = "● ",
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
						ForegroundColor = Closed ? CalbedexColors.Green : CalbedexColors.Orange
					},
					new Span {
						Text = StatusText + (Location != null ? $" • {LocationText}" : string.Empty),
						FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
						ForegroundColor = CalbedexColors.Gray
					}
				}
			};
		}

		/// <summary>
		/// New items start with ID 0 and an empty string value, with the data type derived from the
		/// template; template defaults are applied only when setDefaultValue is true.
		/// </summary>
		public ChecklistItem CreateEmptyChecklistItem(ChecklistTemplateItemBase templateItem, bool setDefaultValue, string dynamicInstanceID = null)
		{
			var dataType = ChecklistUtilities.ToDataType(templateItem.Type, templateItem.ValueType);

			var checklistItem = new ChecklistItem {
				ID                = 0,
				Key               = templateItem.Key,
				Value             = "",
				DynamicInstanceID = dynamicInstanceID,
				DataTypeEnum      = dataType
			};

			if (setDefaultValue) {
				ChecklistUtilities.SetDefaultValue(templateItem, checklistItem);
			}

			return checklistItem;
		}
	}
}
