/*
 * Shows a TaskAttachmentEntry as a row of task thumbnails, with an add prompt shown when the row
 * is empty. Init inflates the layout and wires the add container to the entry's AddTaskAttachment
 * action. SetEntry subscribes to ValueChanged and renders the initial collection. Every change
 * rebuilds all thumbnails through UpdateValues. Each thumbnail forwards its own task to the
 * entry's AttachmentClicked action. TaskThumbnailView draws a single bordered thumbnail with a
 * status icon and the task's identification text.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Java.Lang;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls.FormEntries
{
    public class TaskAttachmentEntry_Android : LinearLayout, IFormViewEntry
    {
        TaskAttachmentEntry Entry;

        TextView AddLabel;
        LinearLayout TaskContainer;
        LinearLayout AddContainer;

        public TaskAttachmentEntry_Android(Context context, TaskAttachmentEntry entry) :
            base(context)
        {
            Init();
            SetEntry(entry);
        }

        void Init()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.form_entry_taskattachment, this);
            AddLabel = FindViewById<TextView>(Resource.Id.buttonLabel);
            TaskContainer = FindViewById<LinearLayout>(Resource.Id.taskContainer);
            AddContainer = FindViewById<LinearLayout>(Resource.Id.addTaskContainer);
            // The add container is wired in Init, before any entry exists. Both null-conditionals
            // in AddTask_Tapped therefore make a tap with no entry or no action do nothing.
            AddContainer.Click += AddTask_Tapped;
        }

        public void SetEntry(TaskAttachmentEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += Entry_ValueChanged;
            AddLabel.Text = entry.Label;
            UpdateValues(entry.Value);
        }

        void Entry_ValueChanged(object sender, System.Collections.ObjectModel.ObservableCollection<TaskAttachmentData> e)
        {
            UpdateValues(e);
        }

        private void UpdateValues(System.Collections.ObjectModel.ObservableCollection<TaskAttachmentData> values)
        {
            // The add label and the task container swap visibility on whether the collection has
            // items. Two attachments, for example, hide the label and show a container holding two
            // thumbnails. An empty collection shows only the label.
            AddLabel.Visibility = values.Any() ? ViewStates.Gone : ViewStates.Visible;

            // All thumbnails are removed and recreated on every update, so the row always matches
            // the collection's current order and contents.
            TaskContainer.RemoveAllViews();

            TaskContainer.Visibility = !values.Any() ? ViewStates.Gone : ViewStates.Visible;

            foreach (var value in values)
            {
                var thumb = new TaskThumbnailView(Context, value);
                // The lambda reads Entry when the tap happens, and the thumbnail hands over its
                // own TaskAttachmentData.
                thumb.Tapped = task =>
                {
                    Entry.AttachmentClicked?.Invoke(task);
                };
                TaskContainer.AddView(thumb);
            }
        }

        void AddTask_Tapped(object sender, EventArgs e)
        {
            Entry?.AddTaskAttachment?.Invoke();
        }

        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
        }
    }

    /// <summary>
    /// A horizontal LinearLayout, which is the default orientation, holding a tinted status icon
    /// followed by the task's identification text inside a bordered background.
    /// </summary>
    public sealed class TaskThumbnailView : LinearLayout
    {
        public Action<TaskAttachmentData> Tapped;

        TaskAttachmentData Task;

        /// <summary>
        /// This overload builds a display-only thumbnail from a task number alone. It never
        /// subscribes to Click, so Tapped is not raised.
        /// </summary>
        public TaskThumbnailView(Context context, string taskNo) : base(context)
        {
            // IdentificationField == TaskNumber
            Init(new TaskAttachmentData() { IdentificationField = taskNo }, context);
        }

        public TaskThumbnailView(Context context, TaskAttachmentData task) : base(context)
        {
            Init(task, context);
            this.Clickable = true;
            this.Click += OnClick;
        }

        void Init(TaskAttachmentData task, Context context)
        {
            Task = task;
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
            {
                RightMargin = Common.Droid.Utilities.Utils.PixelsFromDp(8),
                Gravity = GravityFlags.CenterVertical,
            };

            // Mutate gives this thumbnail its own drawable state. The stroke set next therefore
            // does not change other views that use the same shape resource.
            Android.Graphics.Drawables.GradientDrawable d = Resources.GetDrawable(Resource.Drawable.shape).Mutate() as Android.Graphics.Drawables.GradientDrawable;
            // The border is 1 dp wide and takes its color from the task's StrokeColor.
            d.SetStroke(Common.Droid.Utilities.Utils.PixelsFromDp(1), task.StrokeColor.ToAndroid());
            this.SetBackgroundDrawable(d);

            var label = new TextView(context)
            {
            }
            ;
            label.SetTextSize(Android.Util.ComplexUnitType.Sp, 18f);
            label.SetTextColor(Common.Utilities.CalbedexColors.Black.ToAndroid());
            label.Text = task.IdentificationField;

            ImageView image = new ImageView(context);
            image.SetImageResource(Xamarin.Forms.Platform.Android.ResourceManager.GetDrawableByName("TaskAttachmentStatus.png"));
            // The status icon is tinted with the task's IconColor, so a single image resource
            // serves every status.
            image.SetColorFilter(task.IconColor.ToAndroid());
            // These maximum sizes and the padding are plain pixel values, not dp.
            image.SetMaxWidth(16);
            image.SetMaxHeight(16);
            image.SetScaleType(ImageView.ScaleType.FitCenter);
            image.SetPadding(0, 8, 8, 0);

            // The icon is added before the label, so it appears first in the horizontal row.
            this.AddView(image);
            this.AddView(label);
        }

        void OnClick(object sender, EventArgs eventArgs)
        {
            this.Tapped?.Invoke(Task);
        }
    }
}
