/*
 * Builds the drawing page in code: a 2D grid and a 3D grid sit side by side in one main grid,
 * which shares a page grid with the status bar. An absolute layout then adds the bottom drawing
 * selector, and the bottom sheet that holds all of it becomes Content. Most visibility, text and
 * command values bind by property name to the binding context, so a renamed view model property
 * breaks its binding without any error.
 */
using Common.Controls;
using Common.Converters;
using Common.Extensions;
using Common.Utilities;
using Field.Controls;
using Field.Models;
using Field.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Field.Views
{
    public partial class DrawingPage : ExtendedContentPage
    {
        // The named elements that InitializeComponent builds and the other parts of the page use.
        private Grid PageGrid, MainGrid, Grid2D, Grid3D, Stack3DMeasureButtons;
        private RowDefinition Vertical3D;
        /// <summary>
        /// Column 1 holds Grid3D, so widening this column is what gives the 3D view room beside the
        /// 2D view.
        /// </summary>
        private ColumnDefinition Horizontal3D;
        private FrameButtonGroup Frame2DTopRightButtons, Frame3DBottomRightButtons, Frame3DBottomLeftButtons;
        private StackLayout Stack2DTopCenterButtons, Stack2DTopLeftButtons, Stack3DTopRightButtons, Stack3DScreenShotButtons;
        private StackLayout PageStatusStackLayout, DrawingButtonLayout;
        private MR.Gestures.StackLayout Instrumentation2dLayout;
        private Label LastRenderTime2d, MedianRenderTime2d, RenderTime992d;
        private DrawingFrameButton Filter3DButton, RemoveCutGizmoButton;
        private Slider MeasureAxisCuttingSlider;
        private ScrollableButtonGroup MeasureButtonGroup;
        private FrameButton Expand3DButton;
        private ContentView StatusBarOverlay;
        private PageStatusBar StatusBar;
        private DrawingPageBottomSelection DrawingButton;
        private BottomSheetLayout DrawingBottomSheetLayout;

        /// <summary>
        /// Builds the page in code; the 3D row and column start at zero size, so only 2D shows.
        /// </summary>
        private void InitializeComponent()
        {
            var translucentWhite = Color.FromHex("#DDFFFFFF");

            Label CreateRenderTimeLabel() => new Label
            {
                Text = "??",
                TextColor = CalbedexColors.CalbedexGreen,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.End
            };

            MR.Gestures.StackLayout CreateRenderTimeRow(string caption, Label valueLabel)
            {
                var captionLayout = new MR.Gestures.StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                captionLayout.Children.Add(new Label
                {
                    Text = caption,
                    TextColor = CalbedexColors.Gray,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                });
                captionLayout.Children.Add(valueLabel);

                var row = new MR.Gestures.StackLayout { Orientation = StackOrientation.Horizontal };
                row.Children.Add(captionLayout);
                row.Children.Add(new Label
                {
                    Text = "ms",
                    TextColor = CalbedexColors.GrayLight,
                    HorizontalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 25
                });
                return row;
            }

            // Page
            var languageConverter = new LanguageConverter();
            Resources = new ResourceDictionary
            {
                { "LanguageConverter", languageConverter },
                { "Inverter", new NegateBooleanConverter() }
            };
            this.SetBinding(TitleProperty, "PageTitle");
            SetValue(ContentPageExtensions.IOSSwipeBackEnabledProperty, false);
            SetValue(NavigationPage.HasNavigationBarProperty, false);

            // 2D view
            Grid2D = new Grid { AutomationId = "TwoDView" };
            Grid.SetColumn(Grid2D, 0);
            Grid.SetRow(Grid2D, 0);

            // 2D top right buttons
            Frame2DTopRightButtons = new FrameButtonGroup
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };
            var topRightStack = new StackLayout { Spacing = 0 };

            var open3DButton = new DrawingFrameButton();
            open3DButton.SetBinding(VisualElement.IsVisibleProperty, "Show3DButton");
            open3DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("ThreeD.png"));
            open3DButton.SetBinding(FrameButton.ButtonCommandProperty, "Open3DCommand");
            open3DButton.AutomationId = "Open3DButton";
            topRightStack.Children.Add(open3DButton);

            var locationButton = new DrawingFrameButton();
            locationButton.SetBinding(VisualElement.IsVisibleProperty, "ShowLocationButton");
            locationButton.SetBinding(VisualElement.IsEnabledProperty, "EnableLocationButton");
            locationButton.SetBinding(FrameButton.ButtonCommandProperty, "LocationCommand");
            ImageSource locationImage = null;
            if (Device.RuntimePlatform == Device.iOS)
                locationImage = ImageSource.FromFile("LocationSelected.png");
            else if (Device.RuntimePlatform == Device.Android)
                locationImage = ImageSource.FromFile("Location.png");
            locationButton.SetValue(FrameButton.ImageProperty, locationImage);
            topRightStack.Children.Add(locationButton);

            var measure2DButton = new DrawingFrameButton();
            measure2DButton.SetBinding(VisualElement.IsVisibleProperty, "ShowMeasure2DButton");
            measure2DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("Ruler.png"));
            measure2DButton.ButtonClicked += Measure2DButton_OnButtonClicked;
            topRightStack.Children.Add(measure2DButton);

            var removeMeasure2DButton = new DrawingFrameButton();
            removeMeasure2DButton.SetBinding(VisualElement.IsVisibleProperty, "ShowRemoveMeasure2DButton");
            removeMeasure2DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("RemoveRuler.png"));
            removeMeasure2DButton.SetBinding(FrameButton.ButtonCommandProperty, "RemoveMeasuringCommand");
            topRightStack.Children.Add(removeMeasure2DButton);

            var moreButton = new DrawingFrameButton();
            moreButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("More.png"));
            moreButton.ButtonClicked += MoreButton_OnButtonClicked;
            moreButton.VerticalOptions = LayoutOptions.Start;
            moreButton.SetBinding(VisualElement.IsVisibleProperty, "ShowMoreButton");
            topRightStack.Children.Add(moreButton);

            Frame2DTopRightButtons.SetValue(ContentView.ContentProperty, topRightStack);
            Grid2D.Children.Add(Frame2DTopRightButtons);

            // 2D top center buttons
            Stack2DTopCenterButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start
            };

            var screenshot2DButton = new DrawingFrameButton();
            screenshot2DButton.SetBinding(FrameButton.TitleProperty, new Binding(".", converter: languageConverter, converterParameter: "Take screenshot"));
            screenshot2DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("Screenshot.png"));
            screenshot2DButton.SetValue(FrameButton.OrientationProperty, StackOrientation.Horizontal);
            screenshot2DButton.ButtonClicked += TakeScreenShot_Clicked;
            screenshot2DButton.WidthRequest = -1;
            screenshot2DButton.HorizontalOptions = LayoutOptions.Center;
            screenshot2DButton.SetValue(FrameButton.LineBreakModeProperty, LineBreakMode.TailTruncation);
            screenshot2DButton.SetBinding(VisualElement.IsVisibleProperty, "ShowScreenshotButton");
            screenshot2DButton.SetValue(Frame.HasShadowProperty, true);
            Stack2DTopCenterButtons.Children.Add(screenshot2DButton);

            var filterButton = new DrawingFrameButton();
            filterButton.SetBinding(FrameButton.TitleProperty, "RegistrationModeName");
            filterButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("FilterSelected.png"));
            filterButton.SetValue(FrameButton.OrientationProperty, StackOrientation.Horizontal);
            filterButton.ButtonClicked += FilterButton_OnButtonClicked;
            filterButton.AutomationId = "DrawingFilterSelectButton";
            filterButton.WidthRequest = -1;
            filterButton.HorizontalOptions = LayoutOptions.Center;
            filterButton.SetBinding(VisualElement.IsVisibleProperty, "ShowFilterButton");
            filterButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(5, 0));
            filterButton.SetValue(FrameButton.LineBreakModeProperty, LineBreakMode.TailTruncation);
            filterButton.SetValue(Frame.HasShadowProperty, true);
            Stack2DTopCenterButtons.Children.Add(filterButton);

            var drawingNameFrame = new Frame
            {
                BackgroundColor = translucentWhite,
                BorderColor = Color.Transparent,
                CornerRadius = 8,
                HasShadow = false,
                Padding = new Thickness(10, 6, 10, 6),
                HorizontalOptions = LayoutOptions.Center
            };
            drawingNameFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowDrawingName");
            var drawingNameLabel = new Label
            {
                TextColor = CalbedexColors.GrayDim,
                HorizontalTextAlignment = TextAlignment.Center
            };
            drawingNameLabel.SetBinding(Label.TextProperty, "DrawingName");
            drawingNameFrame.Content = drawingNameLabel;
            Stack2DTopCenterButtons.Children.Add(drawingNameFrame);

            Grid2D.Children.Add(Stack2DTopCenterButtons);

            // 2D status indicator
            var statusIndicator = new PageStatusIndicator();
            statusIndicator.SetBinding(PageStatusIndicator.TitleProperty, "StatusLabel");
            statusIndicator.SetBinding(PageStatusIndicator.DetailProperty, "StatusDetail");
            statusIndicator.AutomationId = "DrawingPageStatusIndicator";
            statusIndicator.SetBinding(PageStatusIndicator.ButtonVisibleProperty, "ShowRetryButton");
            statusIndicator.SetBinding(PageStatusIndicator.ShowTextProperty, "ShowStatusLabel");
            statusIndicator.SetBinding(PageStatusIndicator.ButtonTitleProperty, new Binding(".", converter: languageConverter, converterParameter: "Try again"));
            statusIndicator.BackgroundColor = CalbedexColors.White;
            statusIndicator.SetBinding(PageStatusIndicator.ButtonCommandProperty, "RetryCommand");
            statusIndicator.SetBinding(PageStatusIndicator.ShowActivityIndicatorProperty, "IsBusy");
            Grid2D.Children.Add(statusIndicator);

            // 2D top left buttons
            Stack2DTopLeftButtons = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            var backButton = new FrameButton { BackgroundColor = Color.Transparent };
            backButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("BackBlack.png"));
            backButton.ButtonClicked += BackButton_OnButtonClicked;
            backButton.HeightRequest = 40;
            backButton.WidthRequest = 40;
            backButton.SetBinding(VisualElement.IsVisibleProperty, "ShowBackButton");
            Stack2DTopLeftButtons.Children.Add(backButton);

            var closeButton = new FrameButton { BackgroundColor = Color.Transparent };
            closeButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("CloseBlack.png"));
            closeButton.ButtonClicked += CloseButton_OnButtonClicked;
            closeButton.HeightRequest = 40;
            closeButton.WidthRequest = 40;
            closeButton.SetBinding(VisualElement.IsVisibleProperty, "ShowClose2DButton");
            Stack2DTopLeftButtons.Children.Add(closeButton);

            var loadingLayout = new StackLayout
            {
                Padding = new Thickness(8),
                HorizontalOptions = LayoutOptions.Start
            };
            var loadingIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20
            };
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoadingRegistrations");
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingRegistrations");
            loadingLayout.Children.Add(loadingIndicator);
            Stack2DTopLeftButtons.Children.Add(loadingLayout);

            // Render time instrumentation
            var instrumentationContainer = new MR.Gestures.StackLayout
            {
                Padding = new Thickness(0, 80, 0, 0),
                InputTransparent = true,
                CascadeInputTransparent = true
            };
            instrumentationContainer.SetBinding(VisualElement.IsVisibleProperty, "ShowInstrumentation");

            var instrumentationFrame = new Frame
            {
                BackgroundColor = translucentWhite,
                BorderColor = Color.Transparent,
                CornerRadius = 8,
                HasShadow = false,
                Padding = new Thickness(3, 3, 3, 3)
            };

            Instrumentation2dLayout = new MR.Gestures.StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Spacing = 0,
                WidthRequest = 200
            };
            LastRenderTime2d = CreateRenderTimeLabel();
            Instrumentation2dLayout.Children.Add(CreateRenderTimeRow("Last render time", LastRenderTime2d));
            MedianRenderTime2d = CreateRenderTimeLabel();
            Instrumentation2dLayout.Children.Add(CreateRenderTimeRow("Median render time", MedianRenderTime2d));
            RenderTime992d = CreateRenderTimeLabel();
            Instrumentation2dLayout.Children.Add(CreateRenderTimeRow("99% render time", RenderTime992d));

            instrumentationFrame.Content = Instrumentation2dLayout;
            instrumentationContainer.Children.Add(instrumentationFrame);
            Stack2DTopLeftButtons.Children.Add(instrumentationContainer);

            Grid2D.Children.Add(Stack2DTopLeftButtons);

            // 3D view
            Grid3D = new Grid { AutomationId = "ThreeDView" };
            Grid.SetColumn(Grid3D, 1);
            Grid.SetRow(Grid3D, 0);

            var status3DIndicator = new PageStatusIndicator();
            status3DIndicator.SetBinding(PageStatusIndicator.TitleProperty, "Status3DLabel");
            status3DIndicator.SetBinding(PageStatusIndicator.DetailProperty, "Status3DDetail");
            status3DIndicator.SetBinding(PageStatusIndicator.ShowTextProperty, "ShowStatus3DLabel");
            status3DIndicator.SetBinding(VisualElement.BackgroundColorProperty, "Status3DBackgroundColor");
            Grid3D.Children.Add(status3DIndicator);

            // 3D top right buttons
            Stack3DTopRightButtons = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };
            var close3DButton = new FrameButton();
            close3DButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCloseButton");
            close3DButton.BackgroundColor = Color.Transparent;
            close3DButton.WidthRequest = 40;
            close3DButton.HeightRequest = 40;
            close3DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("CloseWhite.png"));
            close3DButton.SetBinding(FrameButton.ButtonCommandProperty, "Close3DCommand");
            close3DButton.AutomationId = "Close3DButton";
            Stack3DTopRightButtons.Children.Add(close3DButton);
            Grid3D.Children.Add(Stack3DTopRightButtons);

            // 3D bottom right buttons
            Frame3DBottomRightButtons = new FrameButtonGroup
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End
            };
            Frame3DBottomRightButtons.SetBinding(VisualElement.IsVisibleProperty, "Show3DFilterButton");

            Filter3DButton = new DrawingFrameButton();
            Filter3DButton.SetBinding(VisualElement.IsVisibleProperty, "Show3DFilterButton");
            Filter3DButton.SetValue(FrameButton.OrientationProperty, StackOrientation.Horizontal);
            Filter3DButton.SetBinding(VisualElement.IsEnabledProperty, "Enable3DFilterButton");
            Filter3DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("FilterSelected.png"));
            Filter3DButton.ButtonClicked += Filter3DButton_OnButtonClicked;
            Filter3DButton.SetBinding(FrameButton.BadgeProperty, "Filter3DCount");
            Filter3DButton.SetValue(FrameButton.AllowBadgeToResizeButtonProperty, true);
            Frame3DBottomRightButtons.SetValue(ContentView.ContentProperty, Filter3DButton);
            Grid3D.Children.Add(Frame3DBottomRightButtons);

            // 3D bottom left buttons
            Frame3DBottomLeftButtons = new FrameButtonGroup
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                IsVisible = true
            };
            var bottomLeftStack = new StackLayout { Spacing = 0 };

            RemoveCutGizmoButton = new DrawingFrameButton();
            RemoveCutGizmoButton.SetBinding(VisualElement.IsVisibleProperty, "ShowRemoveCutButton");
            RemoveCutGizmoButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("CutRemove.png"));
            RemoveCutGizmoButton.SetBinding(FrameButton.ButtonCommandProperty, "RemoveCutGizmoCommand");
            bottomLeftStack.Children.Add(RemoveCutGizmoButton);

            var augmentedRealityButton = new DrawingFrameButton();
            augmentedRealityButton.SetBinding(VisualElement.IsVisibleProperty, "ShowAugmentedRealityButton");
            augmentedRealityButton.SetBinding(VisualElement.IsEnabledProperty, "EnableAugmentedRealityButton");
            augmentedRealityButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("AugmentedReality.png"));
            augmentedRealityButton.ButtonClicked += AugmentedRealityButton_OnButtonClicked;
            bottomLeftStack.Children.Add(augmentedRealityButton);

            Frame3DBottomLeftButtons.SetValue(ContentView.ContentProperty, bottomLeftStack);
            Grid3D.Children.Add(Frame3DBottomLeftButtons);

            // 3D screenshot button
            Stack3DScreenShotButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            var screenshot3DButton = new DrawingFrameButton();
            screenshot3DButton.SetBinding(FrameButton.TitleProperty, new Binding(".", converter: languageConverter, converterParameter: "Take screenshot"));
            screenshot3DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("Screenshot.png"));
            screenshot3DButton.ButtonClicked += TakeScreenShot_Clicked;
            screenshot3DButton.SetValue(FrameButton.LineBreakModeProperty, LineBreakMode.TailTruncation);
            screenshot3DButton.WidthRequest = -1;
            screenshot3DButton.SetBinding(VisualElement.IsVisibleProperty, "Show3DScreenshotButton");
            screenshot3DButton.SetValue(FrameButton.OrientationProperty, StackOrientation.Horizontal);
            screenshot3DButton.HorizontalOptions = LayoutOptions.Center;
            screenshot3DButton.SetValue(Frame.HasShadowProperty, true);
            Stack3DScreenShotButtons.Children.Add(screenshot3DButton);
            Grid3D.Children.Add(Stack3DScreenShotButtons);

            // 3D measure buttons
            Stack3DMeasureButtons = new Grid
            {
                ColumnSpacing = 5,
                Padding = new Thickness(0, 0, -5, 0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
                InputTransparent = true,
                CascadeInputTransparent = false,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Stack3DMeasureButtons.SetBinding(VisualElementExtensions.IsVisibleAnimatedProperty, "IsMeasuring3D");

            var cutButton = new ThreeDFrameButton();
            Grid.SetRow(cutButton, 1);
            Grid.SetColumn(cutButton, 0);
            cutButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("Cut.png"));
            cutButton.SetBinding(VisualElementExtensions.IsVisibleAnimatedProperty, "IsAxisCutting");
            cutButton.SetBinding(FrameButton.ButtonCommandProperty, "ShowMeasureAxisCutSliderCommand");
            Stack3DMeasureButtons.Children.Add(cutButton);

            var removeMeasuringButton = new ThreeDFrameButton();
            Grid.SetRow(removeMeasuringButton, 2);
            Grid.SetColumn(removeMeasuringButton, 0);
            removeMeasuringButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("Close.png"));
            removeMeasuringButton.SetBinding(FrameButton.ButtonCommandProperty, "RemoveMeasuringCommand");
            Stack3DMeasureButtons.Children.Add(removeMeasuringButton);

            MeasureAxisCuttingSlider = new Slider
            {
                ThumbColor = CalbedexColors.White,
                MaximumTrackColor = CalbedexColors.White,
                Value = DefaultSliderValue
            };
            Grid.SetRow(MeasureAxisCuttingSlider, 1);
            Grid.SetColumn(MeasureAxisCuttingSlider, 1);
            MeasureAxisCuttingSlider.SetBinding(VisualElementExtensions.IsVisibleAnimatedProperty, "ShowMeasureAxisCutSlider");
            MeasureAxisCuttingSlider.DragCompleted += AxisMeasureCutSlider_OnDragCompleted;
            MeasureAxisCuttingSlider.ValueChanged += AxisMeasureCutSlider_OnValueChanged;
            if (Device.RuntimePlatform == Device.iOS)
            {
                MeasureAxisCuttingSlider.MinimumTrackColor = Color.White;
                MeasureAxisCuttingSlider.Margin = new Thickness(5, 0);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                MeasureAxisCuttingSlider.MinimumTrackColor = Color.Transparent;
                MeasureAxisCuttingSlider.Margin = new Thickness(-5, 0);
            }
            else
            {
                MeasureAxisCuttingSlider.MinimumTrackColor = default(Color);
                MeasureAxisCuttingSlider.Margin = default(Thickness);
            }
            Stack3DMeasureButtons.Children.Add(MeasureAxisCuttingSlider);

            MeasureButtonGroup = new ScrollableButtonGroup
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(MeasureButtonGroup, 2);
            Grid.SetColumn(MeasureButtonGroup, 1);
            MeasureButtonGroup.SetValue(ScrollableButtonGroup.TintColorProperty, CalbedexColors.White);
            MeasureButtonGroup.SetValue(ScrollableButtonGroup.InnerPaddingProperty, new Thickness(0, 0, 10, 0));
            MeasureButtonGroup.ValueChanged += MeasureButtonGroup_ValueChanged;
            Stack3DMeasureButtons.Children.Add(MeasureButtonGroup);

            Grid3D.Children.Add(Stack3DMeasureButtons);

            // 3D expand button
            Expand3DButton = new FrameButton();
            Expand3DButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
            Expand3DButton.BackgroundColor = Color.Transparent;
            Expand3DButton.SetValue(FrameButton.ImageProperty, ImageSource.FromFile("ExpandThreeD.png"));
            Expand3DButton.HorizontalOptions = LayoutOptions.Center;
            Expand3DButton.VerticalOptions = LayoutOptions.Start;
            Expand3DButton.WidthRequest = 40;
            Expand3DButton.HeightRequest = 40;
            Expand3DButton.AutomationId = "Expand3DButton";
            Expand3DButton.TranslationY = -18;
            Expand3DButton.SetBinding(VisualElement.IsVisibleProperty, "ShowFullScreenButton");
            Expand3DButton.SetBinding(FrameButton.ButtonCommandProperty, "ToggleFullScreenCommand");
            Grid3D.Children.Add(Expand3DButton);

            // Main grid with the 2D and 3D views
            Vertical3D = new RowDefinition { Height = new GridLength(0) };
            Horizontal3D = new ColumnDefinition { Width = new GridLength(0) };
            MainGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    Vertical3D
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    Horizontal3D
                }
            };
            MainGrid.Children.Add(Grid2D);
            MainGrid.Children.Add(Grid3D);

            PageGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
            AbsoluteLayout.SetLayoutBounds(PageGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(PageGrid, AbsoluteLayoutFlags.All);
            PageGrid.Children.Add(MainGrid);

            // Status bar
            PageStatusStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            PageStatusStackLayout.SizeChanged += StatusBar_OnSizeChanged;

            StatusBarOverlay = new ContentView
            {
                BackgroundColor = CalbedexColors.CalbedexGreen,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 20,
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
            PageStatusStackLayout.Children.Add(StatusBarOverlay);

            StatusBar = new PageStatusBar();
            StatusBar.SetBinding(VisualElement.IsEnabledProperty, "EnableStatusBar");
            PageStatusStackLayout.Children.Add(StatusBar);

            PageGrid.Children.Add(PageStatusStackLayout);

            var pageContent = new AbsoluteLayout();
            pageContent.Children.Add(PageGrid);

            // Drawing selection at the bottom
            DrawingButtonLayout = new StackLayout();
            DrawingButtonLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowDrawingButton");

            DrawingButton = new DrawingPageBottomSelection();
            DrawingButton.SetBinding(DrawingPageBottomSelection.ShowDrawingTypeButtonProperty, "ShowDrawingTypeButton");
            DrawingButton.SetBinding(DrawingPageBottomSelection.ShowDrawingIconProperty, "ShowingMap");
            DrawingButton.SetBinding(DrawingPageBottomSelection.TypeButtonTapCommandProperty, "DrawingTypeTappedCommand");
            DrawingButton.SetBinding(DrawingPageBottomSelection.SelectionButtonTapCommandProperty, "DrawingSelectionTappedCommand");
            DrawingButton.SetBinding(DrawingPageBottomSelection.FormattedTextProperty, "DrawingBreadcrumb");
            DrawingButton.AutomationId = "DrawingSelectionButton";
            DrawingButtonLayout.Children.Add(DrawingButton);

            pageContent.Children.Add(DrawingButtonLayout);

            DrawingBottomSheetLayout = new BottomSheetLayout();
            DrawingBottomSheetLayout.SetValue(BottomSheetLayout.PageContentProperty, pageContent);
            Content = DrawingBottomSheetLayout;
        }
    }
}
