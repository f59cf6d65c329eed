/*
 * Runs a browser-based login. AuthenticateAsync opens the URL in a Custom Tab, or in the default
 * app if that throws, and returns a task. The task completes only when the activity later passes
 * the callback intent to HandleIntent. The pending TaskCompletionSource is static, so one login
 * waits at a time, and starting a new one cancels the previous one. OnResume calls HandleIntent
 * with no intent, which cancels a login that is still pending.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidX.Browser.CustomTabs;
using Common.DependencyServices;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.LoginAuthenticator_Android))]
namespace Common.Droid.DependencyServices
{
    public class LoginAuthenticator_Android : ILoginAuthenticator
    {
        static TaskCompletionSource<LoginAuthenticatorResult>? tcsResponse;
        public Task<LoginAuthenticatorResult> AuthenticateAsync(string url)
        {
            if (tcsResponse?.Task != null && !tcsResponse.Task.IsCompleted)
                tcsResponse.TrySetCanceled();

            // The new source replaces the static one, so later HandleIntent calls complete this
            // login only.
            tcsResponse = new TaskCompletionSource<LoginAuthenticatorResult>();

            try//try in browser
            {
                CustomTabsIntent intent = new CustomTabsIntent.Builder().SetShowTitle(true).Build();
                intent.Intent.AddFlags(ActivityFlags.ClearTop);
                intent.LaunchUrl(Platform.CurrentActivity, Android.Net.Uri.Parse(url));
            }
            catch//try in default app
            {
                try
                {
                    //fallback to open in normal app
                    Xamarin.Essentials.Launcher.OpenAsync(new Uri(url));
                }
                catch (Exception ex)
                {
                    tcsResponse?.TrySetException(ex);
                }
            }
         

            return tcsResponse?.Task;
        }

        public static bool HandleIntent(Intent? intent)
        {
            // Returns false when no login is pending, including before the first AuthenticateAsync
            // call.
            if (tcsResponse?.Task?.IsCompleted ?? true)
                return false;
                
            if(intent == null)
            {
                tcsResponse.TrySetCanceled();
                return false;
            }

            try
            {
                // A null Data or an unparsable URI throws here and faults the login task through
                // the catch below.
                var uri = new Uri(intent.Data.ToString());

                // A URI that LoginAuthenticator.IsValidCallbackUrl rejects faults the task instead
                // of completing it.
                if(!LoginAuthenticator.IsValidCallbackUrl(uri))
                {
                    tcsResponse.TrySetException(new InvalidOperationException("Invalid callback uri"));
                    return false;
                }

                tcsResponse?.TrySetResult(new LoginAuthenticatorResult(uri));
                return true;
            }
            catch(Exception ex)
            {
                tcsResponse.TrySetException(ex);
                return false;
            }
        }

        public static bool OnResume()
        {
            return HandleIntent(null);
        }
    }
}
