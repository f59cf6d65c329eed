/*
 * Renders a form row with a user's name, email, optional badge and avatar. UserProfileEntry holds
 * the data and builds the cell through GetCell. The cell shows the entry's current value once,
 * then follows its ValueChanged event. Taps and long presses on the row are passed back to the
 * entry's Clicked and LongPressed delegates.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.Utilities;

namespace Field.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfileCell : MR.Gestures.ViewCell
    {
        public UserProfileCell(UserProfileEntry entry)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Cell.SetDefaultBackgroundColor(this, CalbedexColors.White);
            InitializeComponent();
            // Subscribing here means each later value replaces what is shown, and the entry's
            // event keeps a reference to this cell.
            entry.ValueChanged += Entry_ValueChanged;
            SetData(entry.Value);
            UserProfile.HeightRequest = UserProfile.Padding.Bottom + UserProfile.Padding.Top + 7;  // Make it so padding always works, regardless of OS
            UserProfile.AddClickGesture((view) => { entry.Clicked(); }, (view) => { entry.LongPressed(); }, false, CalbedexColors.ListSelectionBackground);
        }

        private void Entry_ValueChanged(object sender, UserProfileEntry.Data e)
        {
            SetData(e);
        }

        /// <summary>
        /// A null value clears the name, email and avatar name, and hides the badge.
        /// </summary>
        private void SetData(UserProfileEntry.Data data)
        {
            NameLabel.Text = data?.Name;
            EmailLabel.Text = data?.Email;
            BadgeIcon.IsVisible = data?.ShowBadge ?? false;
            Avatar.UserName = data?.Name;
        }
    }

    public class UserProfileEntry : Common.Controls.Form.FormEntry<UserProfileEntry.Data>
    {
        public Action Clicked;
        public Action LongPressed;

        public UserProfileEntry(Common.ViewModels.BindableViewModel bindingContext, string propertyName, string visiblePropertyName = "") : base(bindingContext, propertyName, visiblePropertyName)
        {
        }

        public UserProfileEntry(Data value)
        {
            Value = value;
        }

        public UserProfileEntry() : base()
        {
        }

        /// <summary>
        /// Each call builds a new cell that adds its own ValueChanged handler to this entry.
        /// </summary>
        public override Cell GetCell()
        {
            var cell = new UserProfileCell(this);
            SetAccessoryType(cell);
            return cell;
        }

        public class Data
        {
            public string Name;
            public string Email;
            public bool ShowBadge;
        }
    }
}
