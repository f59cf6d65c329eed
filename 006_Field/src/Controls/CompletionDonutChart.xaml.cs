using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Field.Service;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Point = Xamarin.Forms.Point;

namespace Field.Controls
{
    /// <summary>
    /// A donut chart that shows the completion percentage of the extent.
    /// Draws a full circle and draws segments on top of it to show which part which is done/pending/in progress.     
    /// The number in the middle is the percentage of completion.  
    /// </summary>    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletionDonutChart : ContentView
    {   
        #region BindableProperties        
        public static readonly BindableProperty ChartRadiusProperty = BindableProperty.Create(nameof(ChartRadius), typeof(int), typeof(CompletionDonutChart), 20, defaultBindingMode: BindingMode.TwoWay);                
        public int ChartRadius
        {
            get => (int) GetValue(ChartRadiusProperty);            
            set => SetValue(ChartRadiusProperty, value);
        }        
        
        public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(CompletionDonutChart), 5.0, defaultBindingMode: BindingMode.TwoWay);
        public double StrokeThickness
        {
            get => (double) GetValue(StrokeThicknessProperty);            
            set => SetValue(StrokeThicknessProperty, value);
        }        
        
        public static readonly BindableProperty FillerStrokeThicknessProperty = BindableProperty.Create(nameof(FillerStrokeThickness), typeof(double), typeof(CompletionDonutChart), 5.0, defaultBindingMode: BindingMode.TwoWay);
        public double FillerStrokeThickness
        {
            get => (double) GetValue(FillerStrokeThicknessProperty);            
            set => SetValue(FillerStrokeThicknessProperty, value);
        }        
        
        public static readonly BindableProperty DonutSegmentsProperty = BindableProperty.Create(nameof(DonutSegments), typeof(List<APP_ExtentDonutSegment>), typeof(CompletionDonutChart), null, defaultBindingMode: BindingMode.TwoWay);
        public List<APP_ExtentDonutSegment> DonutSegments
        {
            get => (List<APP_ExtentDonutSegment>) GetValue(DonutSegmentsProperty);            
            set => SetValue(DonutSegmentsProperty, value);
        }        
        
        public static readonly BindableProperty FractionProperty = BindableProperty.Create(nameof(Percentage), typeof(string), typeof(CompletionDonutChart), null, defaultBindingMode: BindingMode.TwoWay);
        public string Percentage
        {
            get => (string) GetValue(FractionProperty);            
            set => SetValue(FractionProperty, value);
        }
        
        public static readonly BindableProperty ShowLabelProperty = BindableProperty.Create(nameof(ShowLabel), typeof(bool), typeof(CompletionDonutChart), false, defaultBindingMode: BindingMode.TwoWay);
        public bool ShowLabel
        {
            get => (bool) GetValue(ShowLabelProperty);            
            set => SetValue(ShowLabelProperty, value);
        }
        #endregion

        public CompletionDonutChart()
        {
            InitializeComponent();
            // The first draw uses the default property values. Until DonutSegments is set, nothing
            // is drawn.
            UpdateView();
        }

