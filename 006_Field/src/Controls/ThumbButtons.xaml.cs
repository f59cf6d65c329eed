/*
 * A two-button thumbs-up/thumbs-down control that recolors both buttons from the IsOkay flag and
 * shows or hides a hairline from ShowHairline. The constructor builds the XAML tree, applies the
 * colors once and wires each button's command to a public event. After that, OnPropertyChanged
 * reapplies the colors whenever either bindable property changes, so bindings that set the
 * properties refresh the visuals.
 */
using System;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThumbButtons : ContentView
    {
        /// <summary>
        /// Defaults to true, so a fresh control shows thumbs-up as the filled, selected button.
        /// </summary>
        public static readonly BindableProperty IsOkayProperty = BindableProperty.Create(nameof(IsOkay), typeof(bool), typeof(ThumbButtons), true, BindingMode.TwoWay);

        public static readonly BindableProperty ShowHairlineProperty = BindableProperty.Create(nameof(ShowHairline), typeof(bool), typeof(ThumbButtons), false, BindingMode.TwoWay);

        public bool IsOkay
        {
            get { return (bool)GetValue(IsOkayProperty); }
            set { SetValue(IsOkayProperty, value); }
        }

        public bool ShowHairline
        {
            get { return (bool)GetValue(ShowHairlineProperty); }
            set { SetValue(ShowHairlineProperty, value); }
        }

        public event EventHandler ThumbsUpButtonClicked;
        public event EventHandler ThumbsDownButtonClicked;

        public ThumbButtons()
        {
            InitializeComponent();

            // Default property values do not pass through OnPropertyChanged, so the initial colors
            // must be applied here or the buttons would keep their XAML look until a property
            // first changes.
            UpdateColorsAndVisibility();

            // Both events are raised with a null sender, so a handler cannot tell which control
            // instance fired from the sender alone.
            ThumbsUpButton.ButtonCommand = new ClickCommand(() => ThumbsUpButtonClicked?.Invoke(null, EventArgs.Empty));
            ThumbsDownButton.ButtonCommand = new ClickCommand(() => ThumbsDownButtonClicked?.Invoke(null, EventArgs.Empty));
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only these two properties affect the colors or the hairline, so other property
            // changes skip the update.
            if (propertyName == nameof(IsOkay) || propertyName == nameof(ShowHairline))
            {
                UpdateColorsAndVisibility();
            }
        }

        /// <summary>
        /// Exactly one button is filled at a time: with IsOkay true, up is white on green and down
        /// is red on transparent; with false, the roles swap.
        /// </summary>
        private void UpdateColorsAndVisibility()
        {
            if (IsOkay)
            {
                ThumbsUpButton.TintColor = CalbedexColors.White;
                ThumbsUpButton.BackgroundColor = CalbedexColors.Green;
                ThumbsUpButton.TitleColor = CalbedexColors.White;

                ThumbsDownButton.TintColor = CalbedexColors.Red;
                ThumbsDownButton.BackgroundColor = Color.Transparent;
                ThumbsDownButton.TitleColor = CalbedexColors.Red;
            }
            else
            {
                ThumbsUpButton.TintColor = CalbedexColors.Green;
                ThumbsUpButton.BackgroundColor = Color.Transparent;
                ThumbsUpButton.TitleColor = CalbedexColors.Green;

                ThumbsDownButton.TintColor = CalbedexColors.White;
                ThumbsDownButton.BackgroundColor = CalbedexColors.Red;
                ThumbsDownButton.TitleColor = CalbedexColors.White;
            }

            // Borders keep each button's own color in both states, so the unfilled, transparent
            // button still shows its outline.
            ThumbsUpButton.BorderColor = CalbedexColors.Green;
            ThumbsDownButton.BorderColor = CalbedexColors.Red;

            Hairline.IsVisible = ShowHairline;
        }
    }
}
