/*
 * Shows a single-line text prompt on the current activity and reports the result through the
 * alert's OnClosed callback. The EditText starts with the alert's text and placeholder and can get
 * a length cap. It sits in a FrameLayout with equal left and right margins so it does not touch
 * the dialog edges. The primary button returns the entered text. The cancel button is a neutral
 * button and reports back only when FireCallbackOnCancel is set, and then without any text.
 */
using Common.Controls;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Android.Text;
using Android.Widget;
using Xamarin.Essentials;
using Java.Security;
using Javax.Security.Auth;
using Common.Droid.Utilities;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.AlertView_Android))]
namespace Common.Droid.DependencyServices
{
    public class AlertView_Android : IAlertView
    {
        public void DisplayTextAlert(TextAlert textAlert)
        {
            var currentActivity = Platform.CurrentActivity;
            int marginPixels = Utilities.Utils.PixelsFromDp(20);

            // Set up the input
            var edit = new EditText(currentActivity);
            edit.SetSingleLine();
            edit.SetText(textAlert.Text, TextView.BufferType.Normal);
            edit.Hint = textAlert.Placeholder;

            // This is a filter for the number of characters allowed in the text box
            if (textAlert.MaximumLength.HasValue)
            {
                InputFilterLengthFilter lengthFilter = new InputFilterLengthFilter(textAlert.MaximumLength.Value);
                // SetFilters replaces the whole filter list, so the length cap is the only filter
                // on the box.
                edit.SetFilters(new IInputFilter[] {lengthFilter});
            }
            
            FrameLayout container = new FrameLayout(currentActivity);
            // -1 and -2 are Android's MATCH_PARENT width and WRAP_CONTENT height.
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(-1,-2);
            layoutParams.LeftMargin = layoutParams.RightMargin = marginPixels;
    
            edit.LayoutParameters = layoutParams;
            container.AddView(edit);
            
            // Set up the buttons
            var builder = new AlertDialog.Builder(currentActivity, Resource.Style.AppCompatDialogStyle);
            builder.SetTitle(textAlert.Title);
            builder.SetView(container);
            builder.SetPositiveButton(textAlert.PrimaryButton, (senderAlert, args) =>
            {
                // edit.Text is read when the button is pressed, so it holds whatever the user
                // typed.
                textAlert.OnClosed(new TextAlertArgs() { Button = textAlert.PrimaryButton, Text = edit.Text });
            });
            builder.SetNeutralButton(textAlert.CancelButton, (senderAlert, args) =>
            {
                if (textAlert.FireCallbackOnCancel)
                    textAlert.OnClosed(new TextAlertArgs() { Button = textAlert.CancelButton });
            });

            builder.Show();

            // This puts the keyboard focus on the text box
            edit.RequestFocus();
        }
    }
}
