/*
 * A list cell for control plan items that copies its bindable properties into elements declared in
 * its XAML: TextLabel, DonutChart, ChartColumn, AccessoryColumn and AccessoryImage.
 * OnPropertyChanged sends Label, ShowDonut, PercentageText, DonutSegments and IsEnabled each to
 * its own element, and sends both Checked and Navigate through UpdateAccessoryImage. That method
 * picks the accessory picture, its size and its column width. A property left at its default value
 * raises no change, so its element keeps whatever state the XAML gave it until a different value
 * is set.
 */
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlPlanItemCell : ViewCell
    {
        #region - Object lifecycle -

        /// <summary>
        /// InitializeComponent must run first, because it builds the XAML tree and assigns the
        /// named element fields that OnPropertyChanged writes to once bindings start setting
        /// values.
        /// </summary>
        public ControlPlanItemCell()
        {
            InitializeComponent();
        }

        #endregion

        #region - Properties -

        /// <summary>
        /// When true, the accessory becomes a checkmark, and this wins over Navigate.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(ControlPlanItemCell), false, BindingMode.OneWay);
        
        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        /// <summary>
        /// Shows the disclosure arrow, but only while Checked is false.
        /// </summary>
        public static readonly BindableProperty NavigateProperty =
            BindableProperty.Create(nameof(Navigate), typeof(bool), typeof(ControlPlanItemCell), false, BindingMode.OneWay);

        public bool Navigate
        {
            get => (bool)GetValue(NavigateProperty);
            set => SetValue(NavigateProperty, value);
        }
        
        public static readonly BindableProperty IconTintProperty =
            BindableProperty.Create(nameof(IconTint), typeof(Color), typeof(ControlPlanItemCell), Color.Default, BindingMode.OneWay);
        
        public Color IconTint
        {
            get => (Color)GetValue(IconTintProperty);
            set => SetValue(IconTintProperty, value);
        }
        
        public static readonly BindableProperty FontAttributeProperty =
            BindableProperty.Create(nameof(FontAttribute), typeof(FontAttributes), typeof(ControlPlanItemCell), defaultValue: FontAttributes.None, BindingMode.OneWay);

        public FontAttributes FontAttribute
        {
            get => (FontAttributes)GetValue(FontAttributeProperty);
            set => SetValue(FontAttributeProperty, value);
        }

        /// <summary>
        /// Within this cell, a change to this value only alters the label's text colour.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(ControlPlanItemCell), true, BindingMode.OneWay);

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(ControlPlanItemCell), null, BindingMode.OneWay);

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public static readonly BindableProperty PercentageTextProperty =
            BindableProperty.Create(nameof(PercentageText), typeof(string), typeof(ControlPlanItemCell), null, BindingMode.OneWay);
        public string PercentageText
        {
            get => (string)GetValue(PercentageTextProperty);
            set => SetValue(PercentageTextProperty, value);
        }

        /// <summary>
        /// Passed unchanged to the embedded DonutChart, which draws the segments.
        /// </summary>
        public static readonly BindableProperty DonutSegmentsProperty =
            BindableProperty.Create(nameof(DonutSegments), typeof(System.Collections.Generic.List<Service.APP_ExtentDonutSegment>), typeof(CompletionDonutChart), default, BindingMode.OneWay);
        
        public System.Collections.Generic.List<Service.APP_ExtentDonutSegment> DonutSegments
        {
            get => (System.Collections.Generic.List<Service.APP_ExtentDonutSegment>)GetValue(DonutSegmentsProperty);
            set => SetValue(DonutSegmentsProperty, value);
        }
        
        public static readonly BindableProperty ShowDonutProperty =
            BindableProperty.Create(nameof(ShowDonut), typeof(bool), typeof(ControlPlanItemCell), false, BindingMode.OneWay);

        public bool ShowDonut
        {
            get => (bool)GetValue(ShowDonutProperty);
            set => SetValue(ShowDonutProperty, value);
        }
        
        #endregion

        /// <summary>
        /// The base call runs first so normal bindable-property handling completes. The switch then
        /// mirrors the new value onto the XAML element, since the elements are not bound to these
        /// properties directly.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Label):
                    TextLabel.Text = Label;
                    break;
                case nameof(Checked):
                case nameof(Navigate):
                    UpdateAccessoryImage();
                    break;
                case nameof(ShowDonut):
                    DonutChart.IsVisible = ShowDonut;
                    // Setting the column width to zero collapses the chart's space as well as
                    // hiding the chart itself.
                    ChartColumn.Width = ShowDonut 
                        ? GridLength.Auto 
                        : new GridLength(0);
                    break;
                case nameof(PercentageText):
                    DonutChart.Percentage = PercentageText;
                    break;
                case nameof(DonutSegments):
                    DonutChart.DonutSegments = DonutSegments;
                    break;
                case nameof(IsEnabled):
                    // A disabled cell shows its label in a lighter grey, and an enabled one in
                    // black.
                    TextLabel.TextColor = IsEnabled ? CalbedexColors.Black : CalbedexColors.GrayLighter;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the accessory from Checked and Navigate together, so a change to either gives
        /// the same result. For example, with Checked true on iOS the result is NativeCheckmark.png
        /// tinted green at 20x20. With only Navigate true on iOS it is DisclosureArrow.png at
        /// 12x12. On Android either picture is 24x24.
        /// </summary>
        private void UpdateAccessoryImage()
        {
            if (!Navigate && !Checked)
            {
                // With neither flag set, the accessory column shrinks to zero width so it takes no
                // room.
                AccessoryColumn.Width = new GridLength(0);
                AccessoryImage.IsVisible = false;
            }
            else
            {
                var isAndroid = Device.RuntimePlatform == Device.Android;
                int size;
                
                if (Checked)
                {
                    if (isAndroid)
                    {
                        AccessoryImage.Source = "Checkmark.png";
                    }
                    else
                    {
                        AccessoryImage.Source = "NativeCheckmark.png";
                        // The tint is applied only on the non-Android path; the Android checkmark
                        // keeps the colours of its own image file.
                        AccessoryImage.SetTintColor(CalbedexColors.CalbedexGreen);
                    }
                    
                    size = 20;
                }
                else
                {
                    AccessoryImage.Source = "DisclosureArrow.png";
                    size = 12;
                }
                
                AccessoryColumn.Width = GridLength.Auto;
                // Android ignores the chosen size and always uses 24, so the size of 20 or 12 only
                // matters on other platforms.
                AccessoryImage.HeightRequest = AccessoryImage.WidthRequest = isAndroid ? 24 : size;
                AccessoryImage.IsVisible = true;
                // A fixed horizontal margin of 15 on each side spaces the accessory away from the
                // text and the cell edge.
                AccessoryImage.Margin = new Thickness(15, 0, 15,0);
            }
        }
    }
}
