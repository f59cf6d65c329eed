/*
 * Places two counters side by side with equal width, red on the left and green on the right, and
 * keeps one combined red and green value for them. Every add or subtract builds a new value from
 * the current one and stores it, which updates both labels, then raises ValueChanged. Only the
 * green counter repeats adds on long press.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Droid.Utilities;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace Common.Droid.Controls
{
    public sealed class RedGreenCounter_Android : LinearLayout
    {
        public delegate void ValueChangedEventHandler(object sender, EventArgs e);
        
        public event ValueChangedEventHandler ValueChanged;

        private Counter_Android RedCounter;
        private Counter_Android GreenCounter;

        public RedGreenCounter_Android(Context context) : base(context)
        {
            GreenCounter = new Counter_Android(context, CalbedexColors.Green.ToAndroid(), Resource.Drawable.thumbs_up_white, true);
            RedCounter = new Counter_Android(context, CalbedexColors.Red.ToAndroid(), Resource.Drawable.thumbs_down_white);
            AddView(RedCounter, new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent) { Weight = 1 });
            AddView(GreenCounter, new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent) { Weight = 1 });
            
            SetupTouchEvent();
        }

        Models.RedGreenCounterValue _CounterValue;
        public Models.RedGreenCounterValue CounterValue
        {
            get
            {
                if (_CounterValue != null)
                {
                    return _CounterValue;
                }
                else
                {
                    // An unset value reads as zero for both counts; the fresh object is not
                    // stored.
                    return new Models.RedGreenCounterValue(0, 0);
                }
            }
            set
            {
                // Setting it directly updates the labels but doesn't raise ValueChanged, and null
                // shows 0 in both.
                _CounterValue = value;
                RedCounter.ValueTextView.Text = value?.RedCountValue.ToString() ?? "0";
                GreenCounter.ValueTextView.Text = value?.GreenCountValue.ToString() ?? "0";
            }
        }

        private void SetupTouchEvent() {
            // Each click reads CounterValue at that moment, so repeated long-press adds build on
            // each other: green 3 becomes 4, then 5.
            GreenCounter.OnAddButtonClick = () => UpdateCounterValue(new Models.RedGreenCounterValue(CounterValue.RedCountValue, CounterValue.GreenCountValue + 1));
            GreenCounter.OnSubtractButtonClick = () => UpdateCounterValue(new Models.RedGreenCounterValue(CounterValue.RedCountValue, CounterValue.GreenCountValue - 1));
            RedCounter.OnAddButtonClick = () => UpdateCounterValue(new Models.RedGreenCounterValue(CounterValue.RedCountValue + 1, CounterValue.GreenCountValue));
            RedCounter.OnSubtractButtonClick = () => UpdateCounterValue(new Models.RedGreenCounterValue(CounterValue.RedCountValue - 1, CounterValue.GreenCountValue));
        }

        private void UpdateCounterValue(Models.RedGreenCounterValue newValue) {
            CounterValue = newValue;
            // Raised only for changes made through the counters' buttons.
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
