/*
 * Shows a time label and a checkmark icon driven by two bindable properties, and reports taps on
 * the item. The constructor copies the initial property values into the labels, and
 * OnPropertyChanged keeps them in step afterwards. A tap raises SiteWalkActionTapped with the item
 * taken from the view's binding context.
 */
using System;
using Common.Extensions;
using Field.ViewModels;
using Xamarin.Forms;
using static Common.Utilities.CalbedexColors;

namespace Field.Controls
{
    public partial class SiteWalkActionListItemView : ContentView
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create("Time", typeof(string), typeof(SiteWalkActionListItemView));
        public static readonly BindableProperty ShowIconProperty = BindableProperty.Create("ShowIcon", typeof(bool), typeof(SiteWalkActionListItemView));

        public string Time
        {
            get => (string) GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public bool ShowIcon
        {
            get => (bool) GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }

        public event EventHandler<SiteWalkActionItem> SiteWalkActionTapped;

        public SiteWalkActionListItemView()
        {
            InitializeComponent();
            // Applies the current values once here, because OnPropertyChanged only reacts to later
            // changes.
            UpdateTimelabel();
            UpdateCheckmarkIcon();
            ActionListView.AddClickGesture(OnTapped, highlightBackground: false, highlightColor: ListSelectionBackground, disableVisualEffect: ActionListView);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Names are compared as literal strings, so they must match the names passed to
            // BindableProperty.Create, or the label and icon stop updating.
            if(propertyName == "Time")
                UpdateTimelabel();
            else if(propertyName == "ShowIcon")
                UpdateCheckmarkIcon();
        }

        private void UpdateTimelabel()
        {
            TimeLabel.Text = Time;
        }

        private void UpdateCheckmarkIcon()
        {
            CheckmarkIcon.IsVisible = ShowIcon;
        }

        private void OnTapped(VisualElement view)
        {
            // The sender is the tapped view; the item is null when the binding context is not a
            // SiteWalkActionItem.
            SiteWalkActionTapped?.Invoke(view, view.BindingContext as SiteWalkActionItem);
        }
    }
}
