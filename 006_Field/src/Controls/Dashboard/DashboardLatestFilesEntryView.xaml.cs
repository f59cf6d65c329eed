/*
 * Shows a tappable dashboard row for a recent file. Its title, detail, file icon and drawing-icon
 * flag are bindable properties. OnPropertyChanged pushes each one into its XAML control when it
 * changes. A tap anywhere on the row grid calls OnTapped, which raises DashboardEntryTapped with
 * the tapped view and the row's binding context.
 */
using System;
using Common.Extensions;
using Common.Utilities;
using Field.ViewModels;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardLatestFilesEntryView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(Common.Controls.Dashboard.DashboardEntryView));

        public static readonly BindableProperty DetailProperty =
            BindableProperty.Create(nameof(Detail), typeof(string), typeof(Common.Controls.Dashboard.DashboardEntryView));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Detail
        {
            get => (string)GetValue(DetailProperty);
            set => SetValue(DetailProperty, value);
        }

        public static readonly BindableProperty FileIconSourceProperty =
            BindableProperty.Create(nameof(FileIconSource), typeof(string), typeof(Common.Controls.Dashboard.DashboardEntryView));

        public static readonly BindableProperty ShowDrawingIconProperty =
            BindableProperty.Create(nameof(ShowDrawingIcon), typeof(bool), typeof(Common.Controls.Dashboard.DashboardEntryView), false);

        public string FileIconSource
        {
            get => (string)GetValue(FileIconSourceProperty);
            set => SetValue(FileIconSourceProperty, value);
        }

        public bool ShowDrawingIcon
        {
            get => (bool)GetValue(ShowDrawingIconProperty);
            set => SetValue(ShowDrawingIconProperty, value);
        }

        /// <summary>
        /// Handlers get the tapped view as the sender. They get the binding context as the item,
        /// which is null when the context is not a DashboardLatestFilesItem.
        /// </summary>
        public event EventHandler<DashboardLatestFilesItem> DashboardEntryTapped;

        public DashboardLatestFilesEntryView()
        {
            InitializeComponent();

            // The tap target is the whole LatestFilesGrid. The extension also receives the
            // list-selection and white colours and the root view. The view must be initialized
            // first because the grid only exists after InitializeComponent.
            LatestFilesGrid.AddClickGesture(OnTapped, null, false, CalbedexColors.ListSelectionBackground, CalbedexColors.White, RootEntryView);
        }

        /// <summary>
        /// Only the four named properties are handled, and any other name is ignored.
        /// ShowDrawingIcon sets the drawing icon's visibility rather than its content. Its false
        /// default leaves the image as the XAML declares it until the flag changes.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Title))
            {
                TitleLabel.Text = Title;
            }
            else if (propertyName == nameof(Detail))
            {
                DetailLabel.Text = Detail;
            }
            else if (propertyName == nameof(FileIconSource))
            {
                FileIconImage.Source = FileIconSource;
            }
            else if (propertyName == nameof(ShowDrawingIcon))
            {
                DrawingIconImage.IsVisible = ShowDrawingIcon;
            }
        }

        private void OnTapped(VisualElement view)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            DashboardEntryTapped?.Invoke(view, this.BindingContext as DashboardLatestFilesItem);
        }
    }
}
