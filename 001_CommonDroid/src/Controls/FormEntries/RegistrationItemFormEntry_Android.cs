/*
 * Android view for one registration item in a form. It inflates a fixed layout, then on the first
 * UpdateValues builds at most one editor in the editor container: a list/date button, a text
 * field, a segmented control or a red-green counter, plus an optional quick-action button. User
 * edits are forwarded to the shared RegistrationItemFormEntry model, and the model's ValueChanged
 * event feeds back into UpdateValues to refresh the editor and the status icons. The
 * editorSetupDone flag makes every Setup method a no-op after the first pass, so the editor kind
 * is fixed by the first data seen. Init must run before SetEntry, and DisposeFormEntryView unhooks
 * the model and counter handlers.
 */
using System;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Util;
using Android.Graphics.Drawables;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Droid.Utilities;
using Common.Utilities;
using Common.Models;
using static Android.Views.View;
using Xamarin.Forms.Platform.Android;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Common.Presentation;
using Android.Text.Format;
using AlertButton = Common.DependencyServices.AlertButton;
using Android.Graphics;
using Android.Runtime;

namespace Common.Droid.Controls.FormEntries
{
	/// <summary>
	/// Implements IOnEditorActionListener so keyboard Done, Next or Enter on numeric fields commits
	/// the typed value.
	/// </summary>
	public class RegistrationItemFormEntry_Android : LinearLayout, TextView.IOnEditorActionListener, IFormViewEntry
	{
		RegistrationItemFormEntry Entry;
		/// <summary>
		/// Set true at the end of every UpdateValues; each Setup method returns early once it is
		/// true, so views are added to EditorContainer only once.
		/// </summary>
		bool editorSetupDone;
		TextView TitleLabel;
		EditorContainerLayout EditorContainer;
		ImageView AsteriskImage;
		ImageView PhotoImage;
        ImageView TaskImage;
        ImageView CommentImage;
        ImageView InfoImage;
		ImageView DisclosureImage;
		ImageView PhotoRequiredImage;
		ImageView DocumentImage;

		ImageButton IntegerAddButton;
		ImageButton IntegerSubtractButton;
		ImageButton QuickAddActionButton;

		EditText TextEditor;
		SegmentedControl SegmentedControlEditor;
		TextView ButtonEditor;
		RedGreenCounter_Android CounterEditor;

		LinearLayout AddSubtractButtonsContainer;

		/// <summary>
		/// Latched true when a text change alters the character count, and cleared after a commit
		/// from focus loss or an editor action, so that commit happens once per edit.
		/// </summary>
		bool IsEditingText;

		/// <summary>
		/// Model's minimum height in dp converted to pixels; shared minimum height of the list
		/// button, text field and segmented control, and the quick button's height.
		/// </summary>
		int QuickFieldHeight => ((int)RegistrationItemFormEntry.MinHeight).PixelsFromDp();
		int QuickFieldHorizontalPadding => 10.PixelsFromDp();
		int QuickFieldVerticalPadding => 5.PixelsFromDp();
		/// <summary>
		/// Interpreted as sp because every use passes ComplexUnitType.Sp.
		/// </summary>
		int QuickFieldTextSize => 14;

		/// <summary>
		/// Throttles Cell_Clicked through CanClick.
		/// </summary>
		readonly ItemClickManager ClickManager = new ItemClickManager();

        /// <summary>
        /// Used by the Xamarin runtime to wrap an existing Java object; Init still inflates and
        /// caches the child views.
        /// </summary>
        public RegistrationItemFormEntry_Android(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            this.Init();
        }

        public RegistrationItemFormEntry_Android(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Init();
        }

        public RegistrationItemFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.Init();
        }

        public RegistrationItemFormEntry_Android(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.Init();
        }

        public RegistrationItemFormEntry_Android(Context context) : base(context)
        {
            this.Init();
        }

        /// <summary>
        /// Constructor for code use: inflates the layout, then binds and renders the model.
        /// </summary>
        public RegistrationItemFormEntry_Android(Context context, RegistrationItemFormEntry entry) : base(context)
        {
            this.Init();
            this.SetEntry(entry);
        }

