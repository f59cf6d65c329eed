/*
 * Draws the user's or selection's marker on the floor-plan tile view, opens the 3D element callout
 * when a cube element is tapped, and decides which registration page to open when a room or zone
 * already has a linked checklist. OpenFolders reads cubeTapPoint and CubeView state, fills the
 * view model's selection, then starts a web request whose completion handler stores
 * currentConditionalFolderImage and shows the callout's folder icon on the main thread.
 * CheckForLinkedChecklistPage takes a candidate page and returns it unchanged, swaps it for
 * another page, or returns null, depending on the action-sheet choice.
 */
using BimServer.Shared.Lucene;
using Common.Filter;
using Common;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Resources;
using Common.Utilities;
using Common.Views;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Controls;
using Field.Models;
using Field.Services;
using Field.ViewModels;
using Field.Service;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using View = Xamarin.Forms.View;

namespace Field.Views
{
    public partial class DrawingPage : ExtendedContentPage
    {
        #region notifyCompletion

        /// <summary>
        /// Being async void, callers cannot await it, and the location permission check runs before
        /// any guard, so every call does that check.
        /// </summary>
        private async void NotifyCompletion(ResourceManager.Type type, Double2? mapPosition = null, Double2? mapOffset = null)
        {
            bool isLocEnabled = await PermissionUtil.CheckPermission(Permission.Location);
            // Since && binds tighter than ||, these are four independent reasons to ignore the
            // call: clearing with no secondary view, centering on the user without permission or
            // with location off, full-screen mode, or no drawings unless the selection is a space.
            if (type == ResourceManager.Type.ClearSpot && !ViewModel.ShowingSecondaryView ||
                type == ResourceManager.Type.CenterOnUser && (!isLocEnabled || !ViewModel.IsLocationEnabled) ||
                ViewModel.ShowingFullScreen ||
                ProjectCache.Instance.Bim.HasDrawings == false && ViewModel.Selection.LocationType != LocationType.Space) // If there is no floor plans avaiable, any call should just be ignored
                return;

            // An explicit mapPosition takes priority over the selection's position, and with
            // neither there is nothing to draw.
            if (mapPosition == null && ViewModel.Selection.MapPosition == null)
                return;

            // Heading of the 3D camera on the floor plan
            float heading = CubeView != null ? (float)(ViewModel.Selection.Mapping?.To2DHeading(CubeView.CameraDirection) ?? 0) : 0f;

            // Draw spot
            TileView?.ShowSpot(mapPosition ?? ViewModel.Selection.MapPosition.Value, type, heading);

            // The offset is added after the spot is drawn, so an offset of (10, -5) shifts the
            // current center by exactly that amount.
            if (TileView != null && mapOffset != null)
                TileView.Center += mapOffset.Value;
        }

        #endregion

        #region events

        #region openFolds

        /// <summary>
        /// A tap while a 3D callout is open only closes it, so a second tap is needed to open a
        /// callout for another element.
        /// </summary>
        private void OpenFolders(int element)
        {
            // Handle Callout 3D first if exists
            if (Callout3D != null)
            {
                CloseCallout3D(true);
                return;
            }

            if (cubeTapPoint == null)
                return;

            // With a null CubeView the lifted comparison is false, so the callout opens only for a
            // positive selected ID.
            if (CubeView?.SelectedID > 0)
            {
                CreateCallout3D();

                // The tap point is in CubeView coordinates, and these size differences shift it
                // into MainGrid coordinates. For example, a 1000x800 grid and a 600x500 cube move
                // a tap at (100, 50) to (500, 350).
                double verticalDifference = MainGrid.Height - CubeView.Height;
                double horizontalDifference = MainGrid.Width - CubeView.Width;
                Callout3D.ComputeSize((int)MainGrid.Width, (int)MainGrid.Height, (int)(cubeTapPoint.Value.X + horizontalDifference), (int)(cubeTapPoint.Value.Y + verticalDifference), true);
                SetCalloutSpot(ref CalloutSpot3D, true, cubeTapPoint, horizontalDifference, verticalDifference);
                // The selection is updated before the title is built below, because the title
                // reads ElementName and ElementProperties from it.
                ViewModel.SetTargetPosition(CubeView.ClickPosition);
                ViewModel.SetElement(element);
                ViewModel.Selection.UpdateGridCellName(CubeView.ClickPosition);
                SetSelectedRoomAndZones();

                // The display name comes from the trimmed element name and the IFC name property.
                // Item1 becomes the title text and Item2 its color.
                var elementDisplayNameAndColor = BimUtilities.GetElementDisplayNameAndColor(ViewModel.Selection?.ElementName?.Trim(), ViewModel.Selection?.ElementProperties?.FirstOrDefault(x => x.Key == BimFilterConstants.IfcNameAttributeStr)?.Value);
                var calloutTitleString = elementDisplayNameAndColor.Item1;
                var calloutTaskTitleColor = elementDisplayNameAndColor.Item2;
                Callout3D.TitleText = calloutTitleString;
                Callout3D.TitleColor = calloutTaskTitleColor;
                Callout3D.TitleIcon = "Info.png";

                // Each early return leaves the callout open without asking the server about files,
                // so the folder icon keeps its current state.
                if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
                    return;

                if (String.IsNullOrWhiteSpace(ViewModel.FreeModelData?.ElementsDirName))
                    return;

                if (ViewModel.Selection?.ElementProperties == null)
                    return;

                // The request runs asynchronously, and its result arrives through the completion
                // handler below.
                Field.Services.WS.Field.BeginGetBuildingElementLandingDataContainsFiles(
                    ViewModel.Selection.BuildingBaseID,
                    ViewModel.Selection.ElementUniqueID,
                    null,
                    OnGetBuildingElementLandingDataContainsFilesCompleted);
            }
        }

