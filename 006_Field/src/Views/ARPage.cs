/*
 * Drives an AR page for building models: it shows a bottom-sheet callout for the picked 3D
 * element, and turns that pick either into a chosen location or into a new registration page. A
 * chosen location stops AR, pops the modal and raises LocationSelected. The overrides of
 * ARPageBase fill the shared ViewModel.Selection with element name, unique ID, properties and
 * room, using the project cache and the Lucene element lookups. The constructor's Mode decides
 * which callout buttons apply and which path CreateRegistration takes. RegistrationManager is
 * updated whenever a composed registration reports back.
 */
using BIMProxy;
using Common.Caching;
using Common.Collections;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Views
{
    public class ARPage : ARPageBase
    {
        private RegistrationManager RegistrationManager { get; }
        private Mode Mode { get; }
        public bool IsRegistrationModeChanged { get; private set; }
        /// <summary>
        /// Checked first in CreateRegistration; when CanClick returns false the tap is dropped
        /// entirely, before any analytics or screenshot work.
        /// </summary>
        private ItemClickManager ClickManager = new ItemClickManager(4 * 1000);
        /// <summary>
        /// Last folder-image answer for the callout, written only on the main thread inside the
        /// UpdateElementProperties callback.
        /// </summary>
        private ConditionalFolderImageTuple currentConditionalFolderImage;

        /// <summary>
        /// Set to true just before AR is stopped and the modal popped in both location-selection
        /// paths, so code holding the page can tell it closed by a selection.
        /// </summary>
        public bool ARLocationSelected = false;

        /// <summary>
        /// Passed with RoomPolygons to BimUtilities.GetRoom when SetupRoomInformation maps the
        /// selection's position to a room.
        /// </summary>
        private double PixelScale;

        private List<RoomDrawingPolygon> RoomPolygons;

        /// <summary>
        /// Raised only after the modal pop completes, carrying the selected BimSelection.
        /// </summary>
        public event EventHandler<BimSelection> LocationSelected;

        public ARPage(Mode mode, ARViewModelBase viewModel, RegistrationManager registrationManager, List<RoomDrawingPolygon> roomPolygons, double pixelScale) : base(viewModel)
        {
            RoomPolygons = roomPolygons;
            PixelScale = pixelScale;
            Mode = mode;
            RegistrationManager = registrationManager;
        }

        /// <summary>
        /// Builds the callout once and configures it for the page mode and the device size.
        /// </summary>
        protected override void CreateCallout3D()
        {
            // Repeated calls return here, so handlers are never attached twice.
            if (Callout3D != null)
                return;


            // PrimaryButtonVisible uses an explicit comparison with false, so a null
            // CurrentProject (null == false is false) hides the New button.
            Callout3D = new BottomSheetAR
            {
                PrimaryButtonCommand = new ClickCommand(CreateRegistration),
                PeelButtonCommand = new ClickCommand(Peel),
                PrimaryButtonEnabled = RegistrationUtilities.CanCreateRegistrations(),
                PrimaryButtonVisible = UserCache.Instance.ProjectItemCache.CurrentProject?.HasModuleFreeBim == false,
                TitleButtonCommand = new ClickCommand(Callout3D_TitleClicked),
                InfoButtonCommand = new ClickCommand(Callout3D_InfoClicked),
                PrimaryButtonTitle = L.T("New"),
                AssetButtonImage = "More.png",
                AssetButtonVisible = false,
                ContainerHeight = MainGrid.Height,
                CloseOnBackgroundClicked = false
                
            };

            // Applied after the initializer so mode settings override the defaults, e.g.
            // SelectLocation retitles the primary button "Choose"; an unlisted mode throws after
            // Callout3D is already assigned.
            SetupCallout3DforSelectionMode(Mode);

            // Both hiding and disappearing clear the element selection, whichever way the sheet
            // goes away.
            Callout3D.Hidden += Callout3D_Hidden;
            Callout3D.Disappeared += Callout3D_Hidden;
            Callout3D.ContainerHeight = this.MainGrid.Height;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets the sheet is centred and made 80% of the shorter screen side, e.g.
                // 1024 x 768 gives 0.8 * 768 = 614.4.
                var Dimensions = DependencyService.Get<IAppUtils>().GetDeviceDimensions();
                Callout3D.HorizontalOptions = LayoutOptions.Center;
                Callout3D.WidthRequest = 0.8 * Math.Min(Dimensions.Width, Dimensions.Height);
            }
        }

        private void Callout3D_Hidden(object sender, EventArgs e)
        {
            DeselectElement();
        }

        private async void Callout3D_TitleClicked()
        {
            // The final argument is false in SelectLocation and ViewLocation and true in every
            // other mode.
            var element3DLandingPage = new Element3DLandingPage(
                ViewModel.Selection.BuildingBaseID,
                ViewModel.Selection.ElementUniqueID,
                ViewModel.Selection.ElementName,
                Mode != Mode.SelectLocation && Mode != Mode.ViewLocation);
            await PageExtensions.PushModalAsyncFixed(Navigation, new ExtendedNavigationPage(element3DLandingPage));
        }

        private async void Callout3D_InfoClicked()
        {
            var popup = new ElementInfoPage(
                ElementInfoType.Element3D,
                ViewModel.Selection as BimSelection,
                ViewModel.FreeModelData?.ElementsDirName);

            await PageExtensions.PushPopupAsyncFixed(Navigation, popup);
        }

        /// <summary>
        /// Captures a screenshot into the selection, then on the main thread either completes a
        /// location pick or opens a new-registration page, depending on Mode.
        /// </summary>
        public override void CreateRegistration()
        {
            if (!ClickManager.CanClick())
                return;

            Analytics.TrackEvent("Registration", "New", "ARPage");
            TakeScreenshot(delegate (byte[] screenshot)
            {
                ViewModel.Selection.CubeViewScreenshotBytes = screenshot;
                // The screenshot callback is marshalled to the main thread because the steps below
                // touch navigation and the callout.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    (ViewModel.Selection as BimSelection)?.UpdateGridCellName(ViewModel.Selection.TargetPosition);

                    var selection = (ViewModel.Selection as BimSelection).GetARBimSelectionForRegistration();

                    CloseCallout3D();

                    // In location-selection mode AR is stopped before the pop, and subscribers are
                    // notified only after the page has left the stack.
                    if (Mode == Mode.SelectLocation)
                    {
                        ARLocationSelected = true;
                        AR?.Stop();
                        await Navigation.PopModalAsyncFixed();
                        LocationSelected?.Invoke(this, selection);
                    }
                    else
                    {
                        // A null page means no registration page was produced, so AR keeps running
                        // and nothing is pushed.
                        var page = await RegistrationUtilities.GetNewRegistrationPage(RegistrationManager.Mode, selection);
                        if (page != null)
                        {
                            // AR is paused rather than stopped because the compose page is pushed
                            // on top of this one, and RegistrationSent is wired as its callback.
                            AR?.OnPause();
                            (page as IComposePage).RegistrationSentCallback = RegistrationSent;
                            _ = Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(page));
                        }
                    }
                });
            });
        }
        /// <summary>
        /// Compares modes before anything is changed: with the manager in mode A and a result in
        /// mode B the flag becomes true, the manager absorbs the result, then switches to B and
        /// refreshes.
        /// </summary>
        private void RegistrationSent(RegistrationSentResult result)
        {
            IsRegistrationModeChanged = result.Mode != RegistrationManager.Mode;

            RegistrationManager.UpdateAfterRegistrationSent(result);

            if (IsRegistrationModeChanged)
            {
                RegistrationManager.Mode = result.Mode;
                RegistrationManager.Update();
            }
        }
        /// <summary>
        /// Completes a location pick with the current selection: it keeps only the cube-view
        /// screenshot, clearing the tile one, then stops AR, pops the modal and raises
        /// LocationSelected.
        /// </summary>
        public override void TakeScreenShot_Clicked(object sender, EventArgs e)
        {
            TakeScreenshot(delegate (byte[] screenshot)
            {
                ViewModel.Selection.CubeViewScreenshotBytes = screenshot;
                ViewModel.Selection.TileViewScreenshotBytes = null;

                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ARLocationSelected = true;
                    AR?.Stop();
                    await Navigation.PopModalAsyncFixed();
                    LocationSelected?.Invoke(this, ViewModel.Selection as BimSelection);
                }).ContinueWith(task =>
                {
                    if (task.Exception != null)
                    {
                        CrashReporting.ReportError(task);
                    }
                }, TaskContinuationOptions.OnlyOnFaulted);
            });
        }

        protected override void ReportErrorOnBuilding()
        {
            var exception = new Exception("No rooms found in model");

            // Each part is null-conditional, so a missing cache, site or selection leaves an empty
            // value in the text instead of throwing.
            var additionalInformation = new[]
            {
                "ProjectID: " + (ProjectCache.Instance?.ProjectID) +
                " SiteID: " + (ProjectCache.Instance?.Bim?.Site?.ID) +
                " BuildingBaseID: " + (ViewModel?.Selection?.BuildingBaseID) + ")"
            };

            CrashReporting.ReportError(exception, additionalInformation);
        }

        /// <summary>
        /// Clears the selection's name and unique ID first, so a failed lookup never leaves values
        /// from the previous element.
        /// </summary>
        protected override (string elementName, Color elementColor) GetElementName(int elementID)
        {
            ViewModel.Selection.ElementID = elementID;
            ViewModel.Selection.ElementName = null;
            ViewModel.Selection.ElementUniqueID = null;

            if (ViewModel.FreeModelData?.ElementsDirName != null)
            {
                var (elementHierachy, elementName, elementUniqueID) = LuceneElementBase.GetBimElementName(ViewModel.FreeModelData.ElementsDirName, elementID, CrashReporting.ReportError);
                // Name and unique ID are stored only when both the hierarchy and the unique ID
                // were found; the caption below is still computed from whatever came back.
                if (elementHierachy != null && elementUniqueID != null)
                {
                    ViewModel.Selection.ElementName = elementHierachy;
                    ViewModel.Selection.ElementUniqueID = elementUniqueID;
                }

                var (caption, color) = BimUtilities.GetElementDisplayNameAndColor(elementHierachy, elementName);

                return (caption, color);
            }

            // Without an elements directory there is nothing to look up, so the caption is empty
            // and the colour is the default.
            return (string.Empty, Color.Default);
        }

        /// <summary>
        /// Refreshes the selection's element properties from the first matching Lucene element,
        /// then asks the service, when online and the callout is visible, whether the element has
        /// files.
        /// </summary>
        protected override void UpdateElementProperties()
        {
            if (ViewModel.Selection is BimSelection selection)
            {
                selection.ElementProperties = null;

                if (string.IsNullOrWhiteSpace(ViewModel.FreeModelData?.ElementsDirName))
                    return;

                var bimElementProperties = LuceneElementBase.GetBimElementProperties(ViewModel.FreeModelData?.ElementsDirName, selection.ElementID, CrashReporting.ReportError, false);
                var bimElement = bimElementProperties?.FirstOrDefault();

                if (bimElement == null)
                    return;

                selection.ElementProperties = BimUtilities.GetBimElementPropertiesFromViewElementUI(bimElement);

                if (Callout3D == null)
                    return;

                // The folder image stays hidden until an answer arrives, so an icon from an
                // earlier element does not linger.
                Callout3D.FolderImageIsVisible = false;

                // Only check for photos if the message box is visible and if not offline
                if (Callout3D.IsVisible && DependencyServiceFactory.AppUtils.IsInternetAvailable())
                {
                    Field.Services.WS.Field.BeginGetBuildingElementLandingDataContainsFiles(ViewModel.Selection.BuildingBaseID, ViewModel.Selection.ElementUniqueID,
                        (error, _) =>
                        {
                        },
                        conditionalFolderImageTuple =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                currentConditionalFolderImage = conditionalFolderImageTuple?.Value;
                                // A reply that FieldUtilities rejects against the selection's
                                // current unique ID is ignored, so an answer for an earlier pick
                                // does not set the icon.
                                if (!FieldUtilities.CheckValidConditionalFolderImageID(currentConditionalFolderImage,
                                    ViewModel.Selection.ElementUniqueID))
                                    return;

                                Callout3D.FolderImageIsVisible = currentConditionalFolderImage.ContainsFiles;
                            });
                        });

                }
            }
        }

        protected override void SetupPickInfoUI(int pickInfoID)
        {
            // Base setup runs first, then the room for the new pick position is resolved.
            base.SetupPickInfoUI(pickInfoID);

            SetupRoomInformation();
        }

        /// <summary>
        /// Any failure reading building data yields null instead of an exception.
        /// </summary>
        protected async override Task<List<ViewLevel>> GetBimLevels()
        {
            try
            {
                var buildingData = ProjectCache.Instance.Bim.GetBuildingData(ViewModel.Selection.BuildingBaseID);
                return buildingData.Levels;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected async override Task<List<ResponseRoom>> GetBimRooms()
        {
            try
            {
                var buildingData = ProjectCache.Instance.Bim.GetBuildingData(ViewModel.Selection.BuildingBaseID);

                // When no room entry reports rooms, an empty list is returned instead of null, so
                // callers can tell "no rooms" from a failed lookup.
                if (!buildingData.Rooms.Any(x => x.HasRooms))
                {
                    return new List<ResponseRoom>();
                }

                List<ViewRoom> Rooms = RoomUtilities.GetAllLuceneRoom(ViewModel.Selection.BuildingBaseID, true, true)
                    .Select(RoomUtilities.ToViewRoom).ToList();

                // Room2Site comes only from the first room entry and is paired with every Lucene
                // room of the building in a single ResponseRoom.
                var rooms = buildingData.Rooms.FirstOrDefault()?.Room2Site;

                return new List<ResponseRoom>
                {
                    new ResponseRoom {Room2Site = rooms, Rooms = Rooms}
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void SetupRoomInformation()
        {
            // A selection without a position is left unchanged; when no polygon contains the
            // position, Update receives null.
            if (ViewModel.Selection is BimSelection colorARBimSelection)
            {
                var position = colorARBimSelection.GetPosition();
                if (position == null)
                    return;

                var roomPolygon = BimUtilities.GetRoom(position.Value, RoomPolygons, PixelScale);
                colorARBimSelection.Update(roomPolygon?.LuceneRoom);
            }
        }
        private void SetupCallout3DforSelectionMode(Mode mode)
        {
            switch (mode)
            {
                case Mode.SelectLocation:
                    Callout3D.AssetButtonImage = "Checkmark.png";
                    Callout3D.PrimaryButtonTitle = L.T("Choose");
                    Callout3D.PrimaryButtonImage = "Checkmark.png";
                    break;
                // These modes keep the callout defaults set in CreateCallout3D.
                case Mode.FreeBim:
                case Mode.ViewRegistrations:
                    break;
                case Mode.ViewLocation:
                case Mode.ScreenCapture:
                    Callout3D.PrimaryButtonEnabled = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Unknown type: mode");
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so closing always goes through the view
        /// model's CloseCommand.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ViewModel.CloseCommand?.Execute(null);
            return true;
        }
    }
}
