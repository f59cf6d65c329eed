/*
 * Shows a stage number, a title and a status colour in a list cell. Each value is a bindable
 * property, and OnPropertyChanged copies a changed value into its label or frame from the XAML.
 * The status colour defaults to CalbedexColors.White. Controls are written only when a property
 * changes, so each control keeps its XAML content until its property gets a new value.
 */
using Common.Messenger;
using Xamarin.Forms;

namespace Field.Controls.Cells
{
    public partial class ActivitiesOverviewCell : ViewCell
    {
        public static readonly BindableProperty StageNumberProperty =
            BindableProperty.Create(nameof(StageNumber), typeof(int), typeof(ActivitiesOverviewCell));

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ActivitiesOverviewCell));

        public static readonly BindableProperty StatusColourProperty =
            BindableProperty.Create(nameof(StatusColour), typeof(Color), typeof(ActivitiesOverviewCell), Common.Utilities.CalbedexColors.White);

        public int StageNumber
        {
            get => (int) GetValue(StageNumberProperty);
            set => SetValue(StageNumberProperty, value);
        }

        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Color StatusColour
        {
            get => (Color) GetValue(StatusColourProperty);
            set => SetValue(StatusColourProperty, value);
        }

        public ActivitiesOverviewCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calls the base first so that bindable-property notifications still reach the base class.
        /// Then it matches the changed name against each property and writes to that property's
        /// control.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(StageNumber))
            {
                // The number gets a prefix, so StageNumber 3 shows as "Stage: 3".
                StageNumberLabel.Text = $"Stage: {StageNumber}";
            }
            else if (propertyName == nameof(Title))
            {
                TitleLabel.Text = Title;
            }
            else if (propertyName == nameof(StatusColour))
            {
                StatusColorFrame.BackgroundColor = StatusColour;
            }
        }
    }
}
