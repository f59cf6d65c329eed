/*
 * Draws a breadcrumb segment as a shape behind a text label and rebuilds that shape whenever the
 * control's width or height changes. Before the first layout Width and Height are negative, so the
 * constructor's SetContent call does nothing and the real shape only appears once a size is
 * assigned. Each rebuild removes every non-label child, adds the shape for the current
 * BreadcrumbType behind the label, then reapplies the selection colours and the optional
 * separator. IsSelected, ShowSeperatorStroke and SeperatorColor write their backing fields and
 * then refresh the fill or the separator right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Grid = MR.Gestures.Grid;

namespace Field.Controls
{
    /// <summary>
    /// Chooses the outline: the start segment has a rounded left end and a pointed right tip, the
    /// middle one has a flat left edge and a tip, and the end one has a flat left edge and a
    /// rounded right end.
    /// </summary>
    public enum BreadcrumbType
    {
        StartButton, MiddleButton, EndButton,
    }
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BreadcrumbButton : Grid
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(BreadcrumbButton), "");
        public BreadcrumbType BreadcrumbType;
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Backing field for IsSelected; it is read only through the property so that
        /// UpdateShapeFill sees the current value.
        /// </summary>
        private bool _IsSelected;
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // The field is written before the updates so that both of them read the new
                // selection.
                _IsSelected = value;
                UpdateShapeFill();
                UpdateSeperatorShape();
            }
        }

        private bool _ShowSeperatorStroke;
        public bool ShowSeperatorStroke
        {
            get => _ShowSeperatorStroke;
            set
            {
                _ShowSeperatorStroke = value;
                UpdateSeperatorShape();
            }
        }

        private Color _SeperatorColor;
        public Color SeperatorColor
        {
            get => _SeperatorColor;
            set
            {
                _SeperatorColor = value;
                UpdateSeperatorShape();
            }
        }

        /// <summary>
        /// Half the height, so the arcs that use it form full semicircular ends; a height of 40
        /// gives a radius of 20.
        /// </summary>
        private double CornerRadius => Height / 2.0;

        /// <summary>
        /// Horizontal depth of the right-hand arrow tip, shared by the start and middle outlines
        /// and by the separator line.
        /// </summary>
        public const double TIP_LENGTH = 20d;
        public const double STROKE_THICKNESS = 4d;

        /// <summary>
        /// Replaced on each SetContent call; it stays null until the control first gets a
        /// non-negative size, which UpdateShapeFill checks for.
        /// </summary>
        private Shape ButtonShape;
        /// <summary>
        /// Null whenever ShowSeperatorStroke is false; otherwise it is recreated on each update
        /// rather than changed in place.
        /// </summary>
        private Polyline SeperatorShape;

        public BreadcrumbButton(string text)
        {
            InitializeComponent();
            HorizontalOptions = LayoutOptions.Start;
            Text = text;
            SetContent();
            UpdateShapeFill();
        }
        
        private void SetContent()
        {
            // Xamarin.Forms reports -1 for the size until layout has run, and every outline is
            // computed from Width and Height, so nothing is built before then.
            if (Height < 0 || Width < 0)
            {
                return;
            }
            
            // ToList takes a snapshot so that children can be removed while iterating; this drops
            // the old shape and the old separator but keeps the text label.
            foreach (View child in Children.Where(child => !(child is Label)).ToList())
            {
                Children.Remove(child);
            }
            
            switch (BreadcrumbType)
            {
                case BreadcrumbType.StartButton:
                    ButtonShape = GetStartingButtonShape();
                    break;
                case BreadcrumbType.MiddleButton:
                    ButtonShape = GetMiddleButtonShape();
                    break;
                case BreadcrumbType.EndButton:
                    ButtonShape = GetEndingButtonShape();
                    break;
            }
            
            // LowerChild moves the new shape beneath the label so the text is drawn on top of the
            // fill.
            Children.Add(ButtonShape);
            LowerChild(ButtonShape);
            UpdateShapeFill();
            // The separator is rebuilt here because the removal above took it out and its points
            // depend on the new size.
            UpdateSeperatorShape();
        }

        /// <summary>
        /// Traces the outline clockwise from the middle of the left edge. With Width 120 and Height
        /// 40 the radius is 20, the top edge runs to (100,0), the tip reaches (120,20) and the
        /// bottom comes back from (100,40). The closing line has zero length because both of its
        /// ends sit at (0, Height/2).
        /// </summary>
        private Path GetStartingButtonShape()
        {
            return new Path
            {
                StrokeLineJoin = PenLineJoin.Round,
                StrokeThickness = STROKE_THICKNESS,
                Data = new PathGeometry
                {
                    FillRule = FillRule.Nonzero,
                    Figures =
                    {
                        new PathFigure
                        {
                            StartPoint =new Point(0, CornerRadius),
                            Segments =
                            {
                                new ArcSegment
                                {
                                    Point = new Point(CornerRadius, 0),
                                    SweepDirection = SweepDirection.Clockwise,
                                    Size = new Size(CornerRadius, CornerRadius),
                                },
                                new PolyLineSegment
                                {
                                    Points = new PointCollection
                                    {
                                        new Point(CornerRadius, 0),
                                        new Point(Width - TIP_LENGTH, 0),
                                        new Point(Width, 0.5 * Height),
                                        new Point(Width - TIP_LENGTH, Height),
                                        new Point(CornerRadius, Height),
                                    }
                                },
                                new ArcSegment
                                {
                                    Point = new Point(0, Height - CornerRadius),
                                    SweepDirection = SweepDirection.Clockwise,
                                    Size = new Size(CornerRadius, CornerRadius),
                                },
                                new LineSegment
                                {
                                    Point = new Point(0, CornerRadius)
                                },
                            }
                        }
                    }
                }
            };
        }
        
        /// <summary>
        /// Same tip as the start shape but with square left corners; with Width 120 and Height 40
        /// it visits (100,0), (120,20), (100,40), (0,40) and (0,0).
        /// </summary>
        private Polyline GetMiddleButtonShape()
        {
            return new Polyline
            {
                StrokeLineJoin = PenLineJoin.Round,
                StrokeThickness = STROKE_THICKNESS,
                Points = new PointCollection
                {
                    new Point(Width - TIP_LENGTH, 0),
                    new Point(Width, 0.5 * Height),
                    new Point(Width - TIP_LENGTH, Height),
                    new Point(0,  Height),
                    new Point(0,  0)
                },
            };
        }

        /// <summary>
        /// Starts just left of the top-right arc and goes clockwise around the rounded right end,
        /// then along the bottom to the square left corners and back along the top to the start
        /// point.
        /// </summary>
        private Path GetEndingButtonShape()
        {
            return new Path()
            {
                StrokeLineJoin = PenLineJoin.Round,
                StrokeThickness = STROKE_THICKNESS,
                Data = new PathGeometry()
                {
                    Figures = {
                        new PathFigure()
                        {
                            StartPoint = new Point(Width - CornerRadius, 0),
                            Segments =
                            { 
                                new ArcSegment
                                {
                                    Point = new Point(Width, CornerRadius),
                                    SweepDirection = SweepDirection.Clockwise,
                                    Size = new Size(CornerRadius, CornerRadius)
                                },
                                new LineSegment
                                {
                                    Point = new Point(Width, Height-CornerRadius),
                                },
                                new ArcSegment
                                {
                                    Point = new Point(Width-CornerRadius, Height),
                                    SweepDirection = SweepDirection.Clockwise,
                                    Size = new Size(CornerRadius, CornerRadius)
                                },
                                new PolyLineSegment
                                {
                                    Points = new PointCollection
                                    {
                                        new Point(Width-CornerRadius, Height),
                                        new Point(0, Height),
                                        new Point(0, 0),
                                        new Point(Width-CornerRadius, 0),
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Always discards the existing separator and builds a new one from the current size and
        /// colour, so a change of colour or size shows up only through this call.
        /// </summary>
        private void UpdateSeperatorShape()
        {
            if (ShowSeperatorStroke)
            {
                if (SeperatorShape != null)
                {
                    Children.Remove(SeperatorShape);
                }
                // A 1-unit line that follows only the three tip points, tracing the arrow's edge
                // in SeperatorColor over the thicker shape outline.
                SeperatorShape = new Polyline
                {
                    StrokeLineJoin = PenLineJoin.Round,
                    StrokeThickness = 1,
                    Stroke = SeperatorColor,
                    Points = new PointCollection
                    {
                        new Point(Width - TIP_LENGTH, 0),
                        new Point(Width, 0.5 * Height),
                        new Point(Width - TIP_LENGTH, Height),
                    },
                };
                Children.Add(SeperatorShape);
                // The shape is sent to the back and the separator brought to the front, so the
                // separator is drawn over both the fill and the label.
                LowerChild(ButtonShape);
                RaiseChild(SeperatorShape);
            }
            else
            {
                // Contains is checked because SetContent may already have removed the separator as
                // a non-label child.
                if (SeperatorShape != null && Children.Contains(SeperatorShape))
                {
                    Children.Remove(SeperatorShape);
                }
                SeperatorShape = null;
            }
        }

        private void UpdateShapeFill()
        {
            // Before the first layout there is no shape yet; SetContent reapplies the fill once
            // the shape is created.
            if (ButtonShape == null) { return; }
            
            // Selected segments get the green fill with white text, and unselected ones get a
            // white fill with black text.
            ButtonShape.Fill = IsSelected ? CalbedexColors.CalbedexGreen : CalbedexColors.White;
            TextLabel.TextColor = IsSelected ? CalbedexColors.White : CalbedexColors.Black;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A resize rebuilds the entire shape because its geometry is fixed when it is created.
            if (propertyName == "BreadcrumbType" || propertyName == "Height" || propertyName == "Width")
            {
                SetContent();
            }
            else if (propertyName == "Text")
            {
                // The label is kept in step here rather than through a binding, so setting Text
                // through the constructor or from code both update it.
                TextLabel.Text = Text;
            }
        }
    }
}
