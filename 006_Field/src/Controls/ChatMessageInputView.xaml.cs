/*
 * Implements a chat message input bar that exposes bindable properties and mirrors them into its
 * child controls: an editor, a status bar, toggle buttons and a send button. Most data flows one
 * way, from a property change through OnPropertyChanged into a child control, but the editor text
 * also flows back, because TextChanged writes TextToSend. Taps are turned either into public
 * events for the hosting page or into flips of the two-way roadblock flags, which then repaint the
 * button tints. The constructor subscribes handlers that Dispose must later detach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Field.Service;
using MR.Gestures;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatMessageInputView : ChatMessageInputFrame
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way, so text typed into the editor reaches the
        /// bound source. The private CLR setter limits code writes, but bindings still go through
        /// SetValue.
        /// </summary>
        public static readonly BindableProperty TextToSendProperty = BindableProperty.Create(nameof(TextToSend), typeof(string), typeof(ChatMessageInputView), string.Empty, BindingMode.TwoWay);
        public string TextToSend
        {
            get => (string)GetValue(TextToSendProperty);
            private set => SetValue(TextToSendProperty, value);
        }

        public static readonly BindableProperty EditorPlaceholderProperty = BindableProperty.Create(nameof(EditorPlaceholder), typeof(string), typeof(ChatMessageInputView));
        public string EditorPlaceholder
        {
            get => (string)GetValue(EditorPlaceholderProperty);
            private set => SetValue(EditorPlaceholderProperty, value);
        }

        public static readonly BindableProperty RecipientTextProperty = BindableProperty.Create(nameof(RecipientText), typeof(string), typeof(ChatMessageInputView));
        public string RecipientText
        {
            get => (string)GetValue(RecipientTextProperty);
            private set => SetValue(RecipientTextProperty, value);
        }

        public static readonly BindableProperty StatusBarMessageProperty = BindableProperty.Create(nameof(StatusBarMessage), typeof(string), typeof(ChatMessageInputView));
        public string StatusBarMessage
        {
            get => (string)GetValue(StatusBarMessageProperty);
            private set => SetValue(StatusBarMessageProperty, value);
        }

        public static readonly BindableProperty StatusBarBackgroundColorProperty = BindableProperty.Create(nameof(StatusBarBackgroundColor), typeof(Color), typeof(ChatMessageInputView));
        public Color StatusBarBackgroundColor
        {
            get => (Color)GetValue(StatusBarBackgroundColorProperty);
            private set => SetValue(StatusBarBackgroundColorProperty, value);
        }

        /// <summary>
        /// Binds two-way, so each tap that flips this flag is pushed back to the bound source, and
        /// OnPropertyChanged then recolors the button.
        /// </summary>
        public static readonly BindableProperty RoadblockButtonSelectedProperty = BindableProperty.Create(nameof(RoadblockButtonSelected), typeof(bool), typeof(ChatMessageInputView), false, BindingMode.TwoWay);
        public bool RoadblockButtonSelected
        {
            get => (bool)GetValue(RoadblockButtonSelectedProperty);
            set => SetValue(RoadblockButtonSelectedProperty, value);
        }

        public static readonly BindableProperty CloseRoadblockButtonSelectedProperty = BindableProperty.Create(nameof(CloseRoadblockButtonSelected), typeof(bool), typeof(ChatMessageInputView), false, BindingMode.TwoWay);
        public bool CloseRoadblockButtonSelected
        {
            get => (bool)GetValue(CloseRoadblockButtonSelectedProperty);
            set => SetValue(CloseRoadblockButtonSelectedProperty, value);
        }

        /// <summary>
        /// The list starts as null. Changes only become visible to bindings when a different list
        /// instance is assigned, which is why the delete handler copies the list.
        /// </summary>
        public static readonly BindableProperty AttachmentsProperty = BindableProperty.Create(nameof(Attachments), typeof(List<APP_ActivityFile>), typeof(ChatMessageInputView), null, BindingMode.TwoWay);
        public List<APP_ActivityFile> Attachments
        {
            get => (List<APP_ActivityFile>)GetValue(AttachmentsProperty);
            private set
            {
                SetValue(AttachmentsProperty, value);
                // Raises a second change notification named Attachments, in addition to the one
                // SetValue raises when the reference changes.
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty IsUpdatingRoadblockProperty = BindableProperty.Create(nameof(IsUpdatingRoadblock), typeof(bool), typeof(ChatMessageInputView));
        public bool IsUpdatingRoadblock
        {
            get => (bool)GetValue(IsUpdatingRoadblockProperty);
            private set => SetValue(IsUpdatingRoadblockProperty, value);
        }

        /// <summary>
        /// Defaults to true, so the send button starts enabled until a binding says otherwise.
        /// </summary>
        public static readonly BindableProperty SendButtonEnabledProperty = BindableProperty.Create(nameof(SendButtonEnabled), typeof(bool), typeof(ChatMessageInputView), true);
        public bool SendButtonEnabled
        {
            get => (bool)GetValue(SendButtonEnabledProperty);
            private set => SetValue(SendButtonEnabledProperty, value);
        }

        public event EventHandler SendButtonClicked;
        public event EventHandler RecipientClicked;
        public event EventHandler AttachmentButtonClicked;
        public event EventHandler CameraButtonClicked;

        public ChatMessageInputView()
        {
            InitializeComponent();
            SendButton.Clicked += SendButton_Clicked;
            RecipientStackLayout.Tapped += RecipientStackLayout_Tapped;
            RoadblockButton.Clicked += RoadblockButton_ButtonClicked;
            CloseRoadblockButton.Clicked += RoadblockUpdateButton_ButtonClicked;
            AttachmentButton.Clicked += AttachmentButton_ButtonClicked;
            CameraButton.Clicked += CameraButton_ButtonClicked;
            ChatEditor.TextChanged += ChatEditor_TextChanged;
            
            // Default property values raise no change notification, so the initial tints and
            // visibility are applied here by hand. With IsUpdatingRoadblock at false, the
            // roadblock button shows and the close button is hidden.
            UpdateRoadBlockButtonToggled();
            UpdateCloseRoadBlockButtonToggled();
            UpdateIsUpdatingRoadblock();
        }

        public void UnfocusEditor()
        {
            ChatEditor?.Unfocus();
        }
        
        public void FocusOnEditor()
        {
            ChatEditor?.Focus();
        }

        /// <summary>
        /// Reverses every subscription made in the constructor, so it should run once the view is
        /// no longer used. The status bar is the only child disposed.
        /// </summary>
        public void Dispose()
        {
            SendButton.Clicked -= SendButton_Clicked;
            RecipientStackLayout.Tapped -= RecipientStackLayout_Tapped;
            RoadblockButton.Clicked -= RoadblockButton_ButtonClicked;
            CloseRoadblockButton.Clicked -= RoadblockUpdateButton_ButtonClicked;
            AttachmentButton.Clicked -= AttachmentButton_ButtonClicked;
            CameraButton.Clicked -= CameraButton_ButtonClicked;
            ChatEditor.TextChanged -= ChatEditor_TextChanged;
               
            StatusBar?.Dispose();
        }

        private void AttachmentView_Deleted(object sender, EventArgs e)
        {
            var attachmentView = (ActivityAttachmentView) sender;
            // Detaches from this view first, so a repeated Deleted from the same view is not
            // handled again.
            attachmentView.Deleted -= AttachmentView_Deleted;
            // Removes every entry that compares equal under == to the view's file, so duplicates
            // are removed together.
            Attachments.RemoveAll(activityFile => activityFile == attachmentView.ActivityFile);
            // Assigning a fresh copy changes the reference, which makes SetValue notify bindings.
            // The in-place removal alone would leave the stored reference unchanged and raise
            // nothing.
            Attachments = Attachments.ToList();
        }
        
        private void SendButton_Clicked(object sender, EventArgs e)
        {
            // Subscribers run before the editor loses focus, so they still see the keyboard state
            // at the moment of the tap.
            SendButtonClicked?.Invoke(this, e);
            UnfocusEditor();
        }

        private void ChatEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This write re-enters OnPropertyChanged, which sets ChatEditor.Text to the same
            // string. Because the value is unchanged, this does not loop back into TextChanged.
            TextToSend = e.NewTextValue;
        }

        private void RoadblockButton_ButtonClicked(object sender, EventArgs e)
        {
            // Flipping the flag triggers OnPropertyChanged, which repaints the tint: red when
            // selected, light gray otherwise.
            RoadblockButtonSelected = !RoadblockButtonSelected;
            HapticFeedback.Perform(HapticFeedbackType.Click);
        }

        private void RoadblockUpdateButton_ButtonClicked(object sender, EventArgs e)
        {
            CloseRoadblockButtonSelected = !CloseRoadblockButtonSelected;
            HapticFeedback.Perform(HapticFeedbackType.Click);
        }

        private void AttachmentButton_ButtonClicked(object sender, EventArgs e)
        {
            // Forwards the button as the sender. The send and recipient events pass this view
            // instead.
            AttachmentButtonClicked?.Invoke(sender, e);
        }

        private void CameraButton_ButtonClicked(object sender, EventArgs e)
        {
            CameraButtonClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// Converts a gesture tap on the recipient area into RecipientClicked, with the tap
        /// arguments passed through as plain EventArgs.
        /// </summary>
        private void RecipientStackLayout_Tapped(object sender, TapEventArgs e)
        {
            RecipientClicked?.Invoke(this, e);
        }

        private void UpdateRoadBlockButtonToggled()
        {
            RoadblockButton.SetTintColor(RoadblockButtonSelected ? Color.Red : CalbedexColors.GrayLight);
        }

        private void UpdateCloseRoadBlockButtonToggled()
        {
            CloseRoadblockButton.SetTintColor(CloseRoadblockButtonSelected ? CalbedexColors.CalbedexGreen : CalbedexColors.GrayLight);
        }

        /// <summary>
        /// The two roadblock buttons are mutually exclusive. While a roadblock is being updated
        /// only the close button shows; otherwise only the roadblock button shows.
        /// </summary>
        private void UpdateIsUpdatingRoadblock()
        {
            CloseRoadblockButton.IsVisible = IsUpdatingRoadblock;
            RoadblockButton.IsVisible = !IsUpdatingRoadblock;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The base call runs first so normal binding notifications go out before the child
            // controls are synced.
            base.OnPropertyChanged(propertyName);

            // Each listed property is pushed into its child control or triggers a refresh. Other
            // names, such as Attachments, RecipientText and SendButtonEnabled, get no extra work
            // here.
            switch (propertyName)
            {
                case nameof(TextToSend):
                    ChatEditor.Text = TextToSend;
                    break;
                case nameof(EditorPlaceholder):
                    ChatEditor.Placeholder = EditorPlaceholder;
                    break;
                case nameof(StatusBarMessage):
                    StatusBar.Message = StatusBarMessage;
                    break;
                case nameof(StatusBarBackgroundColor):
                    StatusBar.MessageBackgroundColor = StatusBarBackgroundColor;
                    break;
                case nameof(RoadblockButtonSelected):
                    UpdateRoadBlockButtonToggled();
                    break;
                case nameof(CloseRoadblockButtonSelected):
                    UpdateCloseRoadBlockButtonToggled();
                    break;
                case nameof(IsUpdatingRoadblock):
                    UpdateIsUpdatingRoadblock();
                    break;
            }
        }
    }
}
