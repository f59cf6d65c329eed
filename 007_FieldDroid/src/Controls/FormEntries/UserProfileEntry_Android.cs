/*
 * Shows a user's name, email, notification badge and avatar as one form row that responds to taps
 * and long presses. Init inflates the layout, finds the child views, sets the fixed badge and
 * arrow images and hooks up the click handlers. SetEntry then fills the labels from the entry's
 * current value and subscribes to ValueChanged. Later changes are posted to the main thread before
 * the labels and avatar are refreshed, and DisposeFormEntryView removes that subscription.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Common.Controls.Form;
using Common.Droid.Controls;
using Field.Controls.Form;
using Xamarin.Forms.Platform.Android;

namespace Field.Droid.Controls.FormEntries
{
    class UserProfileEntry_Android : LinearLayout, TextView.IOnEditorActionListener, IFormViewEntry
    {
        /// <summary>
        /// Bound model, which is null until SetEntry runs; the click handlers read it without a
        /// null check.
        /// </summary>
        UserProfileEntry Entry;
        TextView NameLabel;
        TextView EmailLabel;
        ImageView BadgeImage;
        ImageView AccessoryImage;
        UserAvatar_Android UserAvatar;

        protected UserProfileEntry_Android(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public UserProfileEntry_Android(Context context) : base(context)
        {
            Init();
        }

        public UserProfileEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public UserProfileEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public UserProfileEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public UserProfileEntry_Android(Context context, UserProfileEntry entry) : base(context)
        {
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            Inflate(Context, Resource.Layout.form_entry_userprofile, this);
            // Enabling long clicks lets the LongClick handler below receive long presses.
            LongClickable = true;
            NameLabel = FindViewById<TextView>(Resource.Id.nameLabel);
            EmailLabel = FindViewById<TextView>(Resource.Id.emailLabel);
            BadgeImage = FindViewById<ImageView>(Resource.Id.badgeImage);
            AccessoryImage = FindViewById<ImageView>(Resource.Id.accessoryImage);
            UserAvatar = FindViewById<UserAvatar_Android>(Resource.Id.userAvatar);

            BadgeImage.SetImageResource(ResourceManager.GetDrawableByName("NotificationBadge.png"));
            AccessoryImage.SetImageResource(ResourceManager.GetDrawableByName("DisclosureArrow.png"));
            
            Click += OnClick;
            LongClick += OnLongClick;
        }

        public void SetEntry(UserProfileEntry entry)
        {
            Entry = entry;
            UpdateValues(entry.Value);
            Entry.ValueChanged += Entry_ValueChanged;
        }

        void UpdateValues(UserProfileEntry.Data data)
        {
            // A null value clears both labels and hides the badge.
            NameLabel.Text = data?.Name;
            EmailLabel.Text = data?.Email;
            // The badge shows only when there is data and its ShowBadge flag is true.
            BadgeImage.Visibility = data != null && data.ShowBadge ? ViewStates.Visible : ViewStates.Gone;
        }

        void Entry_ValueChanged(object sender, UserProfileEntry.Data data)
        {
            // Android views must be changed on the main thread, so the refresh is posted there
            // instead of running on the thread that raised the event.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Any exception during the refresh is caught and ignored, so a failure leaves
                // whatever the views showed at that point.
                try
                {
                    UpdateValues(data);
                    // The avatar reloads its own content. The new data is not passed to it.
                    UserAvatar.Update();
                }
                catch { }
            });
        }

        /// <summary>
        /// Returning false tells Android the editor action was not handled here, so its default
        /// handling still runs.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            return false;
        }

        void OnClick(object sender, EventArgs eventArgs)
        {
            // A null Clicked callback makes the tap a no-op.
            Entry.Clicked?.Invoke();
        }

        private void OnLongClick(object sender, EventArgs eventArgs)
        {
            Entry.LongPressed?.Invoke();
        }
        /// <summary>
        /// Detaching here stops later model changes from posting updates to this view.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }
}
