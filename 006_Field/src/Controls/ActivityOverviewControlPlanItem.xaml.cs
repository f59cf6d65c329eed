/*
 * Renders a selectable control plan row: a title label next to a donut chart. Three bindable
 * properties hold the title, the percentage text and the segment list. OnPropertyChanged copies
 * each new value into the matching child view in code rather than through XAML bindings. Tapping
 * MainView raises ItemSelected and tints the row with the list selection colour. The named child
 * views are created by InitializeComponent, so the constructor must call it before wiring up the
 * tap.
 */
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Field.Service;
using Field.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityOverviewControlPlanItem : Grid
    {
        #region Bindable Properties

        /// <summary>
        /// TwoWay mode lets a binding on Title write back to its source; the label gets the value
        /// only through OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ActivityOverviewControlPlanItem), null, BindingMode.TwoWay);

        public string Title
        {
            set
            {
                SetValue(TitleProperty, value);
            }
            get
            {
                return (string)GetValue(TitleProperty);
            }
        }

        public static readonly BindableProperty PercentageTextProperty =
            BindableProperty.Create(nameof(PercentageText), typeof(string), typeof(ControlPlanListHeader), null, BindingMode.TwoWay);

        public string PercentageText
        {
            set
            {
                SetValue(PercentageTextProperty, value);
            }
            get
            {
                return (string)GetValue(PercentageTextProperty);
            }
        }

        public static readonly BindableProperty DonutSegmentsProperty =
            BindableProperty.Create(nameof(DonutSegments), typeof(List<APP_ExtentDonutSegment>), typeof(CompletionDonutChart), default(List<APP_ExtentDonutSegment>), BindingMode.TwoWay);

        public List<APP_ExtentDonutSegment> DonutSegments
        {
            set
            {
                SetValue(DonutSegmentsProperty, value);
            }
            get
            {
                return (List<APP_ExtentDonutSegment>)GetValue(DonutSegmentsProperty);
            }
        }
        #endregion

        public event EventHandler ItemSelected;

        public ActivityOverviewControlPlanItem()
        {
            InitializeComponent();

            // Handlers receive the tapped view as sender, not this control; with no subscriber,
            // the null-conditional call makes a tap do nothing.
            MainView.AddClickGesture(view => ItemSelected?.Invoke(view, EventArgs.Empty), backgroundColorOnTouch: CalbedexColors.ListSelectionBackground);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call still raises PropertyChanged for every property; the checks below act
            // only on these three.
            base.OnPropertyChanged(propertyName);

            // Matching is by property name, so renaming a property without updating these checks
            // stops its child view from updating.
            if (propertyName == nameof(Title))
            {
                ControlPlanTitle.Text = Title;
            }
            else if (propertyName == nameof(PercentageText))
            { 
                // The text is handed to the chart as is, with no parsing or range check here.
                DonutChart.Percentage = PercentageText;
            }
            else if (propertyName == nameof(DonutSegments))
            {
                DonutChart.DonutSegments = DonutSegments;
                // Only null is tested, so a null list hides the chart while an empty list leaves
                // it visible.
                DonutChart.IsVisible = DonutSegments != null;
            }
        }
    }
}