        /// <summary>
        /// Inflates the layout with this view as root and caches its children; SetEntry and
        /// UpdateValues dereference these fields, so this must run first.
        /// </summary>
        void Init()
        {
            Orientation = Orientation.Vertical;

            Inflate(Context, Resource.Layout.form_entry_registrationitem, this);

            TitleLabel = FindViewById<TextView>(Resource.Id.titleLabel);
            EditorContainer = FindViewById<EditorContainerLayout>(Resource.Id.editorContainer);
            AsteriskImage = FindViewById<ImageView>(Resource.Id.asteriskImage);
            PhotoImage = FindViewById<ImageView>(Resource.Id.photoImage);
            TaskImage = FindViewById<ImageView>(Resource.Id.taskImage);
            CommentImage = FindViewById<ImageView>(Resource.Id.commentImage);
            InfoImage = FindViewById<ImageView>(Resource.Id.infoImage);
            DisclosureImage = FindViewById<ImageView>(Resource.Id.disclosureIcon);
            PhotoRequiredImage = FindViewById<ImageView>(Resource.Id.photoRequiredImage);
			DocumentImage = FindViewById<ImageView>(Resource.Id.documentImage);
                  
            AddSubtractButtonsContainer = FindViewById<LinearLayout>(Resource.Id.addSubtractButtonsContainer);

            EditorContainer.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            EditorContainer.Clickable = true;
            EditorContainer.SetGravity(GravityFlags.Center);
            
			// One drawable is shared by the add and subtract buttons: a white rectangle with a
			// 19-unit radius scaled by Utils.GetDpSize() and a 3-pixel gray stroke.
			var integerButtonsDrawable = new GradientDrawable();
			integerButtonsDrawable.SetShape(ShapeType.Rectangle);
			integerButtonsDrawable.SetColor(CalbedexColors.White.ToAndroid());
			integerButtonsDrawable.SetCornerRadius(19 * Utils.GetDpSize());
			integerButtonsDrawable.SetStroke(3, CalbedexColors.GrayDim.ToAndroid());

            IntegerAddButton = FindViewById<ImageButton>(Resource.Id.integerAddButton);
            IntegerAddButton.Click += IntegerAddButton_Click;
            IntegerAddButton.SetBackground(integerButtonsDrawable);

            IntegerSubtractButton = FindViewById<ImageButton>(Resource.Id.integerSubtractButton);
            IntegerSubtractButton.Click += IntegerSubtractButton_Click;
			IntegerSubtractButton.SetBackground(integerButtonsDrawable);
        }

        /// <summary>
        /// Renders the model once before subscribing to ValueChanged, then wires the cell click;
        /// the background and read-only state are decided only here, not on later updates.
        /// </summary>
        public void SetEntry(RegistrationItemFormEntry entry)
        {
            Entry = entry;

            UpdateValues(Entry.Value);

            Entry.ValueChanged += Entry_ValueChanged;
            Click += Cell_Clicked;
            Clickable = true;

            // Navigable cells get the theme's selectableItemBackground ripple; other cells hide
            // the disclosure arrow and use plain white.
            if (Entry.Value.CanNavigate)
            {
                var outValue = new TypedValue();
                Context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                this.SetBackgroundResource(outValue.ResourceId);
            }
            else
            {
                DisclosureImage.Visibility = ViewStates.Gone;
                SetBackgroundColor(CalbedexColors.White.ToAndroid());
            }

            // Read-only blocks touches inside the editor container and dims the whole cell to 60%
            // opacity; the cell's own Click handler stays attached.
            if (Entry.IsReadOnly)
            {
                EditorContainer.CancelAllTouches = true;
                Alpha = 0.6f;
            }
        }

        /// <summary>
        /// Exceptions from a refresh are swallowed so they do not reach whatever raised
        /// ValueChanged.
        /// </summary>
        void Entry_ValueChanged(object sender, RegistrationItemData e)
        {
            try
            {
                UpdateValues(e);
            }
            catch 
            { }
        }

