/*
 * NumberPicker that lists a fixed number of time steps and shows each one as an hour or minute
 * duration through TimeFormatter. The constructors set nothing up. SetTimeScale must be called to
 * store the scale and step count and run initView. initView sets the range, blocks focus on the
 * inner text field, and uses reflection on NumberPicker's private fields to clear its input
 * filters and recolor its selection divider. Reflection errors are printed and otherwise ignored,
 * so the picker still works with its default styling.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.Controls
{
    public class TimeDurationPicker : NumberPicker
    {
        /// <summary>
        /// Number of selectable positions. The picker shows indices 0 to Steps - 1, so Steps should
        /// be at least 1, and it must be nonzero for minute formatting.
        /// </summary>
        public int Steps { get; set; }
        TimeScaleEnum TimeScale;
        int TEXT_COLOR = (int)CalbedexColors.Black.ToAndroid();
        int BACKGROUND_COLOR = (int)CalbedexColors.White.ToAndroid();
        int SEPARATOR_COLOR = (int)Android.Graphics.Color.Transparent;
        private const int MIN_VALUE = 1;
        private const int MAX_VALUE = 10;
        private const int DEFAULT_VALUE = 1;
        private const float TEXT_SIZE = 20;

        private int mTextColor;
        private float mTextSize;

        private bool mEnableFocusability;

        public TimeDurationPicker(Context context) : base(context)
        {
        }

        public TimeDurationPicker(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {

        }

        public void SetTimeScale(TimeScaleEnum scale, int steps)
        {
            TimeScale = scale;
            Steps = steps;
            initView();
        }

        void initView()
        {
            // The formatter copies the scale and steps at this point, so a later change to Steps
            // needs another SetTimeScale call.
            SetFormatter(new TimeFormatter(TimeScale, Steps));
            MinValue = 0;
            MaxValue = (Steps - 1);
            Value = 0;
            // Set after MinValue and MaxValue because NumberPicker recomputes wrapping whenever
            // the range changes.
            WrapSelectorWheel = false;
            SetFocusability(false);
            SetSeparatorColor();

            try
            {
                // Looks up the private input field by name; where it does not exist,
                // NoSuchFieldException is caught and the filters stay in place.
                var noField = Java.Lang.Class.FromType(typeof(NumberPicker)).GetDeclaredField("mInputText");

                noField.Accessible = true;
                var noEditText = (EditText)noField.Get(this);
                // An empty array removes every filter the picker installed on its input text.
                noEditText.SetFilters(new IInputFilter[] { });
            }
            catch (Java.Lang.IllegalAccessException ex)
            {
                ex.PrintStackTrace();
            }
            catch (Java.Lang.IllegalArgumentException ex)
            {
                ex.PrintStackTrace();
            }
            catch (Java.Lang.NoSuchFieldException ex)
            {
                ex.PrintStackTrace();
            }
        }

        public void SetSeparatorColor()
        {
            // Scans the declared fields for the divider drawable; if no field is named
            // mSelectionDivider, the loop ends and nothing changes.
            Java.Lang.Reflect.Field[] pickerFields = Java.Lang.Class.FromType(typeof(NumberPicker)).GetDeclaredFields();
            foreach (Java.Lang.Reflect.Field pf in pickerFields)
            {
                if (pf.Name == "mSelectionDivider")
                {
                    pf.Accessible = true;
                    try
                    {
                        // Replaces the divider with a solid drawable in the app's primary color.
                        pf.Set(this, new Android.Graphics.Drawables.ColorDrawable(Resources.GetColor(Resource.Color.primary)));
                    }
                    catch (Java.Lang.IllegalAccessException ex)
                    {
                        ex.PrintStackTrace();
                    }
                    catch (Java.Lang.IllegalArgumentException ex)
                    {
                        ex.PrintStackTrace();
                    }
                    break;
                }
            }

        }

        public void setTextColor(int textColor)
        {
            mTextColor = textColor;
            updateTextAttributes();
        }

        public void setTextSize(float textSize)
        {
            mTextSize = textSize;
            updateTextAttributes();
        }

        private void updateTextAttributes()
        {
            // Stops at the first EditText child once the reflection succeeds; a reflection error
            // moves on to the next child.
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                if (child is EditText)
                {
                    try
                    {
                        var selectorWheelPaintField = Java.Lang.Class.FromType(typeof(NumberPicker)).GetDeclaredField("mSelectorWheelPaint");

                        selectorWheelPaintField.Accessible = true;
                        this.Invalidate();
                    }
                    catch (Java.Lang.IllegalAccessException ex)
                    {
                        ex.PrintStackTrace();
                        continue;
                    }
                    catch (Java.Lang.IllegalArgumentException ex)
                    {
                        ex.PrintStackTrace();
                        continue;
                    }
                    catch (Java.Lang.NoSuchFieldException ex)
                    {
                        ex.PrintStackTrace();
                        continue;
                    }
                    break;
                }
            }
        }

        private void SetFocusability(bool isFocusable)
        {
            mEnableFocusability = isFocusable;
            // Blocking descendants keeps the inner EditText from taking focus, so its text cannot
            // be focused for typing.
            DescendantFocusability = isFocusable
                    ? DescendantFocusability.AfterDescendants
                    : DescendantFocusability.BlockDescendants;
        }


        private float pixelsToSp(Context context, float px)
        {
            // Divides by the scaled density; for example, 40 px at a scaled density of 2 is 20 sp.
            return px / context.Resources.DisplayMetrics.ScaledDensity;
        }

        private float spToPixels(Context context, float sp)
        {
            // The inverse of pixelsToSp: 20 sp at a scaled density of 2 is 40 px.
            return sp * context.Resources.DisplayMetrics.ScaledDensity;
        }

    }
}
