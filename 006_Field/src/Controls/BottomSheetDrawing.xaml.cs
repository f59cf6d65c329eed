/*
 * Shows the bottom sheet for a tapped point on a drawing. It has sections for registrations, rooms
 * and zones, drawing links and GIS groups, and a button row with one wide primary button and small
 * secondary buttons. The constructor copies a configuration into fields and bindable properties,
 * and OnPropertyChanged pushes those property changes into the button row and, once the sheet has
 * appeared, into the registration list. OnAppeared builds every section, fades in the non-empty
 * ones, then fills room and zone counts from the web service when online. Taps surface as
 * ItemSelected or CreateRegistration events or run commands from the configuration, and Close
 * empties the lists and releases this sheet's images.
 */
using static BimServer.Shared.Lucene.ViewElementUI;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views.Popups;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.DependencyServices;
using Field.Models;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.ViewModels;
using MR.Gestures;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomSheetDrawing : BottomSheet
    {
        /// <summary>
        /// Raised for a tapped row in any section, for the single planned item behind the primary
        /// button, or for an item picked from an action sheet or the full registration list popup.
        /// </summary>
        public event EventHandler<DrawingCalloutItem> ItemSelected;
        /// <summary>
        /// Carries the registration mode together with the registration information for the new
        /// item; the plus secondary button sends NewRegistrationInformation.None instead of the
        /// stored value.
        /// </summary>
        public event EventHandler<(RegistrationMode Mode, NewRegistrationInformation NewRegistrationInformation)> CreateRegistration;
        /// <summary>
        /// Caps how many registration rows appear inline; when there are more, a badge and a
        /// tappable header open the full list.
        /// </summary>
        private const int MAX_ITEMS_TO_SHOW = 5;
        /// <summary>
        /// Created in the constructor before SetupUI, because the property handlers in
        /// OnPropertyChanged write to this button as soon as the first bindable properties are set.
        /// </summary>
        private PrimaryFrameButton PrimaryButton;
        private BimSelection Selection;
        private Mode Mode;
        /// <summary>
        /// The grid row of the last RoomDrawingCalloutItem built in UpdateZoneAndRoomItems; the
        /// room counts and the room detail icon are written here.
        /// </summary>
        private DrawingBottomSheetItemGrid RoomItem;
        /// <summary>
        /// Planned items take precedence in PrimaryButtonHandler over location selection and
        /// registration creation whenever the list is non-empty.
        /// </summary>
        private List<DrawingCalloutItem> PlannedItems;
        /// <summary>
        /// Only assigned in the ViewRegistrations branch of SetupButtons that has no planned items,
        /// so elsewhere it stays null when passed in CreateRegistration.
        /// </summary>
        private NewRegistrationInformation NewRegistrationInformation;
        private ICommand SelectLocationCommand;
        /// <summary>
        /// Passed to task and capture rows that the outbox Sent and Changed handlers rebuild.
        /// </summary>
        private Func<DrawingCalloutItem, ICommand> RegistrationItemMoreCommand;
        private RegistrationMode RegistrationMode;
        private bool IsSoldUnitProject;

        public static readonly BindableProperty RoomDetailIconProperty = BindableProperty.Create("RoomDetailIcon", typeof(string), typeof(BottomSheetDrawing));
        public string RoomDetailIcon
        {
            get { return (string)GetValue(RoomDetailIconProperty); }
            set { SetValue(RoomDetailIconProperty, value); }
        }

        public static readonly BindableProperty PrimaryButtonTextProperty = BindableProperty.Create("PrimaryButtonText", typeof(string), typeof(BottomSheetDrawing));
        public string PrimaryButtonText
        {
            get { return (string)GetValue(PrimaryButtonTextProperty); }
            set { SetValue(PrimaryButtonTextProperty, value); }
        }

        public static readonly BindableProperty PrimaryButtonDetailTextProperty = BindableProperty.Create("PrimaryButtonDetailText", typeof(string), typeof(BottomSheetDrawing));
        public string PrimaryButtonDetailText
        {
            get { return (string)GetValue(PrimaryButtonDetailTextProperty); }
            set { SetValue(PrimaryButtonDetailTextProperty, value); }
        }

        #region Properties

        public static readonly BindableProperty RegistrationItemsProperty = BindableProperty.Create("RegistrationItems", typeof(List<DrawingCalloutItem>), typeof(BottomSheetDrawing));
        public List<DrawingCalloutItem> RegistrationItems
        {
            get { return (List<DrawingCalloutItem>)GetValue(RegistrationItemsProperty); }
            set { SetValue(RegistrationItemsProperty, value); }
        }

        public static readonly BindableProperty ZoneAndRoomItemsProperty = BindableProperty.Create("ZoneAndRoomItems", typeof(List<DrawingCalloutItem>), typeof(BottomSheetDrawing));
        public List<DrawingCalloutItem> ZoneAndRoomItems
        {
            get { return (List<DrawingCalloutItem>)GetValue(ZoneAndRoomItemsProperty); }
            set { SetValue(ZoneAndRoomItemsProperty, value); }
        }

        /// <summary>
        /// Recomputed on every read by filtering ZoneAndRoomItems, so it always reflects the
        /// current list; throws if ZoneAndRoomItems is null.
        /// </summary>
        private List<ZoneDrawingCalloutItem> ZoneCalloutItems => ZoneAndRoomItems.OfType<ZoneDrawingCalloutItem>().ToList();

        public static readonly BindableProperty GisGroupItemsProperty = BindableProperty.Create("GisGroupItems", typeof(List<GisDrawingCalloutItem>), typeof(BottomSheetDrawing));
        public List<GisDrawingCalloutItem> GisGroupItems
        {
            get { return (List<GisDrawingCalloutItem>)GetValue(GisGroupItemsProperty); }
            set { SetValue(GisGroupItemsProperty, value); }
        }

        public static readonly BindableProperty DrawingLinkItemsProperty = BindableProperty.Create("DrawingLinkItems", typeof(List<DrawingLinkDrawingCalloutItem>), typeof(BottomSheetDrawing));
        public List<DrawingLinkDrawingCalloutItem> DrawingLinkItems
        {
            get { return (List<DrawingLinkDrawingCalloutItem>)GetValue(DrawingLinkItemsProperty); }
            set { SetValue(DrawingLinkItemsProperty, value); }
        }

        public static readonly BindableProperty ShowPrimaryButtonProperty = BindableProperty.Create("ShowPrimaryButton", typeof(bool), typeof(BottomSheetDrawing), false);
        public bool ShowPrimaryButton
        {
            get { return (bool)GetValue(ShowPrimaryButtonProperty); }
            set { SetValue(ShowPrimaryButtonProperty, value); }
        }

        public static readonly BindableProperty PrimaryButtonIconProperty = BindableProperty.Create("PrimaryButtonIcon", typeof(string), typeof(BottomSheetDrawing));
        public string PrimaryButtonIcon
        {
            get { return (string)GetValue(PrimaryButtonIconProperty); }
            set { SetValue(PrimaryButtonIconProperty, value); }
        }

        public static readonly BindableProperty PrimaryButtonCommandProperty = BindableProperty.Create("PrimaryButtonCommand", typeof(ICommand), typeof(BottomSheetDrawing));
        public ICommand PrimaryButtonCommand
        {
            get { return (ICommand)GetValue(PrimaryButtonCommandProperty); }
            set { SetValue(PrimaryButtonCommandProperty, value); }
        }

        public static readonly BindableProperty SecondaryButtonsProperty = BindableProperty.Create("SecondaryButtons", typeof(List<DrawingCalloutButton>), typeof(BottomSheetDrawing));
        public List<DrawingCalloutButton> SecondaryButtons
        {
            get { return (List<DrawingCalloutButton>)GetValue(SecondaryButtonsProperty); }
            set { SetValue(SecondaryButtonsProperty, value); }
        }

        /// <summary>
        /// A sheet with nothing to list opens only as far as its button row instead of the base
        /// opening height.
        /// </summary>
        public override double OpeningHeight { get { return HasNoItems ? MinHeight : base.OpeningHeight; } }

        #endregion

        private int ProjectID { get; }

        /// <summary>
        /// True when the primary button is shown or at least one secondary button exists; MinHeight
        /// uses it to size the button row.
        /// </summary>
        public bool HasButtons => ShowPrimaryButton || (SecondaryButtons?.Any() == true);

        public bool HasNoItems => TotalItemsCount == 0;

        /// <summary>
        /// Lifted nullable addition: if any of the four lists is null the sum is null, and
        /// HasNoItems then reads false rather than true.
        /// </summary>
        public int? TotalItemsCount => RegistrationItems?.Count + ZoneAndRoomItems?.Count + DrawingLinkItems?.Count + GisGroupItems?.Count;

        private bool BottomSheetIsShown { get; set; }

        /// <summary>
        /// Set to false only while the planned-items action sheet is awaited in
        /// PrimaryButtonHandler, and back to true once it returns.
        /// </summary>
        public bool DisposeReady { get; private set; } = true;

        public override double MinHeight
        {
            // Besides computing the height, this getter resizes ButtonRow as a side effect.
            // Example: with buttons and a ButtonHeight of 52, the row becomes 52 and the result is
            // 52 + 20 = 72, plus the bottom safe-area inset when AccountForSafeAreaInset is set;
            // without buttons it is 20 plus the inset.
            get
            {
                ButtonRow.Height = HasButtons ? ButtonHeight : 0;
                var minHeight = ButtonRow.Height.Value + 20;

                if (AccountForSafeAreaInset)
                {
                    var safeAreaInset = DependencyServiceFactory.AppUtils.GetSafeAreaInset();
                    minHeight += safeAreaInset.Bottom;
                }

                return minHeight;
            }
        }

        private int ButtonHeight { get; } = CalbedexUtil.OnPlatform(52, 60, 0);

        /// <summary>
        /// Maps zone titles to their grid rows so zone details fetched by name can update the right
        /// row; the first row added under a title keeps the key.
        /// </summary>
        private Dictionary<string, DrawingBottomSheetItemGrid> ZoneItems = new Dictionary<string, DrawingBottomSheetItemGrid>();

        /// <summary>
        /// Unique per instance, so Close disposes only the cached images loaded by this sheet's
        /// rows, not those of other sheets.
        /// </summary>
        private readonly string ImagesDisposeTag = $"bottom_sheet_drawing_images_{Guid.NewGuid().ToString()}";

        public BottomSheetDrawing(int projectID, BottomSheetDrawingConfiguration configuration)
            : base(configuration)
        {
            // Must run before SetupUI, since the property handlers it triggers touch ButtonGrid
            // and the section layouts defined in XAML.
            InitializeComponent();
            ProjectID = projectID;
            PrimaryButton = new PrimaryFrameButton() { HorizontalOptions = LayoutOptions.FillAndExpand };
            SetupUI(configuration);
        }

        private void SetupUI(BottomSheetDrawingConfiguration configuration)
        {
            // Each bindable property set below raises OnPropertyChanged immediately, so the button
            // row is rebuilt as the values arrive. RegistrationItems is stored without building
            // rows because BottomSheetIsShown is still false; rows are built in OnAppeared.
            Selection = configuration.Selection;
            Mode = configuration.Mode;

            // Starting with an empty list keeps SecondaryButtons non-null; SetupButtons replaces
            // it afterwards, rebuilding the button row once more.
            SecondaryButtons = new List<DrawingCalloutButton>();
            PrimaryButtonCommand = new Common.Utilities.ClickCommand(PrimaryButtonHandler);
            // The primary button is shown either for creating registrations or for confirming a
            // location, even if the user may not create registrations.
            ShowPrimaryButton = configuration.CanCreateRegistrations || configuration.Mode == Mode.SelectLocation;
            RegistrationItems = configuration.RegistrationItems;
            ZoneAndRoomItems = configuration.ZoneAndRoomItems;
            GisGroupItems = configuration.GisGroupItems;
            DrawingLinkItems = configuration.DrawingLinkItems;
            PlannedItems = configuration.PlannedItems;
            RegistrationMode = configuration.RegistrationMode;
            SelectLocationCommand = configuration.SelectLocationCommand;
            IsSoldUnitProject = configuration.IsSoldUnitProject;

            // Runs after PlannedItems, RegistrationMode and IsSoldUnitProject are stored, because
            // the button texts are derived from them.
            SetupButtons(configuration);

            // Unsubscribed again in Close.
            Appeared += OnAppeared;
        }

        private void SetupButtons(BottomSheetDrawingConfiguration configuration)
        {
            // Collected locally and assigned once at the end, so the button row is rebuilt only
            // once for all secondary buttons.
            var secondaryButtons = new List<DrawingCalloutButton>();

            // Three cases: location selection shows a checkmark "Choose" button; a task template
            // name shows "Create" with the template as detail and no icon; otherwise a plus button
            // for a new issue or registration.
            if (Mode == Mode.SelectLocation)
            {
                PrimaryButtonText = L.T("Choose");
                PrimaryButtonIcon = "Checkmark.png";
            }
            else if (!string.IsNullOrWhiteSpace(configuration.PunchlistTaskTemplateName))
            {
                PrimaryButtonDetailText = configuration.PunchlistTaskTemplateName;
                PrimaryButtonText = L.T("Create");
            }
            else
            {
                // A positive SoldUnitID switches the wording from registration to issue.
                PrimaryButtonText = (UserData.SoldUnitID > 0 ? L.T("New issue") : L.T("New registration"));
                PrimaryButtonIcon = "Plus.png";

                // Only this mode looks at planned items and the default registration type to
                // decide whether the button reads "Create".
                if (Mode == Mode.ViewRegistrations)
                {
                    bool showCreateText = false;
                    // Expects a non-null PlannedItems here. Example: one planned item shows its
                    // text as detail; three show "Planned (3)".
                    if (configuration.PlannedItems.Any())
                    {
                        showCreateText = true;
                        if (configuration.PlannedItems.Count == 1)
                            PrimaryButtonDetailText = configuration.PlannedItems.First().Text;
                        else
                            PrimaryButtonDetailText = $"{L.T("Planned (pl)", "Planned")} ({configuration.PlannedItems.Count.ToString()})";
                    }
                    else
                    {
                        // With no planned items, the detail text comes from the default new
                        // registration type for the current mode.
                        NewRegistrationInformation = RegistrationUtilities.GetNewRegistrationType(RegistrationMode, true);
                        var conditionSoldUnitAndName = UserData.SoldUnitID > 0 && !string.IsNullOrEmpty(NewRegistrationInformation.Name);

                        // For a sold unit user with a named type the detail line is left empty.
                        PrimaryButtonDetailText = conditionSoldUnitAndName
                            ? null
                            : NewRegistrationInformation.Name;

                        // "Create" wording is used only when a registration type exists and the
                        // project is not a sold unit project.
                        showCreateText = (NewRegistrationInformation.Type != RegistrationType.None && !IsSoldUnitProject);
                    }

                    // When the primary button creates the planned or default type, a separate plus
                    // button lets the user create another type through
                    // CreateNewRegistrationHandler.
                    if (showCreateText && configuration.CanCreateRegistrations)
                    {
                        PrimaryButtonText = L.T("Create");
                        PrimaryButtonIcon = null;
                        secondaryButtons.Add(new DrawingCalloutButton()
                        {
                            Image = "Plus.png",
                            Click = CreateNewRegistrationHandler
                        });
                    }
                }
            }

            // Appended last, so the 3D button always sits to the right of the plus button when
            // both are present.
            if (configuration.Show3DButton)
                secondaryButtons.Add(new DrawingCalloutButton { Image = "ThreeD.png", Command = configuration.Open3DCommand });

            SecondaryButtons = secondaryButtons;
        }

        private async void PrimaryButtonHandler()
        {
            // Planned items are checked first, so a sheet with planned items never runs the
            // location command or raises CreateRegistration from this button.
            if (PlannedItems?.Any() == true)
            {
                if (PlannedItems.Count == 1)
                {
                    var item = PlannedItems.First();
                    ItemSelected?.Invoke(this, item);
                }
                else
                {
                    // Each entry keeps its callout item in Data so the choice can be mapped back
                    // after the action sheet closes.
                    var items = PlannedItems.Select((x) => new ActionSheetItem(x.Text + " " + x.Detail, "RegistrationDot.png", false, CalbedexColors.Gray, x)).ToList();
                    DisposeReady = false;
                    var item = await ActionSheet.Show(items);
                    DisposeReady = true;
                    // A dismissed action sheet yields no item, and no event is raised.
                    var calloutItem = item?.Data as DrawingCalloutItem;
                    if (calloutItem != null)
                        ItemSelected?.Invoke(this, calloutItem);
                }
            }
            else
            {
                if (Mode == Mode.SelectLocation)
                {
                    SelectLocationCommand?.Execute(null);
                }
                else
                {
                    // Passes the stored NewRegistrationInformation, which is null unless
                    // SetupButtons ran the ViewRegistrations branch without planned items.
                    Analytics.TrackEvent("Registration", "New", nameof(BottomSheetDrawing));
                    CreateRegistration?.Invoke(this, (RegistrationMode, NewRegistrationInformation));
                }
            }
        }

        private void CreateNewRegistrationHandler()
        {
            Analytics.TrackEvent("Registration", "Create another type", nameof(BottomSheetDrawing));
            // Sends NewRegistrationInformation.None instead of the stored type, so the receiver
            // offers a type choice rather than the default.
            CreateRegistration?.Invoke(this, (RegistrationMode, NewRegistrationInformation.None));
        }

        private async void OnAppeared(object sender, EventArgs args)
        {
            // Rows are built before BottomSheetIsShown is set, so the RegistrationItems
            // assignments that follow can rebuild the list through OnPropertyChanged.
            await UpdateItemLayouts();

            BottomSheetIsShown = true;
            if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                // Room details are fetched only when a building is selected and the room has a
                // number or a name.
                if (Selection.Building != null && (!string.IsNullOrEmpty(Selection.Room?.Number) || !string.IsNullOrEmpty(Selection.Room?.Name)))
                {
                    // The room and zone requests have separate try blocks, so a failed room
                    // request still lets zone counts load.
                    try
                    {
                        var result = await WS.Field.GetBottomSheetDetailsForRoomAsync(Selection.Building.ID, Selection.Room.UniqueID, Selection.BuildingBaseID, Selection.Room.Name, Selection.Room.Number, Selection.Room.Name);
                        UpdateRoomLinkedItemsCount(result.Value);
                    }
                    catch (Exception e)
                    {
                        CrashReporting.ReportError(e);
                    }
                }
                try
                {
                    // Zones are requested by their displayed text, which is also the key in
                    // ZoneItems used by UpdateZonesLinkedItemsCount.
                    var zoneNameStrings = ZoneCalloutItems.Select((zoneItem) => zoneItem.Text).ToList();

                    if (zoneNameStrings.Count > 0)
                    {
                        var result = (await WS.Field.GetBottomSheetDetailsForZonesAsync(zoneNameStrings)).Value;
                        if (result != null)
                        {
                            foreach (var item in result)
                                UpdateZonesLinkedItemsCount(item);
                        }
                    }
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e);
                }
            }
            else
            {
                // Offline, only a properties count from the local selection is shown, and only
                // when there are room properties.
                if (Selection.Building != null && (!string.IsNullOrEmpty(Selection.Room?.Number) || !string.IsNullOrEmpty(Selection.Room?.Name)) && Selection.RoomProperties?.Any() == true)
                {
                    UpdateRoomLinkedItemsCount(new APP_DrawingBottomSheetItemDetails() { PropertiesCount = Selection.RoomProperties.Count });
                }
            }
        }

        /// <summary>
        /// Each outbox handler follows the same pattern: copy the list, replace every entry whose
        /// ID matches the action's object ID, then assign the copy on the main thread. Assigning a
        /// new list, rather than changing it in place, makes the bindable property report a change,
        /// so OnPropertyChanged rebuilds the rows when the sheet is shown.
        /// </summary>
        private void TaskOutbox_Changed(object sender, TaskAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    registrationItemsCopy[i] = new TaskOutboxDrawingCalloutItem(e);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }

        /// <summary>
        /// After sending, the row is rebuilt from the task cache entry for the object, not from the
        /// outbox action.
        /// </summary>
        private void TaskOutbox_Sent(object sender, TaskAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    var taskItem = ProjectCache.Instance.GetTaskListCache(ProjectID).GetItem(e.ObjectID);
                    registrationItemsCopy[i] = new TaskDrawingCalloutItem(taskItem, RegistrationItemMoreCommand);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }

        /// <summary>
        /// Both control plan handlers build the row from the outbox action itself.
        /// </summary>
        private void ControlPlanRegistrationOutbox_Changed(object sender, ControlPlanRegistrationAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    registrationItemsCopy[i] = new ControlPlanRegistrationDrawingCalloutItem(e);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }

        private void ControlPlanRegistrationOutbox_Sent(object sender, ControlPlanRegistrationAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    registrationItemsCopy[i] = new ControlPlanRegistrationDrawingCalloutItem(e);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }

        private void ChecklistOutbox_Changed(object sender, ChecklistAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    registrationItemsCopy[i] = new ChecklistDrawingCalloutItem(e);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }

        /// <summary>
        /// After sending, the row is rebuilt from the checklist cache entry for the object.
        /// </summary>
        private void ChecklistOutbox_Sent(object sender, ChecklistAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    var checklistItem = ProjectCache.Instance.GetChecklistListCache(ProjectID).Get(e.ObjectID);
                    registrationItemsCopy[i] = new ChecklistDrawingCalloutItem(checklistItem);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }

        /// <summary>
        /// After sending, the row is rebuilt from the capture cache entry for the object and gets
        /// the shared more command.
        /// </summary>
        private void CaptureOutbox_Sent(object sender, CaptureAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    var captureItem = ProjectCache.Instance.GetCaptureListCache(ProjectID).Get(e.ObjectID);
                    registrationItemsCopy[i] = new CaptureDrawingCalloutItem(captureItem, RegistrationItemMoreCommand);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }

        /// <summary>
        /// While pending, the row is built from the outbox action.
        /// </summary>
        private void CaptureOutbox_Changed(object sender, CaptureAction e)
        {
            var registrationItemsCopy = RegistrationItems.ToList();
            for (int i = 0; i < registrationItemsCopy.Count; i++)
            {
                if (registrationItemsCopy[i].ID == e.ObjectID)
                {
                    registrationItemsCopy[i] = new CaptureDrawingCalloutItem(e, RegistrationItemMoreCommand);
                }
            }

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                return RegistrationItems = registrationItemsCopy;
            });
        }


        /// <summary>
        /// A button's Command wins over its Click delegate; Click is wrapped in a command only when
        /// no Command is set.
        /// </summary>
        private void AddSecondaryButton(DrawingCalloutButton button)
        {
            var secondaryButton = new SecondaryFrameButton
            {
                Image = button.Image,
                ButtonCommand = button.Command ?? new Common.Utilities.ClickCommand(() => button.Click?.Invoke()),
                VerticalOptions = LayoutOptions.Center
            };

            // Each secondary button gets its own auto-width column appended at the right of row 0.
            ButtonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ButtonGrid.AddChild(secondaryButton, 0, ButtonGrid.ColumnDefinitions.Count - 1);
        }

        private void UpdatePrimaryButton()
        {
            // PrimaryButton.IsVisible doubles as the "already in the grid" flag. The new star
            // column is inserted at index 0, so the primary button, placed in the default column
            // 0, takes the remaining width.
            if (ShowPrimaryButton && !PrimaryButton.IsVisible)
            {
                ButtonGrid.Children.Add(PrimaryButton);
                ButtonGrid.ColumnDefinitions.Insert(0, new ColumnDefinition { Width = GridLength.Star });
            }

            PrimaryButton.VerticalOptions = LayoutOptions.Center;
            PrimaryButton.IsVisible = ShowPrimaryButton;
        }

        private void UpdateSecondaryButtons()
        {
            // Clears the grid and resets the primary button's visibility so UpdatePrimaryButton
            // adds it again; it must run before the secondary buttons are appended so the star
            // column stays first.
            ButtonGrid.Children.Clear();
            ButtonGrid.ColumnDefinitions.Clear();
            PrimaryButton.IsVisible = false;

            UpdatePrimaryButton();

            SecondaryButtons?.ForEach(AddSecondaryButton);
        }

        private void OnItemSelected(DrawingCalloutItem item)
        {
            ItemSelected?.Invoke(this, item);
        }

        /// <summary>
        /// Pushes each bindable property into the primary button or the layouts.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(RoomDetailIcon):
                    UpdateRoomDetailIcon();
                    break;
                case nameof(PrimaryButtonText):
                    PrimaryButton.Title = PrimaryButtonText;
                    break;
                case nameof(PrimaryButtonDetailText):
                    PrimaryButton.Detail = PrimaryButtonDetailText;
                    // Any detail text change, including to null, makes the title bold.
                    PrimaryButton.TitleFontAttributes = FontAttributes.Bold;
                    break;
                case nameof(ShowPrimaryButton):
                    UpdatePrimaryButton();
                    break;
                case nameof(PrimaryButtonIcon):
                    PrimaryButton.Image = PrimaryButtonIcon;
                    break;
                case nameof(PrimaryButtonCommand):
                    PrimaryButton.ButtonCommand = PrimaryButtonCommand;
                    break;
                case nameof(SecondaryButtons):
                    UpdateSecondaryButtons();
                    break;
                // Before the sheet has appeared, a new list is only stored; OnAppeared builds it.
                case nameof(RegistrationItems):
                    if (BottomSheetIsShown)
                        UpdateRegistrationItems();
                    break;
            }
        }

        private void UpdateRoomDetailIcon()
        {
            if (RoomItem != null)
                RoomItem.DetailIcon = RoomDetailIcon;
        }

        private async Task UpdateItemLayouts()
        {
            // Builds all four sections, waits briefly, then fades each section in or out according
            // to whether its list has items; all four lists must be non-null.
            double uiScale = DependencyServiceFactory.AppUtils.GetUIScale();
            UpdateRegistrationItems();
            UpdateDrawingLinkItems(uiScale);
            UpdateZoneAndRoomItems(uiScale);
            UpdateGisGroupItems(uiScale);
            await Task.Delay(50);
            await Task.WhenAll(
                BottomSheetUtilities.FadeToVisible(RegistrationsStackLayout, RegistrationItems.Count > 0),
                BottomSheetUtilities.FadeToVisible(ZonesStackLayout, ZoneAndRoomItems.Count > 0),
                BottomSheetUtilities.FadeToVisible(DrawingLinksStackLayout, DrawingLinkItems.Count > 0),
                BottomSheetUtilities.FadeToVisible(GisGroupsStackLayout, GisGroupItems.Count > 0)
                );
        }

        /// <summary>
        /// Builds at most MAX_ITEMS_TO_SHOW rows, each preceded by a hairline, plus one closing
        /// hairline. Example: 8 items give 5 rows, 6 hairlines, a badge reading 8, a header arrow,
        /// and a header tap that opens all 8.
        /// </summary>
        private void UpdateRegistrationItems()
        {
            double uiScale = DependencyServiceFactory.AppUtils.GetUIScale();

            List<View> items = new List<View>();
            var totalItemRegistrationCount = RegistrationItems.Count;

            foreach (var registrationItem in RegistrationItems.Take(MAX_ITEMS_TO_SHOW).ToList())
            {
                DrawingBottomSheetItemGrid itemGrid = new DrawingBottomSheetItemGrid(ImagesDisposeTag)
                {
                    Title = registrationItem.Text,
                    Detail = registrationItem.Detail,
                    Icon = registrationItem.Icon,
                    MoreButtonIcon = registrationItem.MoreIcon,
                    MoreButtonIconTintColor = registrationItem.MoreIconTintColor,
                    TintColor = registrationItem.TintColor,
                    MoreButtonCommand = registrationItem.MoreCommand,
                    ItemClickCommand = new Common.Utilities.ClickCommand(() => OnItemSelected(registrationItem)),
                    PreviewThumbnailUrl = registrationItem.PreviewThumbnailUrl
                };

                items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });
                items.Add(itemGrid);
            }

            if (totalItemRegistrationCount > 0)
                items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });


            // Only in this case does the header open the full list through OnTitleViewClicked.
            if (totalItemRegistrationCount > MAX_ITEMS_TO_SHOW)
            {
                BadgeLabel.Text = RegistrationItems.Count.ToString();
                BadgeBackgroundFrame.IsVisible = true;
                HeaderDisclosureArrow.IsVisible = true;

                TitleView.AddClickGesture((item) => OnTitleViewClicked(item), null, true);
            }

            // Batching groups the removals and additions below into one layout pass.
            RegistrationsStackLayout.BatchBegin();

            UpdateRegistrationsTitleLabel();

            RegistrationsTitleLabel.IsVisible = totalItemRegistrationCount > 0;

            // Only the row grids and hairlines are removed, so the title label and other fixed
            // children stay in place.
            foreach (View child in RegistrationsStackLayout.Children.Where((child) => child is DrawingBottomSheetItemGrid || child is Hairline).ToList())
            {
                RegistrationsStackLayout.Children.Remove(child);
            }

            foreach (View child in items)
            {
                RegistrationsStackLayout.Children.Add(child);
            }

            RegistrationsStackLayout.BatchCommit();


        }

        /// <summary>
        /// The title depends mainly on the first item; an empty list leaves the current text
        /// unchanged.
        /// </summary>
        private void UpdateRegistrationsTitleLabel()
        {
            var firstCalloutItem = RegistrationItems.FirstOrDefault();
            if (firstCalloutItem != null)
            {
                // Task rows are titled as tasks or issues, except in the inspection plan mode;
                // draft rows always are.
                if (firstCalloutItem is TaskDrawingCalloutItem && RegistrationMode != RegistrationMode.InspectionPlan ||
                    firstCalloutItem is TaskOutboxDrawingCalloutItem && RegistrationMode != RegistrationMode.InspectionPlan ||
                    firstCalloutItem is DraftDrawingCalloutItem)
                {
                    RegistrationsTitleLabel.Text = IsSoldUnitProject ? L.T("Issues") : L.T("Tasks");
                    return;
                }

                if (firstCalloutItem is CaptureDrawingCalloutItem captureItem)
                {

                    // Non-capture items count as a null type here. Example: photos plus 360 photos
                    // give two distinct types, and the title becomes "Photos".
                    if (RegistrationItems.Select((calloutItem) => (calloutItem as CaptureDrawingCalloutItem)?.CaptureType).Distinct().Count() >= 2)
                    {
                        RegistrationsTitleLabel.Text = Common.Utilities.L.T("Photos");
                        return;
                    }

                    // A capture type other than these two leaves the label as it was.
                    if (captureItem.CaptureType == CaptureTypeEnum.Photo)
                        RegistrationsTitleLabel.Text = L.T("Photo albums");
                    else if (captureItem.CaptureType == CaptureTypeEnum.Image360)
                        RegistrationsTitleLabel.Text = L.T("360 photos");
                }
                else if (firstCalloutItem is CaptureSiteWalkDrawingCalloutItem)
                {
                    RegistrationsTitleLabel.Text = Common.Utilities.L.T("SiteWalk");
                    return;
                }
                else
                {
                    // "Checklists" only when every item is a checklist, otherwise the general
                    // "Registrations" title.
                    RegistrationsTitleLabel.Text = RegistrationItems.All((item) => item is ChecklistDrawingCalloutItem)
                        ? L.T("Checklists")
                        : L.T("Registrations");
                }
            }
        }

        /// <summary>
        /// Rebuilds the GIS section with one row per group and the attribute count as properties
        /// count. The closing hairline is added even when the list is empty; UpdateItemLayouts
        /// fades out the empty section.
        /// </summary>
        private void UpdateGisGroupItems(double uiScale)
        {
            List<View> items = new List<View>();

            foreach (GisDrawingCalloutItem item in GisGroupItems)
            {
                DrawingBottomSheetItemGrid itemGrid = new DrawingBottomSheetItemGrid(ImagesDisposeTag)
                {
                    Title = item.Text,
                    Icon = item.Icon,
                    Detail = item.GisGroupData.LayerName,
                    PropertiesCount = item.GisGroupData.AttributeCount,
                    TintColor = item.TintColor,
                    ItemClickCommand = new Common.Utilities.ClickCommand(() => OnItemSelected(item)),
                };

                items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });
                items.Add(itemGrid);
            }

            items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });

            GisGroupsStackLayout.BatchBegin();

            GisGroupsTitleLabel.Text = Common.Utilities.L.T("GIS data");

            foreach (View child in GisGroupsStackLayout.Children.Where((child) => child is DrawingBottomSheetItemGrid || child is Hairline).ToList())
            {
                GisGroupsStackLayout.Children.Remove(child);
            }

            foreach (View child in items)
            {
                GisGroupsStackLayout.Children.Add(child);
            }

            GisGroupsStackLayout.BatchCommit();
        }

        /// <summary>
        /// Also records the room row in RoomItem and zone rows in ZoneItems so the counts fetched
        /// in OnAppeared can be written to them later.
        /// </summary>
        private void UpdateZoneAndRoomItems(double uiScale)
        {
            List<View> items = new List<View>();

            foreach (DrawingCalloutItem item in ZoneAndRoomItems)
            {
                DrawingBottomSheetItemGrid itemGrid = new DrawingBottomSheetItemGrid(ImagesDisposeTag)
                {
                    Title = item.Text,
                    Detail = item.Detail,
                    Icon = item.Icon,
                    TintColor = item.TintColor,
                    ItemClickCommand = IsSoldUnitProject ? null : new Common.Utilities.ClickCommand(() => OnItemSelected(item)),
                };

                if (item is RoomDrawingCalloutItem)
                {
                    RoomItem = itemGrid;
                }
                else if (!ZoneItems.ContainsKey(itemGrid.Title))
                {
                    ZoneItems.Add(itemGrid.Title, itemGrid);
                }

                items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });
                items.Add(itemGrid);
            }

            items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });

            ZonesStackLayout.BatchBegin();

            ZonesTitleLabel.Text = Common.Utilities.L.T("Rooms and zones");

            foreach (View child in ZonesStackLayout.Children.Where((child) => child is DrawingBottomSheetItemGrid || child is Hairline).ToList())
            {
                ZonesStackLayout.Children.Remove(child);
            }

            foreach (View child in items)
            {
                ZonesStackLayout.Children.Add(child);
            }

            ZonesStackLayout.BatchCommit();
        }

        /// <summary>
        /// Tasks, forms and files come from the fetched details, but the properties count is always
        /// taken from the local selection, so Selection.RoomProperties must be non-null.
        /// </summary>
        public void UpdateRoomLinkedItemsCount(APP_DrawingBottomSheetItemDetails roomItemDetails)
        {
            if (RoomItem != null)
            {
                RoomItem.TasksCount = roomItemDetails.TasksCount;
                RoomItem.FormsCount = roomItemDetails.FormsCount;
                RoomItem.FilesCount = roomItemDetails.FileCount;
                RoomItem.PropertiesCount = Selection.RoomProperties.Count;

                // Setting RoomDetailIcon reaches the room row through OnPropertyChanged and
                // UpdateRoomDetailIcon.
                if (!string.IsNullOrEmpty(roomItemDetails.DRofusURL))
                {
                    RoomDetailIcon = "dRofusSmall.png";
                }
            }
        }

        /// <summary>
        /// Details are matched to rows by zone name; details with no name or an unknown name are
        /// ignored.
        /// </summary>
        public void UpdateZonesLinkedItemsCount(APP_DrawingBottomSheetItemDetails zoneItemDetails)
        {
            if (ZoneItems?.Count > 0 && ZoneCalloutItems.Count > 0 && !string.IsNullOrEmpty(zoneItemDetails.ZoneName) && ZoneItems.TryGetValue(zoneItemDetails.ZoneName, out var itemGrid))
            {
                itemGrid.TasksCount = zoneItemDetails.TasksCount;
                itemGrid.FormsCount = zoneItemDetails.FormsCount;
                itemGrid.FilesCount = zoneItemDetails.FileCount;
                itemGrid.PropertiesCount = zoneItemDetails.PropertiesCount;
            }
        }

        /// <summary>
        /// Rebuilds the drawing link section with thumbnails; like the other sections, a closing
        /// hairline is always added.
        /// </summary>
        private void UpdateDrawingLinkItems(double uiScale)
        {
            List<View> items = new List<View>();

            foreach (DrawingLinkDrawingCalloutItem drawingLink in DrawingLinkItems)
            {
                DrawingBottomSheetItemGrid drawingLinkItemGrid = new DrawingBottomSheetItemGrid(ImagesDisposeTag)
                {
                    Title = drawingLink.Text,
                    Detail = drawingLink.Detail,
                    Thumbnail = drawingLink.Thumbnail,
                    TintColor = drawingLink.TintColor,
                    ItemClickCommand = new Common.Utilities.ClickCommand(() => OnItemSelected(drawingLink)),
                };

                items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });
                items.Add(drawingLinkItemGrid);
            }

            items.Add(new Hairline(uiScale) { Margin = new Thickness(12, 0, 0, 0) });


            DrawingLinksStackLayout.BatchBegin();

            DrawingLinksTitleLabel.Text = Common.Utilities.L.T("Drawing links");

            foreach (View child in DrawingLinksStackLayout.Children.Where((child) => child is DrawingBottomSheetItemGrid || child is Hairline).ToList())
            {
                DrawingLinksStackLayout.Children.Remove(child);
            }

            foreach (View child in items)
            {
                DrawingLinksStackLayout.Children.Add(child);
            }

            DrawingLinksStackLayout.BatchCommit();
        }


        /// <summary>
        /// The base sheet passes the height available for scrolling, which becomes the wrapper grid
        /// row height.
        /// </summary>
        public override void ScrollableAreaChanged(int height)
        {
            ScrollViewWrapperGridRow.Height = height;
        }

        public override double InnerScrollViewScrollY()
        {
            return MainScrollView.ScrollY;
        }

        /// <summary>
        /// Lets the base sheet stop inner scrolling while it drags the sheet itself.
        /// </summary>
        public override void SetInnerScrollViewScrollDisable(bool disable)
        {
            MainScrollView.ScrollingEnabled = !disable;
        }

        public override async Task Close()
        {
            // The base close runs first; BottomSheetIsShown is still true afterwards, so clearing
            // RegistrationItems also clears its rows.
            await base.Close();
            RegistrationItems = new List<DrawingCalloutItem>();
            ZoneAndRoomItems = new List<DrawingCalloutItem>();
            DrawingLinkItems = new List<DrawingLinkDrawingCalloutItem>();
            // Releases the images loaded under this sheet's tag before the flag is reset and the
            // Appeared handler removed.
            CachedImage.DisposeImagesWithTag(ImagesDisposeTag);
            BottomSheetIsShown = false;
            Appeared -= OnAppeared;
        }

        /// <summary>
        /// Collapses the sheet to its button row. Without any buttons there is nothing to show
        /// there, so it returns.
        /// </summary>
        public async Task TranslateToFirstStep()
        {
            if (!ShowPrimaryButton && SecondaryButtons?.Any() != true)
                return;

            // Skipped while an animation runs or when the sheet already sits within 0.01 of
            // MinHeight.
            if (!IsAnimating && !BottomSheetUtilities.Equals(Math.Abs(TotalYTranslation), MinHeight, 0.01))
                await AnimateTo(MinHeight);
        }

        /// <summary>
        /// Lists all registration items in their current order, not only the first
        /// MAX_ITEMS_TO_SHOW; only task rows get a more button.
        /// </summary>
        private void OnTitleViewClicked(VisualElement item)
        {
            var pickerItems = RegistrationItems.Select((x) => new ListItem()
            {
                Name = x.Text,
                VerticalDetail = x.Detail,
                Image = x.Icon,
                ImageTintColor = x.TintColor,
                Data = x,
                ShowMoreButton = x is TaskDrawingCalloutItem,
                MoreButtonClicked = OnMoreButtonClicked
            }).ToList();

            var popUp = new SelectItemPopupPage(RegistrationsTitleLabel.Text, pickerItems, new SelectItemPopupPage.Configuration() { OrderBy = SortType.None });
            // Both handlers are removed again in SelectRegistrationPopUp_Popped.
            popUp.ItemsSelected += SelectRegistrationPopUp_ItemSelected;
            popUp.Popped += SelectRegistrationPopUp_Popped;
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsyncFixed(popUp);
        }

        /// <summary>
        /// The popup is closed before the task's more command runs.
        /// </summary>
        private void OnMoreButtonClicked(ListItem item)
        {
            var taskCalloutItem = item.Data as TaskDrawingCalloutItem;

            if (taskCalloutItem != null)
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsyncFixed();
                taskCalloutItem.MoreCommand.Execute(null);
            }
        }

        /// <summary>
        /// Unsubscribes from the closed popup so it no longer calls back into this sheet.
        /// </summary>
        private void SelectRegistrationPopUp_Popped(object sender, EventArgs e)
        {
            if (sender is SelectItemPopupPage selectItemPopup)
            {
                selectItemPopup.ItemsSelected -= SelectRegistrationPopUp_ItemSelected;
                selectItemPopup.Popped -= SelectRegistrationPopUp_Popped;
            }
        }

        /// <summary>
        /// Only the first selected item is used; the popup is closed before ItemSelected is raised.
        /// </summary>
        private void SelectRegistrationPopUp_ItemSelected(object sender, List<ListItem> items)
        {
            var calloutItem = items.First().Data as DrawingCalloutItem;

            if (calloutItem != null)
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsyncFixed();
                OnItemSelected(calloutItem);
            }
        }
    }
}