        /// <summary>
        /// ShowSegmentedControl wins over Type. The editor choice uses the data argument, while the
        /// icon flags below read Entry.Value.
        /// </summary>
        void UpdateValues(RegistrationItemData data)
        {
            if (data.ShowSegmentedControl)
            {
                SetupSegmentedControl();
                UpdateSegmentedControl();
            }
            else
            {
                switch (data.Type)
                {
                    case RegistrationItemData.ValueType.List:
                    case RegistrationItemData.ValueType.DateValue:
                    case RegistrationItemData.ValueType.TimeValue:
                        SetupListButton();
                        UpdateListButton();
                        break;

                    case RegistrationItemData.ValueType.Integer:
                    case RegistrationItemData.ValueType.Text:
                    case RegistrationItemData.ValueType.Double:
                        SetupText(data.Type, data.AddSubtractButtons);
                        UpdateText();
                        break;

                    case RegistrationItemData.ValueType.RedGreenCounter:
                        SetupCounter();
                        UpdateCounter();
                        break;

                    case RegistrationItemData.ValueType.Photos:
                        // Photo items show no editor at all, so the container is hidden.
                        EditorContainer.Visibility = ViewStates.Gone;
                        break;
                }
            }

            SetupQuickActionButton();

            // Invisible rather than Gone keeps the asterisk's space, so titles line up whether or
            // not an item is required.
            AsteriskImage.Visibility = Entry.IsRequired ? ViewStates.Visible : ViewStates.Invisible;
            PhotoImage.Visibility = Entry.Value.HasPhoto ? ViewStates.Visible : ViewStates.Gone;
            TaskImage.Visibility = Entry.Value.HasTask ? ViewStates.Visible : ViewStates.Gone;
            CommentImage.Visibility = Entry.Value.HasComment ? ViewStates.Visible : ViewStates.Gone;
            InfoImage.Visibility = Entry.Value.HasHelpTextOrDocument ? ViewStates.Visible : ViewStates.Gone;
            // The photo-required marker shows only while a photo is required and none is attached.
            PhotoRequiredImage.Visibility = (Entry.IsImageRequired && !Entry.Value.HasPhoto) ? ViewStates.Visible : ViewStates.Gone;
			DocumentImage.Visibility = Entry.Value.HasDocumentAttachment ? ViewStates.Visible : ViewStates.Gone;
            TitleLabel.Text = Entry.Label;

			editorSetupDone = true;

			// Example: a Text item labelled "Weight" gets the description "Text_Weight".
			if (EditorContainer != null)
				EditorContainer.ContentDescription = data.Type + "_" + Entry.Label;
        }

        /// <summary>
        /// A TextView acts as the button; weight 1 with zero width makes it fill the row's
        /// remaining width.
        /// </summary>
        void SetupListButton()
        {
            if (editorSetupDone)
                return;
            
            ButtonEditor = new TextView(Context);
            ButtonEditor.LayoutParameters = new LinearLayout.LayoutParams(0, LayoutParams.WrapContent)
            {
                Weight = 1
            };
            ButtonEditor.SetBackgroundResource(Resource.Drawable.registration_item_entry_quick_field_background);
            ButtonEditor.TextAlignment = TextAlignment.TextStart;
            ButtonEditor.Gravity = GravityFlags.CenterVertical;
            ButtonEditor.SetTextColor(RegistrationItemFormEntry.TextColor.ToAndroid());
            ButtonEditor.SetTextSize(ComplexUnitType.Sp, QuickFieldTextSize);
            ButtonEditor.SetPadding(QuickFieldHorizontalPadding, QuickFieldVerticalPadding, QuickFieldHorizontalPadding, QuickFieldVerticalPadding);
            ButtonEditor.SetMinHeight(QuickFieldHeight);

            ButtonEditor.Click += ButtonEditor_Click;
            UpdateListButtonIcon();

            EditorContainer.AddView(ButtonEditor);
        }

        /// <summary>
        /// Date and time items open the date picker here; List items leave the reaction to the
        /// model.
        /// </summary>
        private void ButtonEditor_Click(object sender, EventArgs e)
        {
            if (Entry.Value.Type == RegistrationItemData.ValueType.DateValue || Entry.Value.Type == RegistrationItemData.ValueType.TimeValue)
            {
                ShowDateDialog();
                return;
            }

            Entry.OnListButtonClicked();
        }

