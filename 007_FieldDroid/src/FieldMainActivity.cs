/*
 * Android entry activity that starts the Forms app and routes incoming intents to it. Startup sets
 * up logging and layouts, initialises Forms, the calendar and the gesture license, handles the
 * launching intent, then loads App for one of two products. Later intents go through the same
 * handler. That handler gives each intent to the login authenticator first. A file link is then
 * passed to the running app, or kept in App.PendingFileURL when no App exists yet. Pause and
 * resume are forwarded to ARPageBase, and resume also to the authenticator.
 */
using System;
using System.Net;
using Common.Droid.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using Common.Views;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Field.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Common.Droid.DependencyServices;
using Android.Content;
using MR.Gestures.Android;
using XamForms.Controls.Droid;

namespace Field.Droid
{
    public class FieldMainActivity : ExtentedFormsAppCompatActivity
    {
        /// <summary>
        /// mrgestureskey becomes the gesture license key, and freebim chooses Product.FreeBim over
        /// Product.Field.
        /// </summary>
        protected void InCreate(Bundle bundle, string mrgestureskey, bool freebim)
        {
            LogUtilities.SetupLogging();

            Utils.CommonInit(this, bundle);

            // Set before base.OnCreate, where the Forms AppCompat activity reads these layouts.
            ToolbarResource = Resource.Layout.toolbar;
            TabLayoutResource = Resource.Layout.tabs;

            ServicePointManager.DefaultConnectionLimit = 10; // https://github.com/xamarin/Xamarin.Forms/issues/13688#issuecomment-672801029

            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            global::XamForms.Controls.Droid.Calendar.Init();
            Settings.LicenseKey = mrgestureskey;

            // Runs before LoadApplication, so Application.Current may still be null here, in which
            // case a file link is parked in App.PendingFileURL.
            HandleIntent(Intent);

            LoadApplication(new App(freebim ? Product.FreeBim : Product.Field));
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleIntent(intent);
        }

        protected override void OnPause()
        {
            base.OnPause();
            ARPageBase.OnSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ARPageBase.OnResume();

            LoginAuthenticator_Android.OnResume();
        }

        private void HandleIntent(Intent intent)
        {
            LoginAuthenticator_Android.HandleIntent(intent);

            var appLinkURL = ExtractAppLinkUrlFromIntent(intent);
            // Non-file links stop here, after the authenticator has already seen the intent.
            if (!FileUtilities.IsFile(appLinkURL))
                return;

            LogUtilities.GetLogger<FieldMainActivity>("HandleIntent").Trace("File link received by the app - {0}", appLinkURL);
            var app = Xamarin.Forms.Application.Current as App;
            LogUtilities.GetLogger<FieldMainActivity>("HandleIntent").Trace("App.cs is ready - {0}", app != null);
            if (app == null)
            {
                App.PendingFileURL = appLinkURL;
                return;
            }

            if (AppLink.TryCreateFromURL(appLinkURL, out var appLink))
                app.AppLinkHandler(appLink);
        }

        private static string ExtractAppLinkUrlFromIntent(Intent intent)
        {
            var dataString = intent.DataString;
            // Only the first clip item is read. Its URI is copied to a local file only when
            // DataString is empty, and that path then serves as the link.
            var clipData = intent.ClipData?.GetItemAt(0);
            var dataUri = clipData?.Uri;
            if (string.IsNullOrEmpty(dataString) && Utils.TryCopyFileFromUri(dataUri, out var filePath))
                dataString = filePath;
            return dataString;
        }
        
        /// <summary>
        /// Exported under this name for calls from Java. It returns the Forms idiom name, such as
        /// "Phone" or "Tablet".
        /// </summary>
        [Java.Interop.Export("GetDeviceIdiom")]
        public string GetDeviceIdiom()
        {
            return Device.Idiom.ToString();
        }
    }
}