        /// <summary>
        /// Main logic of the donut chart. 
        /// Update the view by removing the old donut chart and placing a new chart with an arc segment for each part of the extent.
        /// </summary>
        private void UpdateView()
        {            
            // A null segment list leaves the view untouched, including the size and the label
            // text. An empty list still draws the grey ring on its own.
            if (DonutSegments == null) return;
            // If the shares add up to more than 100, the view is left as it was, so the arcs can
            // never wrap past a full turn. A total under 100 leaves part of the grey ring showing.
            if (DonutSegments.Sum(segment => segment.Percentage) > 100) return;
            
            // Width and height are the ring diameter plus one full stroke, half a stroke on each
            // side, so the outer edge is not clipped. With the defaults, 20 * 2 + 5.0 gives 45.
            HeightRequest = WidthRequest = (ChartRadius * 2) + StrokeThickness; // width / height is set to x2 chart radius + stroke thickness on both sides to ensure it will be visible

            Size xyRadius = new Size(ChartRadius, ChartRadius);
            // The centre is shifted by half a stroke so the circle sits inside the sized area,
            // which matches the size set above. Defaults give a centre at (22.5, 22.5).
            Point center = new Point(ChartRadius + StrokeThickness/2, ChartRadius + StrokeThickness/2);
            
            List<Path> paths = new List<Path>();            
            // An angle of zero points right and angles grow clockwise on screen, so minus pi over
            // two starts the first segment at the top.
            double startOfList = 0 - Math.PI / 2;
            
            double lastAngle = startOfList;
            Path fillerPath = CreateNewFillerPath(center, ChartRadius);
            foreach (APP_ExtentDonutSegment segment in DonutSegments)
            {
                // A zero share is skipped because its arc would start and end on the same point.
                if (segment.Percentage == 0) continue; 
                
                Point start = new Point(center.X + ChartRadius * Math.Cos(lastAngle), center.Y + ChartRadius * Math.Sin(lastAngle));
                
                // Percentage is divided as a double, so 25 becomes 0.25 of a turn, that is pi over
                // two radians. Each arc starts where the last one ended.
                double finish = (double) segment.Percentage / 100;
                double angle = (finish * 2 * Math.PI) + lastAngle;
                Point end = new Point(center.X + ChartRadius * Math.Cos(angle), center.Y + ChartRadius * Math.Sin(angle));
                
                // A full share is drawn as two half arcs, since an arc whose end point is its
                // start point would draw nothing.
                if (finish >= 1)
                {
                    Point opposite = new Point(2 * center.X - start.X, 2 * center.Y - start.Y);
                    paths.Add(CreateSegmentPath(start, opposite, xyRadius, false, segment.Color));
                    paths.Add(CreateSegmentPath(opposite, start, xyRadius, false, segment.Color));
                    lastAngle = angle;
                    continue;
                }
                
                // The large-arc flag must be set when a share is over half the circle. Otherwise
                // the arc between the same two end points is drawn the short way round, so 75
                // would look like 25.
                Path segmentPath = CreateSegmentPath(start, end, xyRadius, finish > 0.5, segment.Color);                
                paths.Add(segmentPath);                
                lastAngle = angle;
            }

            //Place percentage in the center of the donut chart \\
            PercentageLabel.Margin = new Thickness(StrokeThickness/2, 0, 0, 0);
            PercentageLabel.Text = Percentage;
                        
            //Remove the old donut chart and draw a new one \\\
            //1. Remove old FillerPath and donut chart Paths, if any path are present
            foreach (View path in MainGrid.Children.Where(child => child is Path).ToList())
            {
                MainGrid.Children.Remove(path);
            }
            
            //2. Add the full Filler Circle first, as the segments will be drawn over it
            MainGrid.Children.Add(fillerPath, 0, 0);
            
            //3. Add all the parts to the chart to complete the circle            
            foreach (Path path in paths)
            {
                MainGrid.Children.Add(path, 0, 0);
            }
        }

        /// <summary>
        /// Updates the view when relevant bindable properties changes
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Running base first lets the bindable property value settle before the chart reads
            // it.
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(ChartRadius):
                case nameof(StrokeThickness):    
                case nameof(FillerStrokeThickness):    
                case nameof(Percentage):    
                case nameof(DonutSegments):    
                // A change to WidthRequest also rebuilds the chart. UpdateView sets WidthRequest
                // itself, and a value that has not changed raises no change notification, so this
                // does not loop forever.
                case nameof(WidthRequest):
                    UpdateView();
                    break;
                case nameof(ShowLabel):
                    // Showing or hiding the label does not change the geometry, so the chart is
                    // not rebuilt.
                    PercentageLabel.IsVisible = ShowLabel;
                    break;
            }
        }

        /// <summary>
        /// Create a path object for one part of the donut chart (a donut segment). 
        /// </summary>
        /// <param name="startPoint">X, Y point for the starting position</param>
        /// <param name="endPoint">X, Y point for the ending position</param>
        /// <param name="xyRadius">Size vector. X Y radius for the arc of the donut chart</param>
        /// <param name="isLargeArc">Whether to draw a donut chart segment that is bigger than half of the full circle.</param>
        /// <param name="strokeColor">Color of the donut chart segment</param>
        private Path CreateSegmentPath(Point startPoint, Point endPoint, Size xyRadius, bool isLargeArc, string strokeColor)
        {
            var segmentPath = new Path        
            {         
                StrokeThickness = StrokeThickness,                 
                Stroke = Color.FromHex(strokeColor), 
                BackgroundColor = Color.Transparent,
                Data = new PathGeometry 
                { 
                    Figures = new PathFigureCollection 
                    { 
                        new PathFigure 
                        { 
                            // StartPoint and the arc end point both lie on the ring of radius
                            // ChartRadius around the centre. The same radius is passed in as
                            // xyRadius so the arc traces that ring.
                            StartPoint = startPoint, 
                            Segments = new PathSegmentCollection 
                            {                                 
                                new ArcSegment(endPoint, xyRadius, 0, SweepDirection.Clockwise, isLargeArc) 
                            } 
                        } 
                    } 
                }           
            };
            return segmentPath;
        }
        
        /// <summary>
        /// Create a path for the donut chart that forms a full circle to be placed underneath the donut chart.
        /// This is done to have a grey color for "Completed" / unselected part of the extent.
        /// </summary>
        private Path CreateNewFillerPath(Point center, double radius)
        {
            // The filler is a full ellipse with the same centre and radius as the segments, so the
            // grey ring lines up under the coloured arcs.
            var fillerPath = new Path        
            {         
                StrokeThickness = FillerStrokeThickness,                 
                Stroke = CalbedexColors.GrayLightest, 
                BackgroundColor = Color.Transparent,
                Data = new EllipseGeometry { Center = center, RadiusX = radius, RadiusY = radius }                 
            };
            return fillerPath;
        }
    }
}