        /// <summary>
        /// The response may arrive off the UI thread, so all handling, including the field write,
        /// is marshaled to the main thread.
        /// </summary>
        void OnGetBuildingElementLandingDataContainsFilesCompleted(ResponseConditionalFolderImageTuple conditionalFolderImageTuple)

        {
            Device.BeginInvokeOnMainThread(() =>
            {
                currentConditionalFolderImage = conditionalFolderImageTuple?.Value;

                // The result is checked against the selection's current element ID, and a mismatch
                // leaves the folder icon untouched.
                if (!FieldUtilities.CheckValidConditionalFolderImageID(currentConditionalFolderImage, ViewModel.Selection.ElementUniqueID))
                    return;

                // The callout may have been closed while the request was running.
                if (Callout3D == null)
                    return;

                Callout3D.FolderImageIsVisible = currentConditionalFolderImage.ContainsFiles;
            });
        }

        #endregion

        #region showCreateChecklistActionSheet

        /// <summary>
        /// Presents whether to create a new checklist or edit an existing linked checklist.
        /// </summary>
        /// <param name="page"></param>
        async Task<Page> CheckForLinkedChecklistPage(Page page)
        {
            // A null linkedElementType means nothing is linked, and the incoming page is returned
            // as is.
            var (linkedElementType, linkedElementID, checklistID, title, selectMessage) = ViewModel.GetLinkedChecklistsDetails();

            if (linkedElementType != null)
            {
                // The Create Form Registration action sheet only applies to Room and Zone registrations. Should only be presented if no new Activity or Room Occupation form
                // should be created for the selected Activity or Room.
                bool isUniqueFormRegistration = page is ComposeChecklistPageBase &&
                                                (ViewModel.RegistrationManager.Mode == RegistrationMode.Form &&
                                                ViewModel.RegistrationManager.ChecklistFilter?.Identifiers?.Count == 1 ||
                                                ViewModel.RegistrationManager.Mode != RegistrationMode.Form &&
                                                ViewModel.RegistrationManager.ControlPlanRegistrationFilter?.ItemIDs?.Count == 1);

                if ((linkedElementType == LocationLinkTypeEnum.Room || linkedElementType == LocationLinkTypeEnum.ZoneLayer) &&
                    linkedElementID >= 1 &&
                    isUniqueFormRegistration)
                {
                    var actions = new List<ActionSheetItem>() { };

                    var editExistingChecklistAction = new ActionSheetItem(L.T("Edit existing checklist"),
                                                                         "Pencil.png");
                    var createNewChecklistAction = new ActionSheetItem(L.T("Create a different type"),
                                                                         "Add.png");
                    // The edit option is added as a real item only when linkedElementID equals 1.
                    // The create option is always offered.
                    actions.Add(linkedElementID == 1 ? editExistingChecklistAction : null);
                    actions.Add(createNewChecklistAction);

                    // The chosen item is compared by reference with the two action objects, so
                    // anything else counts as cancellation.
                    var result = await ActionSheet.Show(actions, title, null, selectMessage);

                    // Create new
                    if (result == createNewChecklistAction)
                    {
                        // The candidate page is replaced with an empty registration page for the
                        // current mode and selection.
                        page = RegistrationUtilities.GetEmptyRegistrationPage(ViewModel.RegistrationMode, ViewModel.Selection);
                    }

                    // Edit existing
                    else if (result == editExistingChecklistAction)
                    {
                        if (ViewModel.RegistrationMode == RegistrationMode.Form)
                        {
                            // If no loaded checklist has the linked ID, the page becomes null.
                            var linkedChecklist = ViewModel.RegistrationManager.Checklists.FirstOrDefault(x => x.ID == checklistID.Value);
                            var checklistPage = linkedChecklist != null ? FieldChecklistUtilities.GetChecklistPage(linkedChecklist.TypeID, checklistID.Value, linkedChecklist.Title, linkedChecklist.IsCreatedFromPlanned2D3DChecklist)
                                                                        : null;
                            page = checklistPage;
                        }
                        else
                        {
                            // In control-plan mode the same lookup is done on registrations, and
                            // the planned 2D/3D flag is read from the registration's checklist.
                            var linkedControlPlanRegistration = ViewModel.RegistrationManager.ControlPlanRegistrations.FirstOrDefault(x => x.ID == checklistID.Value);
                            var controlPlanRegistrationPage = linkedControlPlanRegistration != null ? FieldChecklistUtilities.GetChecklistPage(linkedControlPlanRegistration.TypeID, checklistID.Value, linkedControlPlanRegistration.Title, linkedControlPlanRegistration.Checklist.IsCreatedFromPlanned2D3DChecklist)
                                                                                                     : null;
                            page = controlPlanRegistrationPage;

                        }
                    }

                    // Cancelled
                    else
                    {
                        // Cancelling returns null rather than the original page.
                        page = null;
                    }
                }
            }

            // The result is the original page, a replacement page, or null.
            return page;
        }

        #endregion

        #endregion
    }
}
