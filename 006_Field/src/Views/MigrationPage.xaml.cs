/*
 * Runs a one-time migration when the page appears. It points the web service at the stored
 * endpoint and swaps a legacy auth value for an access token. It then loads the user and session
 * claims, fetches the project into the cache, updates language data and records the selected
 * project. The work runs in a background task under a 30-second token. Any failure is reported
 * with the cache file names, and the caches are cleared. Either outcome ends by raising Finished
 * on the main thread.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Common.Controls;
using Xamarin.Forms.Xaml;
using System.Threading;
using NordeBex.ClientLib.UserService;
using System.Threading.Tasks;

using Common.Models;
using Common.Utilities;
using Field.Service;
using Field.Utilities;
using Field.Services;
using Field.Caching;

namespace Field.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MigrationPage : ExtendedContentPage
    {
        /// <summary>
        /// Raised after Start ends, whether the migration succeeded or failed.
        /// </summary>
        public event EventHandler Finished;

        private readonly MigrationData MigrationData;

        public MigrationPage(MigrationData migrationData)
        {
            MigrationData = migrationData;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Start is async void, so OnAppearing returns at once and completion is signalled only
            // through Finished.
            Start(MigrationData.FieldEndPoint, MigrationData.Auth, MigrationData.ProjectID, MigrationData.SoldUnitID);
        }

        private async void Start(string endPoint, string auth, int projectID, int soldUnitID)
        {
            try
            {
                // The timeout only acts where the token is checked: when Task.Run starts, after
                // the login calls and after the project fetch. A cancellation throws into the
                // catch below and is handled as a failure.
                var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30));

                await Task.Run(async () =>
                {
                    var cancelToken = tokenSource.Token;

                    WS.SetEndPoint(endPoint);
                    LoginUtilities.SetUserServiceAddress(WS.IDEndpoint);

                    // An auth value that begins with the user's email is handled as the legacy
                    // form. It is exchanged for an access token, which is stored and applied to
                    // all actions before any user lookup uses it.
                    if (auth.StartsWith(UserData.Email))
                    {
                        var userSession = Login.UserSessionGet(new UserIdentity()
                        {
                            ValueType = UserIdentityTypeEnum.LegacyAuth,
                            Value = auth
                        });
                        auth = userSession.AccessToken;

                        UserData.Auth = auth;
                        RegistrationUtilities.UpdateAllActionAuths();
                    }

                    var user = Login.GetUser(auth);
                    var sessionClaims = Login.GetSessionClaims(auth);
                    cancelToken.ThrowIfCancellationRequested();

                    UserData.SetUser(user, sessionClaims);
                    UserCache.SetUser(user.EMail, endPoint);

                    var projectResp = await WS.GetFieldService(user.Auth, projectID, soldUnitID).GetProject3Async();
                    cancelToken.ThrowIfCancellationRequested();

                    // The project is cached before SetProject records it as the selected one.
                    await UserCache.Instance.ProjectItemCache.SaveAsync(projectResp.Project);
                    
                    FieldLanguageUtilities.UpdateUserLanguageData(projectResp);

                    UserData.SetProject(projectID, soldUnitID);

                    Analytics.TrackEvent("AppUpdateMigration", "Successful", VersionCheckBase.VersionNumber);
                }, tokenSource.Token);
            }
            catch (Exception e)
            {
                try
                {
                    Analytics.TrackEvent("AppUpdateMigration", "Failed", VersionCheckBase.VersionNumber);

                    // Only file names, not full paths, go into the crash report.
                    var files = VersionMigration.GetUserAndProjectCacheFiles().Select(Path.GetFileName);
                    var filenames = CalbedexUtil.Join("\n", files);
                    CrashReporting.ReportError(e, "MigrationPage.Start failed somehow", filenames);

                    // Caches are cleared after reporting, so the listed files reflect the state at
                    // the time of failure.
                    VersionMigration.ClearCaches();
                }
                catch (Exception ee)
                {
                    // A failure during cleanup is reported on its own, so Finished is still
                    // raised.
                    CrashReporting.ReportError(ee, "MigrationPage cleanup-on-failed failed somehow");
                }
            }

            // Reached on both the success path and the failure path.
            OnFinished();
        }

        private void OnFinished()
        {
            // Handlers are invoked on the main thread whichever thread reaches this point.
            Device.BeginInvokeOnMainThread(() => Finished?.Invoke(this, EventArgs.Empty));
        }
    }
}
