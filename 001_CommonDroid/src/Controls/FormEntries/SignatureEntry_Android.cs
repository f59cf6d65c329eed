/*
 * Shows a SignatureEntry as a header plus either an "add signature" prompt or the captured
 * signature image. Init inflates the layout and caches the child views in every constructor.
 * SetEntry binds the entry: it renders the current value and subscribes to ValueChanged. It also
 * wires a row-wide click, and wires taps on the prompt and the image when the entry can navigate.
 * UpdateValues recomputes every label, visibility and the image from the entry state.
 * DisposeFormEntryView unhooks those handlers and releases the image.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Common.Utilities;

namespace Common.Droid.Controls.FormEntries
{
    class SignatureEntry_Android : LinearLayout, IFormViewEntry
    {
        SignatureEntry Entry;

        TextView TitleLabel;
        TextView NameLabel;
        TextView AddSignatureLabel;
        ImageView SignatureImage;
        ImageView AsteriskImage;
        ImageView DisclosureArrow;
        LinearLayout AddSignatureLayout;
        LinearLayout HeaderLinearLayout;
        ImageView AddSignatureImage;

        public SignatureEntry_Android(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public SignatureEntry_Android(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Init();
        }

        public SignatureEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public SignatureEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public SignatureEntry_Android(Context context) :
            base(context)
        {
            Init();
        }

        public SignatureEntry_Android(Context context, SignatureEntry entry) :
            base(context)
        {
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            Inflate(Context, Resource.Layout.form_entry_signature, this);
            TitleLabel = FindViewById<TextView>(Resource.Id.titleLabel);
            NameLabel = FindViewById<TextView>(Resource.Id.nameLabel);
            AddSignatureLabel = FindViewById<TextView>(Resource.Id.addSignatureLabel);
            SignatureImage = FindViewById<ImageView>(Resource.Id.signatureImage);
            AsteriskImage = FindViewById<ImageView>(Resource.Id.asteriskImage);
            AddSignatureLayout = FindViewById<LinearLayout>(Resource.Id.addSignatureLayout);
            HeaderLinearLayout = FindViewById<LinearLayout>(Resource.Id.headerLinearLayout);
            DisclosureArrow = FindViewById<ImageView>(Resource.Id.disclosureArrowImageView);
            AddSignatureImage = FindViewById<ImageView>(Resource.Id.addSignatureImage);
        }

        public void SetEntry(SignatureEntry entry)
        {
            // Entry is assigned before UpdateValues because UpdateValues reads label, flags and
            // button text from it.
            Entry = entry;
            UpdateValues(entry.Value);

            Entry.ValueChanged += Entry_ValueChanged;

            // A tap anywhere on the row reports Entry.OnClicked, whether or not the entry can
            // navigate.
            Click += OnClick;

            if (Entry.CanNavigate)
            {
                AddSignatureLayout.Click += AddSignatureOnClick;
                SignatureImage.Click += AddSignatureOnClick;
            }

            // A read-only entry hides the add icon and dims the whole row to 60% opacity. The
            // click handlers stay attached.
            if (Entry.IsReadOnly)
            {
                AddSignatureImage.Visibility = ViewStates.Gone;
                Alpha = 0.6f;
            }
        }

        void Entry_ValueChanged(object sender, SignatureData e)
        {
            // Any exception raised while refreshing is swallowed, so the view keeps showing its
            // previous state instead of crashing the form.
            try
            {
                UpdateValues(e);
            }
            catch (Exception)
            {
            }
        }

        void UpdateValues(SignatureData data)
        {
            TitleLabel.Text = Entry.Label;
            NameLabel.Text = data.Name;

            AddSignatureLabel.Text = Entry.ButtonText;
            // The prompt and the signature image are mutually exclusive. HasSignature true shows
            // only the image, and false shows only the prompt.
            AddSignatureLayout.Visibility = !Entry.HasSignature ? ViewStates.Visible : ViewStates.Gone;
            SignatureImage.Visibility = Entry.HasSignature ? ViewStates.Visible : ViewStates.Gone;
            // Invisible rather than Gone keeps the asterisk's space, so the header layout does not
            // shift between required and optional entries.
            AsteriskImage.Visibility = Entry.IsRequired ? ViewStates.Visible : ViewStates.Invisible;
            // Blank or whitespace names collapse the name label entirely.
            NameLabel.Visibility = string.IsNullOrWhiteSpace(data.Name) ? ViewStates.Gone : ViewStates.Visible;

            // Image Signature
            var imagePath = Entry.HasNewSignature ? data.Data.EditedImagePathTemp : data.RemoteFile;
            // The image comes from the edited temporary path while a new signature is pending, and
            // from the remote file otherwise. When the chosen path is blank, no image is loaded
            // and whatever bitmap was shown before stays.
            if (!string.IsNullOrWhiteSpace(imagePath))
            {
                // The photo-entry height dimension is read in pixels and passed to the cache
                // loader as the target height.
                var height = (int)Resources.GetDimension(Resource.Dimension.form_photo_entry_height);
                ImageViewUtilities.SetImageBitmapFromDataCache(SignatureImage, imagePath, height);
            }

            DisclosureArrow.Visibility = Entry.CanNavigate ? ViewStates.Visible : ViewStates.Gone;
        }

        void OnClick(object sender, EventArgs eventArgs)
        {
            Entry.OnClicked();
        }

        void AddSignatureOnClick(object sender, EventArgs eventArgs)
        {
            Entry.OnSignatureImageClicked();
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
            Click -= OnClick;
            AddSignatureLayout.Click -= AddSignatureOnClick;
            SignatureImage.Click -= AddSignatureOnClick;

            // Images are released last, after all handlers are detached, because the image view is
            // disposed along with its drawable.
            DisposeImages();
        }

        private void DisposeImages()
        {
            // cleanup/dispose of image
            try
            {
                // free up resources
                var drawable = SignatureImage.Drawable;
                // The bitmap is cleared before the drawable is disposed, so the view no longer
                // points at a disposed drawable. SignatureImage itself is disposed afterwards and
                // cannot be used again by this instance.
                SignatureImage.SetImageBitmap(null);
                drawable?.Dispose();
                SignatureImage?.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
