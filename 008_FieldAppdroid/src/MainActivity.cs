/*
 * Registers the app's launcher activity with the Android links and shares that open it, then hands
 * all startup work to the inherited base activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Field.Droid;

namespace FieldApp.Droid
{
    // SingleTask keeps one instance, so a link or share that arrives while the app runs goes to
    // the existing activity instead of starting a second one. Listing orientation and screen size
    // means rotation does not recreate it. The filters accept two custom schemes, auto-verified
    // https links on one host under six path prefixes, and sends of application, image, video or
    // audio content.
    [Activity(Label = "Calbedex", Icon = "@drawable/ic_launcher", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(
       new[] { global::Android.Content.Intent.ActionView },
        DataScheme = "calbedex",
        Categories = new[] { global::Android.Content.Intent.CategoryBrowsable, global::Android.Content.Intent.CategoryDefault })]
    [IntentFilter(
        new[] { global::Android.Content.Intent.ActionView },
        DataScheme = "https",
        Categories = new[] { global::Android.Content.Intent.CategoryBrowsable, global::Android.Content.Intent.CategoryDefault },
        DataHosts = new[] { "field.calbedex.com" },
        DataPathPrefixes = new[] { "/service//Links/ChecklistRedirection.aspx", "/service//Links/TaskRedirection.aspx", "/service//Links/SoldUnitRedirection.aspx", "/service//Links/ActivityRedirection.aspx", "/service//Links/FileRedirection.aspx", "/service/Redirection.aspx" },
        AutoVerify = true)]
    [IntentFilter(
       new[] { global::Android.Content.Intent.ActionView },
        DataScheme = "daluxfieldnotification",
        Categories = new[] { global::Android.Content.Intent.CategoryBrowsable, global::Android.Content.Intent.CategoryDefault })]

    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault },
    DataMimeTypes = new[] { "application/*", "image/*", "video/*", "audio/*" })]
    public class MainActivity : FieldMainActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            var LicenseKey = "YOUR-SYNCFUSION-LICENSE-KEY";
            // This override never calls base.OnCreate itself; the bundle and key go to InCreate,
            // with false as its third argument.
            InCreate(bundle, LicenseKey, false);
        }

     }
}
