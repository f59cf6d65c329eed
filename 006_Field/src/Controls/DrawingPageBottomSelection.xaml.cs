/*
 * A bottom bar for the drawing page that exposes two tap commands, a formatted label text and two
 * visibility flags as bindable properties. The constructor sizes the bar per platform, tints its
 * icons gray and hooks click gestures on the two buttons to the commands. Later changes to the
 * bindable properties are copied into the named XAML children by the OnPropertyChanged override.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using MR.Gestures;
using StackLayout = Xamarin.Forms.StackLayout;

namespace Field.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawingPageBottomSelection : StackLayout
    {
        public static readonly BindableProperty TypeButtonTapCommandProperty =
            BindableProperty.Create(nameof(TypeButtonTapCommand), typeof(ICommand), typeof(DrawingPageBottomSelection));

        public static readonly BindableProperty SelectionButtonTapCommandProperty =
            BindableProperty.Create(nameof(SelectionButtonTapCommand), typeof(ICommand),
                typeof(DrawingPageBottomSelection));

        public static readonly BindableProperty FormattedTextProperty =
            BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(DrawingPageBottomSelection));

        public static readonly BindableProperty ShowDrawingIconProperty =
            BindableProperty.Create(nameof(ShowDrawingIcon), typeof(bool), typeof(DrawingPageBottomSelection));

        public static readonly BindableProperty ShowDrawingTypeButtonProperty =
            BindableProperty.Create(nameof(ShowDrawingTypeButton), typeof(bool), typeof(DrawingPageBottomSelection));

        public ICommand TypeButtonTapCommand
        {
            get => (ICommand)GetValue(TypeButtonTapCommandProperty);
            set => SetValue(TypeButtonTapCommandProperty, value);
        }

        public ICommand SelectionButtonTapCommand
        {
            get => (ICommand)GetValue(SelectionButtonTapCommandProperty);
            set => SetValue(SelectionButtonTapCommandProperty, value);
        }

        public FormattedString FormattedText
        {
            get => (FormattedString)GetValue(FormattedTextProperty);
            set => SetValue(FormattedTextProperty, value);
        }

        public bool ShowDrawingIcon
        {
            get => (bool)GetValue(ShowDrawingIconProperty);
            set => SetValue(ShowDrawingIconProperty, value);
        }

        public bool ShowDrawingTypeButton
        {
            get => (bool)GetValue(ShowDrawingTypeButtonProperty);
            set => SetValue(ShowDrawingTypeButtonProperty, value);
        }

        public DrawingPageBottomSelection()
        {
            InitializeComponent();

            // Each call picks one of three per-platform values, and the frame container gets the
            // same height as the bar itself.
            HeightRequest = CalbedexUtil.OnPlatform(45, 50, 50); //Setting default height to 45 - should represent height of bottom entry box
            ExtendedFrameContainer.HeightRequest = CalbedexUtil.OnPlatform(45, 50, 50);
            // The type button gets zero width on the platform that takes the third value.
            DrawingTypeButton.WidthRequest = CalbedexUtil.OnPlatform(29, 34, 0);

            // A bindable property left at its default raises no change, so this copies the initial
            // false into the button and separator directly.
            DrawingTypeButton.IsVisible = ShowDrawingTypeButton;
            Separator.IsVisible = ShowDrawingTypeButton;

            DrawTypeButtonIcon.SetTintColor(CalbedexColors.GrayDark);
            SelectionArrowIcon.SetTintColor(CalbedexColors.GrayDark);

            // The command is read when the tap happens, so a command bound after construction
            // still works, and a null command makes the tap do nothing.
            DrawingTypeButton.AddClickGesture(view => TypeButtonTapCommand?.Execute(view));

            DrawingSelectionButton.AddClickGesture(view => SelectionButtonTapCommand?.Execute(view));
        }

        /// <summary>
        /// Maps each changed property name onto the child view it drives, and other names fall
        /// through untouched.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(FormattedText):
                    FormattedLabel.FormattedText = FormattedText;
                    break;

                case nameof(ShowDrawingIcon):
                    // True shows the drawing icon and false shows the map icon.
                    DrawTypeButtonIcon.Source = ShowDrawingIcon ? "drawing_thick.png" : "map.png";
                    // Tint is set again after the source swap so the new image gets the same gray
                    // the constructor applied.
                    DrawTypeButtonIcon.SetTintColor(CalbedexColors.GrayDark);
                    break;

                case nameof(ShowDrawingTypeButton):
                    // The separator is shown or hidden together with the button, as in the
                    // constructor.
                    DrawingTypeButton.IsVisible = ShowDrawingTypeButton;
                    Separator.IsVisible = ShowDrawingTypeButton;
                    break;
            }
        }
    }
}
