/*
 * Shows a PhotoFormEntry in one of two ways, depending on whether the model holds any documents: a
 * pair of add buttons (camera and picker) or a horizontal strip of PhotoView thumbnails. init only
 * inflates the layout. SetEntry looks up the views and wires the buttons and the strip to the
 * entry's AddFromCamera and AddImage actions; UpdateValues relies on those lookups. Each value
 * change rebuilds the strip from scratch, and the old thumbnails' images are released first. Taps
 * pass through one shared ItemClickManager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.Activities;
using Common.Droid.Controls.ArGallery;
using Common.Droid.Fragments;
using Common.Droid.Utilities;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;
using Rg.Plugins.Popup.Extensions;
using Orientation = Android.Widget.Orientation;

namespace Common.Droid.Controls.FormEntries
{
	public class PhotoFormEntry_Android : RelativeLayout, IFormViewEntry
	{
		private PhotoFormEntry Entry;
		private LinearLayout photoMainContainer;
		private LinearLayout photoContainer;
		private LinearLayout addContainer;
		private ImageView asteriskImage;
		private ImageView quickAddIcon;
		private HorizontalScrollView photoContainerScrollView;

		private readonly ItemClickManager ClickManager = new ItemClickManager();

		public PhotoFormEntry_Android(Context context) : base(context)
		{
			init();
		}

		public PhotoFormEntry_Android(Context context, PhotoFormEntry entry) : base(context)
		{
			init();
			SetEntry(entry);
		}

		public PhotoFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init();
		}

		public PhotoFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			init();
		}

		private void init()
		{
			Inflate(Context, Resource.Layout.form_entry_photo, this);
		}

		public void SetEntry(PhotoFormEntry entry)
		{
			Entry = entry;
			Entry.ValueChanged += Entry_ValueChanged;
			Entry.IsRequiredChanged += Entry_IsRequiredChanged;
			asteriskImage = FindViewById<ImageView>(Resource.Id.asteriskImage);
			quickAddIcon = FindViewById<ImageView>(Resource.Id.quickAddIcon);
			var addImageCameraButton = FindViewById<LinearLayout>(Resource.Id.addFromCameraButton);
			var addImageButton = FindViewById<LinearLayout>(Resource.Id.addImageButton);
			SetupPhotoButton(addImageCameraButton, Entry.Label, Resource.Drawable.Camera, () => { Entry.AddFromCamera?.Invoke(); });
			// The camera button calls AddFromCamera, the picker button calls AddImage with false,
			// and a tap on the photo strip calls AddImage with true.
			SetupPhotoButton(addImageButton, Entry.SecondaryLabel, ResourceManager.GetDrawableByName(entry.SecondaryIcon), () => { Entry.AddImage?.Invoke(false); });
			addContainer = FindViewById<LinearLayout>(Resource.Id.addButtonContainer);
			photoMainContainer = FindViewById<LinearLayout>(Resource.Id.photoMainContainer);
			photoContainer = FindViewById<LinearLayout>(Resource.Id.photoContainer);
			photoContainerScrollView = FindViewById<HorizontalScrollView>(Resource.Id.photoContainerScrollView);
			photoMainContainer.Click += (s3, a3) =>
			{
				HandleClick(() =>
				{
					Entry.AddImage?.Invoke(true);
				});
			};
			UpdateValues(Entry.Value);
		}

		private void Entry_IsRequiredChanged(object sender, bool e)
		{
			UpdateAsteriskImageVisibility(e);
		}

		private void Entry_ValueChanged(object sender, ObservableCollection<DocumentFile> values)
		{
			UpdateValues(values);
		}

		private void UpdateValues(ObservableCollection<DocumentFile> values)
		{
			// With at least one document, the add buttons are hidden and the strip is shown; with
			// none, it is the reverse.
			addContainer.Visibility = values.Any() ? ViewStates.Gone : ViewStates.Visible;
			photoMainContainer.Visibility = values.Any() ? ViewStates.Visible : ViewStates.Gone;

			quickAddIcon.Visibility = Entry.IsReadOnly ? ViewStates.Gone : ViewStates.Visible;
			UpdateAsteriskImageVisibility(Entry.IsRequired);

			// Old thumbnails are disposed and removed before the new ones are added, so the strip
			// never holds both sets.
			RemoveExistingImages();

			foreach (var value in values)
			{
				var photoView = new PhotoView(Context, Entry, value);
				photoContainer.AddView(photoView);
			}
		}

		public void DisposeFormEntryView()
		{
			Entry.ValueChanged -= Entry_ValueChanged;
			Entry.IsRequiredChanged -= Entry_IsRequiredChanged;
			RemoveExistingImages();
		}

		private void RemoveExistingImages()
		{
			// ChildCount is read once before the loop, and a null container counts as zero.
			var count = photoContainer?.ChildCount ?? 0;
			for (var i = 0; i < count; i++)
			{
				if (photoContainer.GetChildAt(i) is PhotoView photoView)
				{
					photoView.DisposeImages();
				}
			}

			photoContainer.RemoveAllViews();
			// A full garbage collection is forced only when there were thumbnails to remove.
			if (count > 0)
			{
				GC.Collect();
			}
		}

		private void SetupPhotoButton(LinearLayout buttonLayout, string label, int iconResId, Action onClicked)
		{
			var tileImageView = buttonLayout.FindViewById<ImageView>(Resource.Id.imageIcon);
			var textView = buttonLayout.FindViewById<TextView>(Resource.Id.textLabel);

			tileImageView.SetImageResource(iconResId);
			textView.Text = label;

			// Each button click goes through HandleClick, so the shared ClickManager can drop taps
			// that CanClick does not allow.
			buttonLayout.Click += (s1, a1) =>
			{
				HandleClick(onClicked);
			};
		}

		private void HandleClick(Action onClicked)
		{
			if (!ClickManager.CanClick())
			{
				return;
			}

			onClicked?.Invoke();
		}

		private void UpdateAsteriskImageVisibility(bool isRequired)
		{
			asteriskImage.Visibility = isRequired ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
