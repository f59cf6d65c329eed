/*
 * A grid header that shows a title, up to two detail lines and a donut chart, each fed through a
 * bindable property. When one of these properties changes, OnPropertyChanged copies the new value
 * into the matching named child element from the XAML and updates its visibility. The children are
 * therefore driven only through these properties. Taps on the info element are passed on to
 * subscribers of Info_Tapped.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Field.Service;
using Field.Controls;
using Common.Utilities;
namespace Field.Views
{
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ControlPlanListHeader : Grid
    {
        /// <summary>
        /// HeaderText, DetailText1 and DetailText2 default to an empty string and have private
        /// setters, so outside code sets them through bindings or SetValue rather than through the
        /// property.
        /// </summary>
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(ControlPlanListHeader), string.Empty, BindingMode.OneWay, null, null, null, null, null);


        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);

            private set => SetValue(HeaderTextProperty, value);
        }

        public static readonly BindableProperty DetailText1Property = BindableProperty.Create(nameof(DetailText1), typeof(string), typeof(ControlPlanListHeader), string.Empty, BindingMode.OneWay, null, null, null, null, null);

        public string DetailText1
        {
            get => (string)GetValue(DetailText1Property);

            private set => SetValue(DetailText1Property, value);
        }

        public static readonly BindableProperty DetailText2Property = BindableProperty.Create(nameof(DetailText2), typeof(string), typeof(ControlPlanListHeader), string.Empty, BindingMode.OneWay, null, null, null, null, null);

        public string DetailText2
        {
            get => (string)GetValue(DetailText2Property);

            private set => SetValue(DetailText2Property, value);
        }

        /// <summary>
        /// PercentageText and DonutSegments default to null, and a null segment list hides the
        /// chart.
        /// </summary>
        public static readonly BindableProperty PercentageTextProperty = BindableProperty.Create(nameof(PercentageText), typeof(string), typeof(ControlPlanListHeader), null, BindingMode.OneWay, null, null, null, null, null);

        public string PercentageText
        {
            get => (string)GetValue(PercentageTextProperty);

            set => SetValue(PercentageTextProperty, value);
        }

        public static readonly BindableProperty DonutSegmentsProperty = BindableProperty.Create(nameof(DonutSegments), typeof(List<APP_ExtentDonutSegment>), typeof(ControlPlanListHeader), null, BindingMode.OneWay, null, null, null, null, null);

        public List<APP_ExtentDonutSegment> DonutSegments
        {
            get => (List<APP_ExtentDonutSegment>)GetValue(DonutSegmentsProperty);

            set => SetValue(DonutSegmentsProperty, value);
        }

        /// <summary>
        /// Raised with the sender and arguments of the original tap event, unchanged.
        /// </summary>
        public event EventHandler Info_Tapped;

        public ControlPlanListHeader()
        {
            InitializeComponent();
        }

        void Info_OnTapped(object sender, EventArgs e)
        {
            Info_Tapped?.Invoke(sender, e);
        }

        void SetDetailLabel1Visibility()
        {
            // Null or whitespace-only text hides the label, so an empty detail line takes no space
            // in the grid.
            DetailLabel1.IsVisible = !string.IsNullOrWhiteSpace(DetailText1);
        }

        void SetDetailLabel2Visibility()
        {
            DetailLabel2.IsVisible = !string.IsNullOrWhiteSpace(DetailText2);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only changes to the five properties declared here are handled; all other property
            // names get just the base behaviour.
            switch (propertyName)
            {
                case nameof(HeaderText):
                    HeaderTextLabel.Text = HeaderText;
                    break;

                case nameof(DetailText1):
                    DetailLabel1.Text = DetailText1;
                    SetDetailLabel1Visibility();
                    break;

                case nameof(DetailText2):
                    DetailLabel2.Text = DetailText2;
                    SetDetailLabel2Visibility();
                    break;

                case nameof(PercentageText):
                    DonutChart.Percentage = PercentageText;
                    break;

                case nameof(DonutSegments):
                    DonutChart.DonutSegments = DonutSegments;
                    // An empty list still shows the chart; only null hides it.
                    DonutChart.IsVisible = DonutSegments != null;
                    break;
            }
        }
    }
}
