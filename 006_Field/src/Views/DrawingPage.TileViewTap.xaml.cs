/*
 * Handles taps on the 2D tile map of the drawing page and defines ViewRegion, a box in (theta,
 * phi) angle space that grows from one seed point while new points stay adjacent and their normals
 * stay within 45 degrees of the seed normal. The tap handler filters out taps that should be
 * ignored and may snap the tap to the user's location. It stores the map position, then either
 * drives the open secondary view or opens a bottom sheet with a spot marker, re-centering the map
 * if the tap lies under the sheet. The BIM selection handler resets sheets and GIS selection
 * before reapplying the drawing selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BimServer.Rendering;
using BimServer.Rendering.SceneElements;
using Common;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using DotSpatial.Projections;
using Calbedex.GIS.Models;
using RalsaRo.Extensions;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Controls;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using MR.Gestures;
using Common.Communication;
using Common.Resources;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Point = Xamarin.Forms.Point;
using Size = Xamarin.Forms.Size;
using SelectionMode = Field.ViewModels.SelectionMode;


namespace Field.Views
{
    public partial class DrawingPage
    {
        /// <summary>
        /// Stores theta on X and phi on Y, and starts as a zero-size box around the first point.
        /// The box only grows through AddPoint, and the first point's normal stays the reference.
        /// </summary>
        private class ViewRegion
        {
            public readonly double Distance;
            private readonly double _dPhi;
            private readonly double _dTheta;
            public List<Double2> Points;

            public double LowerBoundTheta { get; set; }

            public double LowerBoundPhi { get; set; }

            public double UpperBoundTheta { get; set; }

            public double UpperBoundPhi { get; set; }

            private Double3 SurfaceNormal { get; }


            public ViewRegion(double distance, double dPhi, double dTheta, Double2 point, Double3 normalVector)
            {
                Points = new List<Double2> { point };
                // The 0.01 padding lets a point exactly one step past a bound pass IsNeighbor's
                // strict comparisons; with dPhi 0.1, a point 0.1 above UpperBoundPhi is inside the
                // 0.11 margin.
                _dPhi = dPhi + 0.01;
                _dTheta = dTheta + 0.01;
                Distance = distance;
                LowerBoundPhi = point.Y;
                UpperBoundPhi = point.Y;
                LowerBoundTheta = point.X;
                UpperBoundTheta = point.X;
                // Kept at unit length so the dot product in AddPoint is the cosine of the angle
                // between normals.
                SurfaceNormal = new Double3(normalVector.Normalize());
            }


            /// <summary>
            /// Strict comparisons mean points on a bound are not inside, and a one-point region has
            /// nothing inside at all.
            /// </summary>
            private bool IsInside(Double2 point)
            {
                return point.Y > LowerBoundPhi && point.Y < UpperBoundPhi && point.X > LowerBoundTheta &&
                       point.X < UpperBoundTheta;
            }


            /// <summary>
            /// Tests against the current box widened by one padded step on every side.
            /// </summary>
            private bool IsNeighbor(Double2 point)
            {
                return point.Y > LowerBoundPhi - _dPhi && point.Y < UpperBoundPhi + _dPhi &&
                       point.X > LowerBoundTheta - _dTheta && point.X < UpperBoundTheta + _dTheta;
            }


            private void UpdateRegion(Double2 point)
            {
                LowerBoundPhi = Math.Min(point.Y, LowerBoundPhi);
                UpperBoundPhi = Math.Max(point.Y, UpperBoundPhi);
                LowerBoundTheta = Math.Min(point.X, LowerBoundTheta);
                UpperBoundTheta = Math.Max(point.X, UpperBoundTheta);
            }
            public bool AddPoint(Double2 point, Double3 normal)
            {
                const double maxDeviation = Math.PI / 4;

                // Rejects points outside the padded box, points strictly inside (they would not
                // change the bounds), and normals more than 45 degrees off the seed. A point equal
                // to an existing boundary point is accepted and stored again.
                if (!IsNeighbor(point) || IsInside(point) || Math.Acos(normal.Normalize().Dot(SurfaceNormal)) > maxDeviation)
                {
                    return false;
                }

                Points.Add(point);
                UpdateRegion(point);
                return true;
            }

            /// <summary>
            /// Each side is at least one padded step, so a point or a line still has area; one
            /// point with steps 0.1 gives 0.11 * 0.11 = 0.0121.
            /// </summary>
            public double QuasiArea()
            {
                return Math.Max(UpperBoundPhi - LowerBoundPhi, _dPhi) *
                       Math.Max(UpperBoundTheta - LowerBoundTheta, _dTheta);
            }

            public bool IsAcceptable()
            {
                // The threshold is about 0.7236, so a region needs to span a noticeable angular
                // range before it counts.
                return QuasiArea() > Math.Sqrt(Math.PI / 6);
            }

            /// <summary>
            /// Lazy Where re-reads shortestDistance as it iterates, so each yielded point is
            /// strictly closer than the last, and ties keep the earlier point. Points always holds
            /// the seed, so Double2.Zero is returned only if the list is emptied from outside.
            /// </summary>
            public Double2 NearestMeasuredPoint(Double2 genericPoint)
            {
                var shortestDistance = double.MaxValue;
                var nearestMeasuredPoint = Double2.Zero;

                foreach (var point in Points.Where(point => point.Dist(new Double2(genericPoint.X, genericPoint.Y)) < shortestDistance))
                {
                    nearestMeasuredPoint = point;
                    shortestDistance = point.Dist(new Double2(genericPoint.X, genericPoint.Y));
                }

                return nearestMeasuredPoint;
            }
        }

        /// <summary>
        /// Runs as async void from the view model event. The tile map is redrawn only when it is
        /// visible and has GIS layers.
        /// </summary>
        private async void ViewModel_BimSelectionApplied(object sender, EventArgs e)
        {
            CloseBottomSheet2D();
            DeselectGisGroups();
            ApplyDrawingSelection(await ViewModel.GetBimSelectionDrawingTypeSwitched());

            //Update the tilemap, as the filters might have changed
            if (ViewModel.ShowingMap && TileView?.GisLayers?.Any() == true)
            {
                TileView.DrawGisLayers();
            }
        }

        /// <summary>
        /// Short-circuits to (null, Undefined) unless the selection is a BIM drawing; the != true
        /// check also covers a null selection or drawing.
        /// </summary>
        private async Task<(BIMProxy.ViewDrawing, LatestViewDrawingStatus)> CheckForLatestViewDrawing(bool checkTimeSinceLastAttempt)
        {
            if (ViewModel.Selection?.BimDrawing?.IsDrawing != true)
            {
                return (null, LatestViewDrawingStatus.Undefined);
            }

            return await ViewModel.CheckForLatestViewDrawing(checkTimeSinceLastAttempt);
        }

        private async void TileView_Tap(object sender, TapEventArgs e)
        {
            // No tap handling in view-location mode, during measuring, or for a gesture another
            // handler cancelled.
            if (ViewModel.Mode == Mode.ViewLocation ||
                e.Cancelled ||
                ViewModel.IsMeasuring)
            {
                return;
            }

            // position is in map space for selection, while touchPoint stays in pixels for
            // hit-testing callouts and registrations.
            var position = TileView.PixelToMapSpace(e.Center);

            var touchPoint = new Double2(e.Center.X, e.Center.Y);
            var canCreateRegistrations = ViewModel.CanCreateRegistrations;

            var userLocation = ViewModel.UserLocation;
            // Snapping only happens with no sheet open. The pixel distance is divided by the
            // square of the pixel scale before comparison with 25, so the threshold is in
            // scale-independent units.
            if (BottomSheet2D == null 
                && BottomSheetMaps == null 
                && userLocation.HasValue 
                && LocationHelper.GetPixelDistance(TileView.MapToPixelSpace(position), 
                        TileView.MapToPixelSpace(userLocation.Value)) / (TileView.PixelScale() * TileView.PixelScale()) < 25)
            {
                position = userLocation.Value;
                AppUtils.PerformHapticFeedback(HapticFeedbackLevel.High);
            }

            // In sold-unit projects a tap must hit a zone polygon or an existing spot; otherwise
            // any open sheet closes, the spot is hidden and handling ends.
            if (UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject)
            {
                var coveredBySoldUnit = TileView?.Zones?.Any(zone => zone.Polygon.ContainsPoint(position, TileView.PixelScale())) == true;
                var coveredBySpot = ViewModel.GetCalloutListItems(touchPoint, TileView).Item1.Any();

                if (coveredBySoldUnit || coveredBySpot) //Has callout
                {
                    // A tap on a spot but outside every zone keeps the callout but turns off
                    // registration creation.
                    canCreateRegistrations &= coveredBySoldUnit;
                }
                else
                {
                    if (BottomSheet2D != null || BottomSheetMaps != null) //Nothing, but callout is open
                    {
                        await CloseBottomSheet2D();
                    }

                    DeselectAndHideSpot();

                    return;
                }
            }

            // The zoom level is recorded before the position, and a rejected position stops all
            // further handling.
            ViewModel.Selection.ZoomLevel = TileView.ZoomLevel;

            if (!ViewModel.TrySetMapPosition(position))
            {
                return;
            }

            //Update Grid Name
            ViewModel.Selection.UpdateGridCellName(position);

            CloseCallout3D(true);

            // When a secondary view is showing, the tap only drives that view and never opens a
            // bottom sheet.
            if (ViewModel.ShowingSecondaryView)
            {
                var content = GetCurrentSecondaryViewContent();
                if (content == null)
                {
                    return;
                }

                if (content == CubeView)
                {
                    TileViewShowSpot(ResourceManager.Type.CameraPosition, null, null);
                    UpdateCubeView(true);
                    SetSelectedRoomAndZones();
                }
                else if (content == SiteWalkNavigatorView)
                {
                    // Uses only the first nearest registration, cast to the site-walk callout item
                    // type.
                    var nearestRegistration = ViewModel.RegistrationManager.GetNearestRegistrations(touchPoint, TileView, ViewModel.GetCalloutMoreCommand)
                        .Item1.Select(x => (CaptureSiteWalkDrawingCalloutItem)x).FirstOrDefault();

                    if (nearestRegistration == null)
                    {
                        return;
                    }

                    OpenSiteWalk(nearestRegistration.CompactItem);
                }

                return;
            }

            // With a sheet open, the tap only closes it; the next tap opens a new one.
            if (BottomSheet2D != null || BottomSheetMaps != null) //First tap closes open stuff
            {
                DeselectGisGroups();
                await CloseBottomSheet2D();
                return;
            }

            DeselectAndHideSpot();
            SetSelectedRoomAndZones();
            SetSelectedGisGroups();

            // When this reports true, the handler stops before placing a spot or pushing the
            // sheet.
            if (CreateBottomSheet2D(touchPoint, canCreateRegistrations)) return;

            // Other selection modes show no spot marker.
            switch (ViewModel.SelectionMode)
            {
                case SelectionMode.Normal:
                case SelectionMode.StartLocation:
                    TileView?.ShowSpot(position, ResourceManager.Type.Location);
                    break;
                case SelectionMode.EndLocation:
                    TileView?.ShowSpot(position, ResourceManager.Type.LocationEnd);
                    break;
            }

            DrawingBottomSheetLayout.Push(BottomSheet2D);

            // If the tap lands within the sheet's opening height plus a 50 px margin, the map is
            // shifted so the tapped point moves above the sheet. With a view height of 800 and an
            // opening height of 300, sheetTopY is 450. A tap at y 600 gives deltaY 200, and the
            // new center at y 600 draws the tapped point at y 400.
            var paddingRobustnessOfTappingOnTopOfBottomSheet = 50;
            var sheetTopY = TileView.Height - BottomSheet2D.OpeningHeight - paddingRobustnessOfTappingOnTopOfBottomSheet;
            if (e.Center.Y > sheetTopY && e.Center.X < BottomSheet2D.Width && !BottomSheet2D.HasNoItems)
            {
                var deltaY = e.Center.Y - sheetTopY + paddingRobustnessOfTappingOnTopOfBottomSheet;
                var deltaX = 0d;
                // On tablets the sheet is treated as centered horizontally. The tapped point is
                // moved to 100 px left of the sheet's right edge and vertically to the page
                // middle.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    var SubtractSpot = (Width - BottomSheet2D.Width) / 2 + BottomSheet2D.Width;
                    deltaX = SubtractSpot - e.Center.X - 100;
                    deltaY = e.Center.Y - Height / 2;
                }
                TileView?.AnimateTo(new MapPosition(TileView.PixelToMapSpace(new Point((TileView.Width / 2 - deltaX), (TileView.Height / 2 + deltaY))), TileView.ZoomLevel), false, BottomSheet2D.AnimationDuration);
            }
        }
    }
}
