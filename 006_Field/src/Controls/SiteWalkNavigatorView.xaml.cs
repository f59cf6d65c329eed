/*
 * Drives a 360-degree site-walk viewer with navigation buttons, an autoplay mode, a date picker of
 * nearby captures, and a tap callout that starts a task registration from the current view. Point
 * changes go through ViewModel.UpdateFromLocationPointID. When the view model raises
 * CurrentPathIndexLoaded, neighbouring points are preloaded, the renderer receives the point, and
 * the camera transform is reported to listeners. Autoplay is a loop: the IsPlaying flag plus each
 * HasRenderedAndAnimated event advance to the next point. Screenshots are asynchronous, so the
 * callback waits in a field until the renderer reports the image. Event subscriptions made in the
 * constructor are removed again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.BimEngine;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using Field.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels;
using Field.Views.Popups;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using XamForms.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TapEventArgs = MR.Gestures.TapEventArgs;

namespace Field.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteWalkNavigatorView : ContentView
    {
        /// <summary>
        /// Also the binding context. It holds the state the handlers share: IsPlaying,
        /// CurrentLocation and NearestLocationPoints.
        /// </summary>
        private SiteWalkNavigatorViewViewModel ViewModel;
        /// <summary>
        /// Kept between calendar clicks so the popup and its loaded dates are reused.
        /// DisposeDatePickerPopup clears it, which forces a rebuild on the next click.
        /// </summary>
        private DatePickerPopup DatePicker;
        public RegistrationManager RegistrationManager;
        /// <summary>
        /// Non-null only while a callout is open. OnRenderViewTapped uses this to toggle between
        /// opening and closing.
        /// </summary>
        private DrawingCallout Callout;
        private Image CalloutSpot;

        /// <summary>
        /// Only one pending callback exists. A second TakeScreenshot before the first image arrives
        /// replaces the first callback.
        /// </summary>
        private Action<byte[]> ScreenShotReady;

        /// <summary>
        /// Raised with a null sender. The tuple carries the map position and a 2D heading angle.
        /// </summary>
        public event EventHandler<(Double2? position, float angle)> CameraTransformChanged;

        /// <summary>
        /// Taps and the Create button are ignored while autoplay or a camera animation is running.
        /// </summary>
        private bool IsCalloutTapEnabled => !ViewModel.IsPlaying && !SiteWalk360View.IsAnimating;

        public SiteWalkNavigatorView(RegistrationManager registrationManager)
        {
            ViewModel = new SiteWalkNavigatorViewViewModel();
            BindingContext = ViewModel;

            InitializeComponent();
            
            RegistrationManager = registrationManager;
            
            // Each subscription here has a matching unsubscription in Dispose.
            ViewModel.CurrentPathIndexLoaded += ViewModelOnCurrentPathIndexLoaded;
            SiteWalk360View.DispatchPointClicked += SiteWalk360ViewOnDispatchPointClicked;
            SiteWalk360View.ControllerDirectionChanged += CameraDirectionChanged;
            SiteWalk360View.HasAnimatedToUntexturedPoint += SiteWalk360ViewOnHasAnimatedToUntexturedPoint;
            SiteWalk360View.HasRenderedAndAnimated += SiteWalk360ViewOnHasRenderedAndAnimated;
            SiteWalk360View.onScreenshotTaken += OnScreenshotTaken;

            // Tap-to-create is only wired up when the current project allows task creation.
            // Without it, taps never open a callout.
            if (UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateTasks ?? false)
            {
                SiteWalk360View.RenderViewTapped += OnRenderViewTapped;
            }
        }

        /// <summary>
        /// This is the step that drives autoplay. Each finished render and animation moves to the
        /// next point for as long as IsPlaying stays set.
        /// </summary>
        private void SiteWalk360ViewOnHasRenderedAndAnimated(object sender, SiteWalkPathPoint e)
        {
            PlayIfAble();
        }

        /// <summary>
        /// Reaching a point with no texture shows the no-data state and turns autoplay off.
        /// </summary>
        private void SiteWalk360ViewOnHasAnimatedToUntexturedPoint(object sender, SiteWalkPathPoint e)
        {
            ViewModel.UpdateNoData(false, ViewModel.IsBusyLoadingPoint(e));

            StopPlay();
        }

        /// <summary>
        /// Uses .Value on each visible point's LocationPointID, so every visible point is expected
        /// to carry an ID. The renderer update is posted to the main thread, but the transform is
        /// reported immediately using the current view direction.
        /// </summary>
        private void ViewModelOnCurrentPathIndexLoaded(object sender, SiteWalkTexturedPoint point)
        {
            ViewModel.PreloadPoints(point.VisiblePathPoints.Select(x => x.LocationPointID.Value).ToList());

            MainThread.BeginInvokeOnMainThread(() => SiteWalk360View.SiteWalkPointLoaded(point));
            OnCameraTransformChanged(SiteWalk360View.GetViewDirection());
        }
        
        /// <summary>
        /// Skipped without a current location, because OnCameraTransformChanged dereferences
        /// CurrentLocation.
        /// </summary>
        public void UpdateCameraDirection()
        {
            if (ViewModel.CurrentLocation != null)
            {
                OnCameraTransformChanged(SiteWalk360View.controller.GetViewDirection());
            }
        }

        private void CameraDirectionChanged(object sender, Double3 direction)
        {
            OnCameraTransformChanged(direction);
            CloseCallout();
        }

        /// <summary>
        /// Converts the 3D view direction into a 2D heading through the drawing-to-site mapping.
        /// The position comes from the drawing mapping; if that is null, it falls back to
        /// CurrentLocation.GetMap(). Requires a selection with a BimDrawing and a non-null
        /// CurrentLocation.
        /// </summary>
        private void OnCameraTransformChanged(Double3 direction)
        { 
            float angle = (float)RegistrationManager.Selection.BimDrawing.Drawing2SiteMapping.To2DHeading(direction);
            var position = DrawingUtilities.GetMapPosition(RegistrationManager.Selection, ViewModel.CurrentLocation);
            CameraTransformChanged?.Invoke(null, (position ?? ViewModel.CurrentLocation.GetMap(), heading: angle));
        }

        /// <summary>
        /// A point clicked in the 3D view becomes the current point. Autoplay is not stopped here.
        /// </summary>
        private void SiteWalk360ViewOnDispatchPointClicked(object sender, SiteWalkPathPoint newPoint)
        {
            ViewModel.UpdateFromLocationPointID(newPoint.LocationPointID);
            CloseCallout();
        }
        
        public void SetCaptureItem(APP_CaptureCompactItem captureItem)
        {
            ViewModel.UpdateFromCaptureItem(captureItem);
        }

        private void PageStatusIndicator_OnButtonClicked(object sender, EventArgs e)
        {
            ViewModel.UpdateCurrentPoint();   
        }

        /// <summary>
        /// Hiding the view also ends autoplay, so playback does not continue off screen.
        /// </summary>
        public void SetVisibility(bool isVisible)
        {
            SiteWalk360View.SetRendererVisibility(isVisible);
            SiteWalk360View.IsVisible = isVisible;
            if (!isVisible)
                StopPlay();
        }

        /// <summary>
        /// Hides the view and drops the date picker but keeps all subscriptions. Dispose is the
        /// full teardown.
        /// </summary>
        public void CloseView()
        {
            SetVisibility(false);
            DisposeDatePickerPopup();
        }

        public void Dispose()
        {
            ViewModel.CurrentPathIndexLoaded -= ViewModelOnCurrentPathIndexLoaded;
            SiteWalk360View.DispatchPointClicked -= SiteWalk360ViewOnDispatchPointClicked;
            SiteWalk360View.ControllerDirectionChanged -= CameraDirectionChanged;
            SiteWalk360View.HasAnimatedToUntexturedPoint -= SiteWalk360ViewOnHasAnimatedToUntexturedPoint;
            SiteWalk360View.HasRenderedAndAnimated -= SiteWalk360ViewOnHasRenderedAndAnimated;
            SiteWalk360View.onScreenshotTaken -= OnScreenshotTaken;
            
            SiteWalk360View.RenderViewTapped -= OnRenderViewTapped;
            
            CloseCallout();
            DisposeDatePickerPopup();

            SiteWalk360View.Dispose();
        }

        /// <summary>
        /// Jumps straight through the view model without BeginAnimatingToPoint, unlike previous and
        /// next. If there is no first point, a null ID is passed on.
        /// </summary>
        private void FirstPointButton_OnButtonClicked(object sender, EventArgs e)
        {
            StopPlay();

            ViewModel.UpdateFromLocationPointID(ViewModel.GetFirstPoint()?.LocationPointID, false);
            CloseCallout();
        }

        private void PreviousPointButton_OnButtonClicked(object sender, EventArgs e)
        {
            StopPlay();

            AnimateToPoint(ViewModel.GetPreviousPoint());
            CloseCallout();
        }
        
        /// <summary>
        /// Turning play on moves to the next point right away. Every later step comes from
        /// SiteWalk360ViewOnHasRenderedAndAnimated.
        /// </summary>
        private void PlayButton_OnButtonClicked(object sender, EventArgs e)
        {
            ViewModel.IsPlaying = !ViewModel.IsPlaying;

            PlayIfAble();
            CloseCallout();
        }

        private void PlayIfAble()
        {
            if (ViewModel.IsPlaying)
            {
                AnimateToPoint(ViewModel.GetNextPoint());
            }
        }

        private void StopPlay()
        {
            ViewModel.IsPlaying = false;
        }

        private void NextPointButton_OnButtonClicked(object sender, EventArgs e)
        {
            StopPlay();

            AnimateToPoint(ViewModel.GetNextPoint());
            CloseCallout();
        }

        private void LastPointButton_OnButtonClicked(object sender, EventArgs e)
        {
            StopPlay();

            ViewModel.UpdateFromLocationPointID(ViewModel.GetLastPoint()?.LocationPointID, false);
            CloseCallout();
        }

        /// <summary>
        /// A null point means there is no neighbour in that direction, so nothing moves. The
        /// renderer animation starts before the view model loads the point.
        /// </summary>
        private void AnimateToPoint(SiteWalkPathPoint point)
        {
            if (point == null)
                return;

            SiteWalk360View.BeginAnimatingToPoint(point);
            ViewModel.UpdateFromLocationPointID(point.LocationPointID);
        }

        /// <summary>
        /// A new picker is built when none is cached or the nearest points have not been loaded.
        /// The query runs on a background task. The dates are handed over on the main thread only
        /// if the same picker instance is still current; a picker disposed or replaced in the
        /// meantime gets nothing. The popup is pushed immediately, before its dates arrive.
        /// </summary>
        private void CalenderButton_OnButtonClicked(object sender, EventArgs e)
        {
            if (ViewModel.NearestLocationPoints == null || DatePicker == null)
            {
                DatePicker = new DatePickerPopup(ViewModel.CurrentLocationPointData.Modified, OnDateSelected);
                var datePicker = DatePicker;
                Task.Run(() =>
                {
                    ViewModel.NearestLocationPoints = RegistrationManager.GetNearestSiteWalkPathPoints(ViewModel.CurrentLocationPointData, ViewModel.PathID);
                    var itemDates = ViewModel.NearestLocationPoints.Select(x => x.Modified).ToList();

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (DatePicker == datePicker)
                            datePicker.DataLoaded(itemDates);
                    });
                });
            }
            
            PopupNavigation.Instance.PushAsyncFixed(DatePicker);
        }

        private void OnDateSelected(DateTime selectedDate)
        {
            // Matches by calendar day, and the first capture on the selected day wins. If nothing
            // matches, the picker stays open.
            var foundItem = ViewModel.NearestLocationPoints?.FirstOrDefault(x => x.Modified.ToSimpleDate().IsEqual(selectedDate));
            if (foundItem == null)
                return;
            
            ViewModel.UpdateFromCaptureItem(foundItem);
            
            DisposeDatePickerPopup();
        }

        private void DisposeDatePickerPopup()
        {
            DatePicker?.DisposePopup();
            // Cleared so that the next calendar click creates a fresh picker.
            DatePicker = null;
        }

        /// <summary>
        /// A second tap while the callout is open just closes it. The padding is the grid size
        /// minus the render view size, which converts tap coordinates into grid coordinates. For
        /// example, with a 400x800 grid and a 400x700 render view, paddingY is 100, so a tap at
        /// y=50 places the callout at y=150.
        /// </summary>
        private void OnRenderViewTapped(object sender, TapEventArgs e)
        {
            if (!IsCalloutTapEnabled)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                if (Callout != null)
                {
                    CloseCallout();
                    return;
                }

                CreateCallout();

                (double width, double height) = SiteWalk360View.GetSize();
                double paddingX = Grid.Width - width;
                double paddingY = Grid.Height - height;
                Callout.ComputeSize((int)width, (int)height, (int)(e.Center.X + paddingX), (int)(e.Center.Y + paddingY), true);
                SetCalloutSpot(ref CalloutSpot, true, e.Center, paddingX, paddingY);
            });
        }
        
        /// <summary>
        /// Created hidden. ComputeSize positions and shows it, and it shares grid cell 0,0 with the
        /// spot image.
        /// </summary>
        private void CreateCallout()
        {
            Callout = new DrawingCallout { UsePhantomLabel = true, PrimaryButtonCommand = new ClickCommand(Callout_PrimaryClicked), IsVisible = false };
            Callout.PrimaryButtonText = L.T("Create");
            Callout.PrimaryButtonIcon = "Plus.png";
            Callout.ShowPrimaryButton = true;

            Grid.Children.Add(Callout, 0, 0);
        }

        /// <summary>
        /// The screenshot is taken first. The selection built from the current location waits for
        /// the image, then is finished on the main thread. The callout is closed before the
        /// registration page is opened.
        /// </summary>
        private void Callout_PrimaryClicked()
        {
            if (!IsCalloutTapEnabled)
                return;

            TakeScreenshot(screenshot =>
            {
                var selection = BimSelection.From(ViewModel.CurrentLocation);
                selection.CubeViewScreenshotBytes = screenshot;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    selection.UpdateGridCellName(selection.TargetPosition);
                    selection = selection.GetSiteWalkBimSelectionForRegistration();
                    CloseCallout();

                    var info = new NewRegistrationInformation { Type = RegistrationType.Task, IsCreatedFromSiteWalk = true };
                    var newRegistrationPage = await RegistrationUtilities.GetNewRegistrationPage(RegistrationMode.Task, info, selection);

                    if (newRegistrationPage != null)
                    {
                        Navigation.PushModalAsyncFixed(new ExtendedNavigationPage(newRegistrationPage), true, false);
                    }
                });
            });
        }

        /// <summary>
        /// Passed by ref so the caller's field is replaced. Any existing spot is removed first, so
        /// a hide request only clears it. The 20px image is centred on the tap: a tap at (100,50)
        /// with padding (0,100) gives TranslationX 90 and TranslationY 140.
        /// </summary>
        private void SetCalloutSpot(ref Image calloutSpot, bool visible, Point? position = null, double paddingX = 0, double paddingY = 0)
        {
            if (calloutSpot != null)
            {
                Grid.Children.Remove(calloutSpot);
                calloutSpot = null;
            }

            if (!visible)
                return;

            int size = 20;
            calloutSpot = new Image
            {
                Source = ImageSource.FromFile("SpotTexture.png"),
                WidthRequest = size,
                HeightRequest = size,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            if (position != null)
            {
                calloutSpot.TranslationX = position.Value.X - 0.5 * size + paddingX;
                calloutSpot.TranslationY = position.Value.Y - 0.5 * size + paddingY;
            }

            Grid.Children.Add(calloutSpot, 0, 0);

            if (Callout != null)
            {
                //Fix for UWP: Always render the callout on top of spot
                Grid.RaiseChild(Callout);
            }
        }

        /// <summary>
        /// Posted to the main thread like the other Grid changes. It also removes the spot image
        /// along with the callout.
        /// </summary>
        private void CloseCallout()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Callout != null)
                {
                    Grid.Children.Remove(Callout);
                }
                
                Callout?.Close();
                Callout = null;
                SetCalloutSpot(ref CalloutSpot, false);
            });
        }

        /// <summary>
        /// The screenshot completes asynchronously. OnScreenshotTaken later passes the bytes to the
        /// stored callback.
        /// </summary>
        public void TakeScreenshot(Action<byte[]> ready)
        {
            ScreenShotReady = ready;
            SiteWalk360View.TakeScreenshot();
        }

        public void OnScreenshotTaken(byte[] data)
        {
            ScreenShotReady?.Invoke(data);
        }
    }
}
