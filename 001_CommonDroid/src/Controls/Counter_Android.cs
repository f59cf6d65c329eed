/*
 * Builds a counter control from an inflated layout: a rounded add button with a white icon, a
 * minus icon button and a value label. It turns raw touch events into add and subtract callbacks
 * that the owner handles. The constructor first derives the normal and pressed colours, then
 * styles the views, then attaches touch handlers, and each step needs the one before it. Pressing
 * darkens a button and gives haptic feedback; lifting the finger restores the colour and fires the
 * callback. With long press enabled, holding the add button starts a timer that repeats the add
 * callback until the touch ends.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Android.Views;
using Android.Widget;
using Common.DependencyServices;
using Common.Droid.Utilities;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using Color = Android.Graphics.Color;
using RelativeLayout = Android.Widget.RelativeLayout;

namespace Common.Droid.Controls
{
    public sealed class Counter_Android : RelativeLayout
    {
        public LinearLayout AddCountButton { get; set; }

        public ImageView SubtractCountButton { get; set; }

        /// <summary>
        /// Set by the owner and invoked when the subtract button is released; the control itself
        /// never changes the text in ValueTextView.
        /// </summary>
        public Action OnSubtractButtonClick;

        public Action OnAddButtonClick;

        public TextView ValueTextView { get; set; }

        private Color AddButtonUntintedBackgroundColor;

        private Color AddButtonTintedBackgroundColor;

        /// <summary>
        /// Kept so the touch handlers can recolour the add button's background in place on press
        /// and release.
        /// </summary>
        private GradientDrawable AddbuttonBackgroundDrawable;

        private Color SubtractButtonUntintedBackgroundColor;

        private Color SubtractButtonTintedBackgroundColor;

        /// <summary>
        /// True once the long-press timer has fired the add callback; on Up it suppresses the
        /// normal click so the release doesn't add one more.
        /// </summary>
        private bool LongPressing = false;

        /// <summary>
        /// Last touch action seen on the add button; the long-press timer polls it to learn when
        /// the finger lifts or the gesture is cancelled.
        /// </summary>
        private MotionEventActions CurrentTouchState;

        /// <summary>
        /// Timer ticks since the current long press began; reset on each new press and when the
        /// timer stops.
        /// </summary>
        private int LongPressCounter = 0;

        /// <summary>
        /// Set while a long-press timer is running so a second Down can't start another timer.
        /// </summary>
        private bool LockButton = false;

        /// <summary>
        /// Ticks of 0.1 s before repeats begin, so the first automatic add comes after about half a
        /// second.
        /// </summary>
        private const int LongPressTimer = 5;

        private readonly bool AllowLongPress = false;

        public Counter_Android(Context context, Color buttonTintColor, int addCountDrawable, bool allowLongPress = false) : base(context)
        {
            AllowLongPress = allowLongPress;
            // Must run before SetupUI, which reads the untinted add colour for the background
            // drawable.
            GenerateButtonColors(buttonTintColor);
            SetupUI(addCountDrawable);
            // Runs last because it attaches to the buttons that SetupUI looks up.
            SetupTouchEvents();
        }

        
        private void SetupUI(int addCountDrawable) {
            Inflate(Context, Resource.Layout.Counter, this);

            AddCountButton = FindViewById<LinearLayout>(Resource.Id.addCountButton);
            SubtractCountButton = FindViewById<ImageView>(Resource.Id.subtractCountButton);
            ValueTextView = FindViewById<TextView>(Resource.Id.counterDisplayValue);

            ImageView addCountImageView = FindViewById<ImageView>(Resource.Id.addCountImage);
            var addCountDrawableObject = ContextCompat.GetDrawable(Context, addCountDrawable);
            // The icon is tinted white to stand out on the coloured add background.
            addCountDrawableObject.SetTintColor(CalbedexColors.White);
            if (addCountImageView != null)
            {
                addCountImageView.SetImageDrawable(addCountDrawableObject);
            }

            GradientDrawable backgroundDrawable = new GradientDrawable();
            backgroundDrawable.SetShape(ShapeType.Rectangle);
            backgroundDrawable.SetColor((int)AddButtonUntintedBackgroundColor);
            // Corner radius is 19 scaled by Utils.GetDpSize().
            backgroundDrawable.SetCornerRadius(19 * Utils.GetDpSize());
            AddCountButton.SetBackground(backgroundDrawable);
            StyleValueTextView();
            AddbuttonBackgroundDrawable = backgroundDrawable;

            SubtractCountButton.SetImageResource(Resource.Drawable.MinusSelected);
            SubtractCountButton.Drawable?.SetTintColor(SubtractButtonUntintedBackgroundColor.ToColor());
        }

        private void StyleValueTextView() {
            double width = Xamarin.Forms.Device.Info.PixelScreenSize.Width;
            int pixels = ((width < 1080) ? 25 : 50);
            int minDpCounterValue = ((width < 1080) ? 80 : 90);
            // On a screen narrower than 1080 px, pixels is 25 and the minimum is 80, so if
            // Utils.GetDpSize() returns 3 the right padding is (int)(12.5 * 3) = 37 and the
            // minimum width is 33 + (int)(40 * 3) = 153.
            int paddingSize = (int)(pixels / 2f * Utils.GetDpSize());
            int minCounterValueInPx = (int)(minDpCounterValue / 2f * Utils.GetDpSize());
            ValueTextView.SetPadding(ValueTextView.PaddingTop, ValueTextView.PaddingTop, paddingSize, ValueTextView.PaddingTop);
            ValueTextView.SetMinWidth(33 + minCounterValueInPx);
        }

        private void GenerateButtonColors(Color buttonTintColor) {
            this.AddButtonUntintedBackgroundColor = buttonTintColor;
            // The pressed colour keeps the hue with luminosity scaled by 0.8, for example 0.5
            // becomes 0.4, so it reads as a darker shade of the same colour.
            AddButtonTintedBackgroundColor = AddButtonUntintedBackgroundColor.ToColor().WithLuminosity(AddButtonUntintedBackgroundColor.ToColor().Luminosity * .8).ToAndroid();
            SubtractButtonUntintedBackgroundColor = CalbedexColors.GrayLight.ToAndroid();
            SubtractButtonTintedBackgroundColor = SubtractButtonUntintedBackgroundColor.ToColor().WithLuminosity(SubtractButtonUntintedBackgroundColor.ToColor().Luminosity * .8).ToAndroid();
        }

        private void SetupTouchEvents() {
            AddCountButton.Touch += AddCountButtonOnTouch;
            SubtractCountButton.Touch += SubtractCountButtonOnTouch;
        }

        private void AddCountButtonOnTouch(object sender, View.TouchEventArgs e)
        {
            // A null event falls back to the enum's zero value, Down, so a running long-press
            // timer keeps ticking.
            CurrentTouchState = e.Event?.Action ?? default(MotionEventActions);
            switch (e.Event?.Action)
            {
                case MotionEventActions.Down:
                    AddbuttonBackgroundDrawable.SetColor((int)AddButtonTintedBackgroundColor);
                    AppUtils.PerformHapticFeedback(HapticFeedbackLevel.Light);

                    // Only one timer runs at a time: LockButton stays set until the timer sees Up
                    // or Cancel.
                    if (AllowLongPress && !LongPressing && !LockButton)
                    {
                        LongPressBehavior();
                    }
                    break;
                case MotionEventActions.Up:
                    // After a repeating long press the release adds nothing; a short press, or a
                    // counter without long press, adds one on release.
                    if(!AllowLongPress || !LongPressing){
                        OnAddButtonClick?.Invoke();
                    }
                    AddbuttonBackgroundDrawable.SetColor((int)AddButtonUntintedBackgroundColor);
                    break;
                case MotionEventActions.Cancel:
                    AddbuttonBackgroundDrawable.SetColor((int)AddButtonUntintedBackgroundColor);
                    break;
            }
        }

        private void LongPressBehavior() {
            LockButton = true;
            LongPressCounter = 0;
            // The callback runs about every 0.1 s, and returning true keeps the timer alive while
            // false stops it. A hold of about one second ticks ten times, calling the add callback
            // on ticks 5 to 10, and the release then adds nothing.
            Device.StartTimer(TimeSpan.FromSeconds(.1), () =>
            {
                // Clears all long-press state so the next Down can start a fresh timer.
                if (CurrentTouchState == MotionEventActions.Cancel || CurrentTouchState == MotionEventActions.Up)
                {
                    LockButton = false;
                    LongPressing = false;
                    LongPressCounter = 0;
                    return false;
                }
                LongPressCounter++;
                if (LongPressCounter >= LongPressTimer){
                    OnAddButtonClick?.Invoke();
                    LongPressing = true;
                }
                return true;
            });
        }

        private void SubtractCountButtonOnTouch(object sender, View.TouchEventArgs e)
        {
            // The subtract button has no long-press repeat and fires once per release.
            switch (e.Event?.Action)
            {
                case MotionEventActions.Down:
                    SubtractCountButton.Drawable?.SetTintColor(SubtractButtonTintedBackgroundColor.ToColor());
                    AppUtils.PerformHapticFeedback(HapticFeedbackLevel.Light);
                    break;
                case MotionEventActions.Up:
                    OnSubtractButtonClick?.Invoke();
                    SubtractCountButton.Drawable?.SetTintColor(SubtractButtonUntintedBackgroundColor.ToColor());
                    break;
                case MotionEventActions.Cancel:
                    SubtractCountButton.Drawable?.SetTintColor(SubtractButtonUntintedBackgroundColor.ToColor());
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handlers added in SetupTouchEvents so the buttons stop calling into
                // this control once it is disposed.
                AddCountButton.Touch -= AddCountButtonOnTouch;
                SubtractCountButton.Touch -= SubtractCountButtonOnTouch;
            }

            base.Dispose(disposing);
        }
    }
}