        /// <summary>
        /// A blank or whitespace value shows the localized "No value" in the outline color, and a
        /// real value shows in the text color.
        /// </summary>
        void UpdateListButton()
        {
            if (ButtonEditor == null)
                return;

            var hasSelectedValue = !string.IsNullOrWhiteSpace(Entry.Value.Value);
            ButtonEditor.Text = hasSelectedValue ? Entry.Value.Value : L.T("No value");
            ButtonEditor.SetTextColor(hasSelectedValue ? RegistrationItemFormEntry.TextColor.ToAndroid() : RegistrationItemFormEntry.OutlineColor.ToAndroid());

            UpdateListButtonIcon();
        }

        /// <summary>
        /// The icon name is resolved to a drawable resource and tinted, with a padding of 10 raw
        /// pixels; with no icon name any earlier icon is cleared.
        /// </summary>
        void UpdateListButtonIcon()
        {
            if (!string.IsNullOrEmpty(Entry.ListButtonLeftIcon))
            {
                var leftDrawable = AndroidX.Core.Content.ContextCompat.GetDrawable(Context, Entry.ListButtonLeftIcon.GetResourceIdFromImageSource());
                leftDrawable.SetTintColor(Entry.ListButtonLeftIconTint);
                ButtonEditor.SetCompoundDrawablesRelativeWithIntrinsicBounds(leftDrawable, null, null, null);
                ButtonEditor.CompoundDrawablePadding = 10;
            }
            else
            {
                ButtonEditor.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, null, null);
            }
        }

        /// <summary>
        /// Opens on the stored date or today. DatePickerDialog months are zero-based, so Month 3
        /// (March) is passed as 2.
        /// </summary>
        void ShowDateDialog()
        {
            var valueDate = Entry.Value.DateValue ?? DateTime.Now;
            var dialog = new DatePickerDialog(Context, DialogDateSet, valueDate.Year, valueDate.Month - 1, valueDate.Day);

            var minDate = Entry.GetMinimumDate?.Invoke();
            var maxDate = Entry.GetMaximumDate?.Invoke();

            // Bounds come from the model's callbacks, falling back to DateUtilities defaults, and
            // are converted to Unix milliseconds as DatePicker requires.
            dialog.DatePicker.MinDate = new DateTimeOffset(minDate ?? DateUtilities.MinimumDateTimeDefault).ToUnixTimeMilliseconds();
            dialog.DatePicker.MaxDate = new DateTimeOffset(maxDate ?? DateUtilities.MaximumDateTimeDefault).ToUnixTimeMilliseconds();

            // The neutral button clears the value through DialogClearDate, which calls
            // SetDate(null).
            dialog.SetButton3(L.T("No date"), DialogClearDate);
            dialog.Show();
        }

        /// <summary>
        /// 24-hour picker seeded from the stored value or the current time; its result goes to
        /// DialogTimeSet.
        /// </summary>
        void ShowTimeDialog()
        {
            var valueDate = Entry.Value.DateValue ?? DateTime.Now;

            var dialog = new TimePickerDialog(Context, DialogTimeSet, valueDate.Hour, valueDate.Minute, true);
            dialog.Show();
        }

        /// <summary>
        /// For time items, the picked day is written straight into DateValue, keeping the previous
        /// hour and minute or the current ones, without notifying the model. This interim value is
        /// what DialogTimeSet reads. Date-only items are committed at midnight.
        /// </summary>
        void DialogDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            if (Entry.Value.Type == RegistrationItemData.ValueType.TimeValue)
            {
                Entry.Value.DateValue = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, Entry.Value.DateValue?.Hour ?? DateTime.Now.Hour, Entry.Value.DateValue?.Minute ?? DateTime.Now.Minute, 0);
                ShowTimeDialog();
            }
            else
            {
                SetDate(new DateTime(e.Date.Year, e.Date.Month, e.Date.Day, 0, 0, 0));
            }
        }

        void DialogClearDate(object sender, EventArgs e)
        {
            SetDate(null);
        }

        /// <summary>
        /// Combines the day stored by DialogDateSet with the picked hour and minute, seconds zero.
        /// The DatePicker bounds only limit the day, so the full value is checked again here.
        /// Example: minimum 14:00 on the picked day and 09:30 chosen gives dateTooSmall, an "after"
        /// alert, and OK reopens the time picker with the interim day still stored.
        /// </summary>
        void DialogTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            var originalDate = Entry.Value.DateValue.Value;
            var date = new DateTime(originalDate.Year, originalDate.Month, originalDate.Day, e.HourOfDay, e.Minute, 0);
            var minDate = Entry.GetMinimumDate?.Invoke();
            var maxDate = Entry.GetMaximumDate?.Invoke();
            var dateTooSmall = minDate.HasValue && date < minDate.Value;
            var dateTooBig = maxDate.HasValue && date > maxDate.Value;

            if (dateTooSmall || dateTooBig)
            {
                var message = dateTooSmall ?
                    string.Format(L.T("The date must be after {0}"), DateUtilities.FormatDate(minDate, true)) :
                    string.Format(L.T("The date must be before {0}"), DateUtilities.FormatDate(maxDate, true));
	            
                Utils.DisplayAlert(message, null, new AlertButton(L.T("OK"), AlertButton.Type.OK, ShowTimeDialog));
            }
            else
            {
                SetDate(date);
            }
        }

        /// <summary>
        /// DateChanged runs while Entry.Value.DateValue still holds the previous or interim value,
        /// and only then is the new date stored. UpdateListButton shows Entry.Value.Value, not
        /// DateValue, so the label reflects what the model set during DateChanged.
        /// </summary>
        void SetDate(DateTime? date)
        {
            Entry.DateChanged(date);
            Entry.Value.DateValue = date;
            UpdateListButton();
        }

        /// <summary>
        /// Options come from ListOptions. Segment widths follow content except for RedGreen items,
        /// which get equal widths. The model control is wrapped by SegmentedControl_Android for
        /// display.
        /// </summary>
        void SetupSegmentedControl()
        {
            if (editorSetupDone)
                return;
            
            SegmentedControlEditor = new SegmentedControl
            {
                SelectedOptionID = Entry.Value.Value,
                Children = Entry.Value.ListOptions, 
                TintColor = RegistrationItemFormEntry.OutlineColor,
                ApportionsSegmentWidthsByContent = Entry.Value.Type != RegistrationItemData.ValueType.RedGreen,
                IsDeselectable = true
            };

            SegmentedControlEditor.ValueChanged += SegmentedControl_ValueChanged;
            var layout = new SegmentedControl_Android(Context, SegmentedControlEditor);
            layout.SetMinimumHeight(QuickFieldHeight);
            // LayoutParams here resolves to LinearLayout.LayoutParams, inherited from the base
            // class.
            layout.LayoutParameters = new LayoutParams(0, LayoutParams.MatchParent) { Weight = 1 };

            EditorContainer.AddView(layout);
        }

        /// <summary>
        /// Refreshes only the selection; the option list set at creation is never rebuilt.
        /// </summary>
        void UpdateSegmentedControl()
        {
            if (SegmentedControlEditor == null)
                return;

            SegmentedControlEditor.SelectedOptionID = Entry.Value.Value;
        }

        /// <summary>
        /// Forwards the selected id and its data to the model; the control is not reset here, and
        /// UpdateSegmentedControl re-applies the model's value when ValueChanged fires.
        /// </summary>
        void SegmentedControl_ValueChanged(object sender, EventArgs e)
        {
            var value = new SegmentedControlOption(SegmentedControlEditor.SelectedOptionID)
            {
                Data = SegmentedControlEditor.SelectedData
            };
			
            Entry.OnSegmentedControlValueChanged(value);
        }

        /// <summary>
        /// The counter takes the remaining width and the container's full height.
        /// </summary>
        void SetupCounter()
        {
            if (editorSetupDone)
                return;
            
            CounterEditor = new RedGreenCounter_Android(Context);
            CounterEditor.LayoutParameters = new LayoutParams(0, LayoutParams.MatchParent)
            {
                Weight = 1
            };

            CounterEditor.ValueChanged += CounterEditor_ValueChanged;
            EditorContainer.AddView(CounterEditor);
        }

        /// <summary>
        /// Copies the model's counter into the view.
        /// </summary>
        void UpdateCounter()
        {
            CounterEditor.CounterValue = Entry.Value.CounterValue;
        }

        /// <summary>
        /// Hands the model a new RedGreenCounterValue built from the view's counts, then reloads
        /// the view from Entry.Value.CounterValue. If the handler is null or leaves the model
        /// unchanged, the view shows the model's old counts again.
        /// </summary>
        void CounterEditor_ValueChanged(object sender, EventArgs args)
        {
            var value = new RedGreenCounterValue(CounterEditor.CounterValue.RedCountValue, CounterEditor.CounterValue.GreenCountValue);
            Entry.RedGreenCounterValueChanged?.Invoke(value);
            UpdateCounter();
        }

        /// <summary>
        /// Built only on the first pass and added after the editor. The button is 24 dp wide and
        /// QuickFieldHeight tall, with a transparent background and the icon tinted in the text
        /// color.
        /// </summary>
        void SetupQuickActionButton()
        {
            if (editorSetupDone)
                return;
            
            if (Entry.Value.ShowQuickActions)
            {
            	QuickAddActionButton = new ImageButton(Context);
            	QuickAddActionButton.LayoutParameters = new LayoutParams((24).PixelsFromDp(), QuickFieldHeight); // 24 is the width of the image.
                QuickAddActionButton.SetImageDrawable(ResourceManager.GetDrawable(this.Resources, "More.png"));
                QuickAddActionButton.SetBackgroundColor(Color.Transparent);
                QuickAddActionButton.SetMargins(16, 0, 0, 0);
                QuickAddActionButton.SetColorFilter(RegistrationItemFormEntry.TextColor.ToAndroid());
                QuickAddActionButton.Clickable = true;
                QuickAddActionButton.Click += QuickAddPhotoButton_Click;

                EditorContainer.AddView(QuickAddActionButton);
            }
        }

        /// <summary>
        /// Setting Text raises TextEditor_TextChanged, so the model gets an uncommitted echo of its
        /// own value and IsEditingText may latch. The cursor is then moved to the end, with 0 for
        /// null text.
        /// </summary>
        void UpdateText()
        {
            TextEditor.Text = Entry.Value.Value;
            TextEditor.SetSelection(TextEditor.Text?.Length ?? 0);
        }

        /// <summary>
        /// Builds the text field for Text, Integer or Double items. It is inserted at index 0,
        /// ahead of any children the layout already placed in the container.
        /// </summary>
        void SetupText(RegistrationItemData.ValueType type, bool addSubtractButtons)
        {
            if (editorSetupDone)
                return;
            
            TextEditor = new EditText(Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, LayoutParams.WrapContent)
                {
                    Weight = 1
                },
                Gravity = GravityFlags.CenterVertical | GravityFlags.Left,
                Hint = L.T("No value")
            };


            switch (type)
            {
                case RegistrationItemData.ValueType.Text:
                    // Multi-line with sentence capitalization, growing from 1 up to 30 lines
                    // without scrollbars.
                    TextEditor.SetRawInputType(InputTypes.TextFlagMultiLine | InputTypes.TextFlagCapSentences | InputTypes.ClassText);
					TextEditor.SetMaxLines(30);
					TextEditor.SetMinLines(1);
					TextEditor.HorizontalScrollBarEnabled = false;
					TextEditor.VerticalScrollBarEnabled = false;
                    break;
                
                case RegistrationItemData.ValueType.Integer:
                    // Signed integer keyboard. With add/subtract buttons, the layout's button
                    // column is shown and the field stretches to the row's height to match it.
                    TextEditor.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                    TextEditor.SetOnEditorActionListener(this);
                    if (addSubtractButtons)
                    {
                        AddSubtractButtonsContainer.Visibility = ViewStates.Visible;
                        TextEditor.LayoutParameters = new LinearLayout.LayoutParams(0, LayoutParams.MatchParent) { Weight = 1 };
                    }
                    break;

                case RegistrationItemData.ValueType.Double:
                    // The listener limits input to digits, minus and both separator characters, so
                    // either separator can be typed. Setting KeyListener also replaces the input
                    // type, so SetRawInputType must follow it to get the signed decimal keyboard.
                    TextEditor.KeyListener = DigitsKeyListener.GetInstance("0123456789-" + NumberUtilities.DecimalSeparator + NumberUtilities.InvalidDecimalSeperator);
                    TextEditor.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal);
                    TextEditor.SetOnEditorActionListener(this);
                    break;
            }

            TextEditor.SetPadding(QuickFieldHorizontalPadding, QuickFieldVerticalPadding, QuickFieldHorizontalPadding, QuickFieldVerticalPadding);
            TextEditor.SetMinHeight(QuickFieldHeight);
            TextEditor.SetTextSize(ComplexUnitType.Sp, QuickFieldTextSize);
            TextEditor.SetHintTextColor(RegistrationItemFormEntry.OutlineColor.ToAndroid());
            TextEditor.SetTextColor(RegistrationItemFormEntry.TextColor.ToAndroid());
            TextEditor.SetBackgroundResource(Resource.Drawable.registration_item_entry_quick_field_background);
            TextEditor.TextChanged += TextEditor_TextChanged;
            TextEditor.FocusChange += TextEditor_OnFocusChange;

            EditorContainer.AddView(TextEditor, 0);
        }

        /// <summary>
        /// Losing focus after a real edit sends one completed-text notification.
        /// </summary>
        void TextEditor_OnFocusChange(object sender, FocusChangeEventArgs e)
        {
            if (!e.HasFocus && IsEditingText)
            {
                TextChanged(true);
                IsEditingText = false;
            }
        }

        /// <summary>
        /// Every change is sent as uncommitted text. Example: typing one character has BeforeCount
        /// 0 and AfterCount 1, which latches IsEditingText; replacing "5" with "6" gives 1 and 1
        /// and leaves the flag as it was.
        /// </summary>
        void TextEditor_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            TextChanged(false);
            IsEditingText = IsEditingText || e.AfterCount != e.BeforeCount;
        }

        /// <summary>
        /// Done, Next, or a hardware Enter key-up (ImeNull with a key event) hides the keyboard and
        /// commits. Returning true consumes every action, so the default Next focus move does not
        /// happen.
        /// </summary>
        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            if (actionId == ImeAction.Done || 
                actionId == ImeAction.Next || 
                actionId == ImeAction.ImeNull && e?.KeyCode == Keycode.Enter && e?.Action == KeyEventActions.Up)
            {
                Utils.HideKeyboard(TextEditor);
                TextChanged(true);
                IsEditingText = false;
            }
            
            return true;
        }

        /// <summary>
        /// Wraps the current text and the completion flag for the model; false means still typing.
        /// </summary>
        void TextChanged(bool textIsCompleted = false)
        {
            Entry.OnTextChanged(new RegistrationItemTextData() { NewTextValue = TextEditor.Text, TextIsCompleted = textIsCompleted });
        }

        /// <summary>
        /// Repeated taps rejected by ClickManager are dropped before reaching the model.
        /// </summary>
        void Cell_Clicked(object sender, EventArgs eventArgs)
        {
            if (!ClickManager.CanClick())
                return;

            Entry.OnClicked();
        }

        /// <summary>
        /// The arithmetic is left to the model; the text field is not edited here.
        /// </summary>
        void IntegerAddButton_Click(object sender, EventArgs e)
        {
            Entry.AddSubtractIntegerValue(RegistrationItemData.IntegerOperation.Add);
        }

        void IntegerSubtractButton_Click(object sender, EventArgs e)
        {
            Entry.AddSubtractIntegerValue(RegistrationItemData.IntegerOperation.Subtract);
        }

        void QuickAddPhotoButton_Click(object sender, EventArgs e)
        {
            Entry.OnQuickAddActionClicked();
        }

        /// <summary>
        /// Detaches the model and counter subscriptions; click handlers on this view's own children
        /// stay attached.
        /// </summary>
        public void DisposeFormEntryView()
        {
            Entry.ValueChanged -= Entry_ValueChanged;
            
            if (CounterEditor != null)
                CounterEditor.ValueChanged -= CounterEditor_ValueChanged;
        }
    }
}
