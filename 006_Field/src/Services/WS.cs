/*
 * Maps a chosen environment name to service URLs and builds the web-service clients the app calls
 * with them. The name passes through the EndPoint setter, which keeps only known names, and the
 * URL properties branch on the stored value. The Field base URL also depends on a per-project
 * ServiceBaseUrl set by SetProject or found by the wrong-endpoint handler, and SetEndPoint clears
 * that URL again. Client properties and factory methods build a new client with a new RequestInfo
 * on each access, using the current project IDs. The nested FieldService client reacts to
 * authentication, MFA, unsupported-version and wrong-endpoint server responses.
 */
using BIMProxy;
using Common;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using static RalsaRo.RPC.BaseClient;
using Field.Caching;
using Field.Service;
using Field.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.Services
{
    /// <summary>
    /// Holds all of its state in static members, so an environment or project set here applies to
    /// every client created afterwards anywhere in the app.
    /// </summary>
    public class WS
    {
        /// <summary>
        /// Starts on the trunk nightly environment until SetEndPoint is called, so IsProduction is
        /// false at startup.
        /// </summary>
        private static string _endPoint = TrunkNightlyEndPoint;
        private const string UnifiedProductServicePostFix = "entrypoints/unifiedProduct/unifiedproductservice.aspx";
        private const string BIMProxyServicePostFix = @"EntryPoints/Mobile/BIMProxy.aspx";
        private const string ServicePostfix = @"EntryPoints/Mobile/FieldServiceMobile.aspx";
        private const string SignupServicePostFix = @"mobile/freeBim/signup";

        public const string TrunkNightlyEndPoint = "trunknightly";
        public const string TrunkDevEndPoint = "trunkdev";
        public const string TrunkPeekEndPoint = "peek";
        public const string RegressionEndPoint = "regression";

        /// <summary>
        /// Zero until SetProject is called; the project-scoped clients below pass these values to
        /// each client they create.
        /// </summary>
        public static int ProjectID { get; private set; }
        public static int SoldUnitID { get; private set; }
        public static int SiteRightsID { get; private set; }
        /// <summary>
        /// True both for an empty name and for null, and the EndPoint setter stores null for any
        /// unrecognised name, so e.g. SetEndPoint("bogus") selects production.
        /// </summary>
        public static bool IsProduction => string.IsNullOrEmpty(EndPoint);
        public static string ServiceBaseUrl { get; private set; }

        /// <summary>
        /// Every non-default URL property below compares the stored value against these same names,
        /// so a new environment name must be added to this list as well or it falls back to
        /// production.
        /// </summary>
        public static string EndPoint
        {
            get => _endPoint;
            private set
            {
                // The trimmed value is matched, and the trimmed value is what gets stored.
                switch (value?.Trim())
                {
                    // An empty string is accepted and stored, and it selects production just as
                    // null does.
                    case "":
                    case TrunkNightlyEndPoint:
                    case TrunkDevEndPoint:
                    case TrunkPeekEndPoint:
                    case RegressionEndPoint:
                    case "stable":
                    case "beta":
                    case "awstest":
                    case "local":
                    case "hotfix":
                    case "bimstage":
                    case "ws01":
                    case "ws01dev":
                    case "ws02":
                    case "ws02dev":
                    case "ws03":
                    case "ws03dev":
                    case "ws04":
                    case "ws04dev":
                    case "ws05":
                    case "ws05dev":
                    case "ws06":
                    case "ws06dev":
                    case "ws07":
                    case "ws07dev":
                    case "ws08":
                    case "ws08dev":
                    case "ws09":
                    case "ws09dev":
                    case "ws10":
                    case "ws10dev":
                    case "ws11":
                    case "ws11dev":
                    case "ws12":
                    case "ws12dev":
                    case "ws13":
                    case "ws13dev":
                    case "ws14":
                    case "ws14dev":
                    case "ws15":
                    case "ws15dev":
                    case "ws16":
                    case "ws16dev":
                    case "ws17":
                    case "ws17dev":
                        _endPoint = value.Trim();
                        break;
                    // Null input also reaches this branch, because value?.Trim() yields null and
                    // no case matches it.
                    default:
                        _endPoint = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Picks one of two dev hosts: the listed "dev" workstation names plus peek and trunkdev
        /// use the first, and every other name, including production, uses the second.
        /// </summary>
        private static string DevServer
        {
            get
            {
                switch (_endPoint)
                {
                    case "ws16dev":
                    case "ws08dev":
                    case "ws09dev":
                    case "ws04dev":
                    case "ws11dev":
                    case "ws05dev":
                    case "ws06dev":
                    case "ws07dev":
                    case "ws13dev":
                    case "ws03dev":
                    case "ws02dev":
                    case "ws12dev":
                    case "ws14dev":
                    case "ws01dev":
                    case "ws10dev":
                    case "ws15dev":
                    case "ws17dev":
                    case TrunkPeekEndPoint:
                    case TrunkDevEndPoint:
                        return "https://devserver-a.example";
                    default:
                        return "https://devserver-b.example";
                }
            }
        }

        /// <summary>
        /// Gives the Field service base URL for the current environment with no project override,
        /// and serves both as the fallback for FieldServiceBaseUrl and as the address the
        /// wrong-endpoint handler asks for a project's real URL. The build names combine DevServer
        /// with a build path, and null, empty or unknown names reach the production default.
        /// </summary>
        public static string DefaultFieldServiceBaseUrl
        {
            get
            {
                switch (_endPoint)
                {
                    case "awstest":
                        return "https://fieldaws.example/Service/";
                    case TrunkPeekEndPoint:
                        return DevServer + "/build/peek/public/service/";
                    case TrunkDevEndPoint:
                        return DevServer + "/build/trunkdev/public/service/";
                    case "stable":
                        return DevServer + "/build/stable/public/service/";
                    case "hotfix":
                        return DevServer + "/build/hotfix/public/service/";
                    case "local":
                        return "http://localhost:54799/";
                    case TrunkNightlyEndPoint:
                        return DevServer + "/build/trunknightly/public/service/";
                    case "bimstage":
                        return DevServer + "/bimserver/qaprod/service/";
                    case "beta":
                        return "https://fieldbeta.example/service/";
                    case RegressionEndPoint:
                        return DevServer + "/build/regression/public/service/";
                    case "ws01":
                    case "ws01dev":
                        return "http://192.168.11.76:45455/";
                    case "ws02":
                    case "ws02dev":
                        return "http://192.168.72.1:45455/";
                    case "ws03":
                    case "ws03dev":
                        return "http://192.168.11.92:45455/";
                    case "ws04":
                    case "ws04dev":
                        return "http://192.168.12.95:45455/";
                    case "ws05":
                    // This base lacks the trailing slash the others have; CreateEndpoint trims any
                    // trailing slash and adds one, so the resulting endpoint has the same form.
                    case "ws05dev":
                        return "http://192.168.11.84:45455";
                    case "ws06":
                    case "ws06dev":
                        return "http://192.168.12.105:45455/";
                    case "ws07":
                    case "ws07dev":
                        return "http://192.168.12.103:45455/";
                    case "ws08":
                    case "ws08dev":
                        return "http://192.168.10.179:45456/";
                    case "ws09":
                    case "ws09dev":
                        return "http://192.168.11.123:45455/";
                    case "ws10":
                    case "ws10dev":
                        return "http://192.168.12.25:45455/";
                    case "ws11":
                    case "ws11dev":
                        return "http://192.168.11.85:45455/";
                    case "ws12":
                    case "ws12dev":
                        return "http://192.168.11.107:45455/";
                    case "ws13":
                    case "ws13dev":
                        return "http://192.168.11.105:45455/";
                    case "ws14":
                    case "ws14dev":
                        return "http://192.168.11.117:45455/";
                    case "ws15":
                    case "ws15dev":
                        return "http://192.168.11.118:45455/";
                    case "ws16":
                    case "ws16dev":
                        return "http://192.168.11.58:45455/";
                    case "ws17":
                    case "ws17dev":
                        return "http://192.168.11.129:45455/";
                    default:
                        return @"https://field.example/Service/";
                }
            }
        }

        /// <summary>
        /// Workstation names always use their fixed address and ignore any project-specific
        /// ServiceBaseUrl; every other environment prefers ServiceBaseUrl when it holds
        /// non-whitespace text and otherwise uses the default.
        /// </summary>
        private static string FieldServiceBaseUrl
        {
            get
            {
                switch (_endPoint)
                {
                    case "ws01":
                    case "ws01dev":
                    case "ws02":
                    case "ws02dev":
                    case "ws03":
                    case "ws03dev":
                    case "ws04":
                    case "ws04dev":
                    case "ws05":
                    case "ws05dev":
                    case "ws06":
                    case "ws06dev":
                    case "ws07":
                    case "ws07dev":
                    case "ws08":
                    case "ws08dev":
                    case "ws09":
                    case "ws09dev":
                    case "ws10":
                    case "ws10dev":
                    case "ws11":
                    case "ws11dev":
                    case "ws12":
                    case "ws12dev":
                    case "ws13":
                    case "ws13dev":
                    case "ws14":
                    case "ws14dev":
                    case "ws15":
                    case "ws15dev":
                    case "ws16":
                    case "ws16dev":
                    case "ws17":
                    case "ws17dev":
                        return DefaultFieldServiceBaseUrl;
                }

                // ServiceBaseUrl is null after SetEndPoint and until SetProject or the
                // wrong-endpoint handler fills it, so this fallback covers that window and blank
                // values.
                if (string.IsNullOrWhiteSpace(ServiceBaseUrl))
                {
                    return DefaultFieldServiceBaseUrl;
                }

                return ServiceBaseUrl;
            }
        }
        
        /// <summary>
        /// Re-evaluated on each access, so a later change to the environment or to ServiceBaseUrl
        /// changes the URL of clients created after it.
        /// </summary>
        private static string FieldEndpoint => CreateEndpoint(FieldServiceBaseUrl, ServicePostfix);

        public static string UnifiedProductEndpoint => CreateEndpoint(FieldServiceBaseUrl, UnifiedProductServicePostFix);

        private static string BimEndpoint => CreateEndpoint(FieldServiceBaseUrl, BIMProxyServicePostFix);

        public static string SignupEndpoint => CreateEndpoint(FieldServiceBaseUrl, SignupServicePostFix);

        /// <summary>
        /// Chooses the identity service: the listed dev workstation names, regression and trunkdev
        /// use the dev host, and every other name, including production, uses the main host.
        /// </summary>
        public static string IDEndpoint
        {
            get
            {
                switch (_endPoint)
                {
                    case "ws16dev":
                    case "ws08dev":
                    case "ws09dev":
                    case "ws04dev":
                    case "ws11dev":
                    case "ws05dev":
                    case "ws06dev":
                    case "ws07dev":
                    case "ws13dev":
                    case "ws03dev":
                    case "ws02dev":
                    case "ws12dev":
                    case "ws14dev":
                    case "ws01dev":
                    case "ws10dev":
                    case "ws15dev":
                    case "ws17dev":
                    case RegressionEndPoint:
                    case TrunkDevEndPoint:
                        return "https://devserver-a.example/id/service.aspx";
                    default:
                        return "https://id.example/service.aspx";
                }
            }
        }

        /// <summary>
        /// Chooses the binary upload service in the same way; only the names listed in this switch
        /// use the dev host, and every other name uses the main one.
        /// </summary>
        public static string BinaryStoreEndpoint
        {
            get
            {
                switch (_endPoint)
                {
                    case "ws16dev":
                    case "ws08dev":
                    case "ws09dev":
                    case "ws04dev":
                    case "ws11dev":
                    case "ws05dev":
                    case "ws07dev":
                    case "ws03dev":
                    case "ws02dev":
                    case "ws14dev":
                    case "ws01dev":
                    case "ws15dev":
                    case "ws17dev":
                    case RegressionEndPoint:
                    case TrunkDevEndPoint:
                        return "https://devserver-a.example/bimserver/upload/binaryupload.aspx";
                    default:
                        return "https://bim.example/uploadservicebuild/binaryupload.aspx";
                }
            }
        }

        /// <summary>
        /// Clearing ServiceBaseUrl stops a project URL found in the previous environment from being
        /// used for the new one until SetProject or the wrong-endpoint handler supplies another.
        /// </summary>
        public static void SetEndPoint(string endpoint)
        {
            EndPoint = endpoint;
            ServiceBaseUrl = null;
        }

        /// <summary>
        /// Stores the project context that Field, Bim, FileStore and the timeout factories read
        /// each time they are accessed; a null or blank serviceBaseUrl makes FieldServiceBaseUrl
        /// fall back to the environment default.
        /// </summary>
        public static void SetProject(int projectID, int soldUnitID, int siteRightsID, string serviceBaseUrl)
        {
            ProjectID = projectID;
            SoldUnitID = soldUnitID;
            SiteRightsID = siteRightsID;
            ServiceBaseUrl = serviceBaseUrl;
        }

        /// <summary>
        /// A new client is created on every access, with fresh device timestamps and the current
        /// auth, project and endpoint.
        /// </summary>
        public static FieldServiceMobileClient Field => new FieldService(RequestInfo, ProjectID, SoldUnitID, FieldEndpoint);

        /// <summary>
        /// Uses a 600-second timeout, which FieldServiceTimeOut turns into 600000 milliseconds.
        /// </summary>
        public static FieldServiceMobileClient FieldSlowCall => GetFieldService(600);

        /// <summary>
        /// Both Bim clients take the auth and SiteRightsID current at the moment of access and
        /// point at the BIM proxy under the same base URL as the Field service.
        /// </summary>
        public static ProxyClient Bim => new ProxyClient(UserData.Auth, SiteRightsID, BimEndpoint);

        public static SlowProxyClient BimSlowCall => new SlowProxyClient(UserData.Auth, SiteRightsID, BimEndpoint);

        /// <summary>
        /// Builds the same kind of client with the same arguments as Field.
        /// </summary>
        public static FieldServiceMobileClient FileStore => new FieldService(RequestInfo, ProjectID, SoldUnitID, FieldEndpoint);

        public static BinaryUploadClient BinaryUpload => new BinaryUploadClient(BinaryStoreEndpoint);

        /// <summary>
        /// Takes an explicit project ID but still uses the stored SoldUnitID; a null timeout leaves
        /// the client's own default timeout unchanged.
        /// </summary>
        public static FieldServiceMobileClient GetFieldService(int projectID, int? timeOutSeconds) =>
            new FieldServiceTimeOut(RequestInfo, projectID, SoldUnitID, FieldEndpoint, timeOutSeconds);

        public static FieldServiceMobileClient GetFieldService(string auth, int projectID, int soldUnitID, int? timeOutSeconds = null)
        {
            // RequestInfo builds a new object on each access, so replacing the session auth here
            // affects only the client created in this call.
            var requestInfo = RequestInfo;
            requestInfo.Session.Auth = auth;
            return new FieldServiceTimeOut(requestInfo, projectID, soldUnitID, FieldEndpoint, timeOutSeconds);
        }

        public static FieldServiceMobileClient GetFieldService(int timeOutSeconds) =>
            new FieldServiceTimeOut(RequestInfo, ProjectID, SoldUnitID, FieldEndpoint, timeOutSeconds);

        /// <summary>
        /// Built anew on each access, so local and UTC times record when the client was created.
        /// DeviceOS joins OS version and device model with a space, and the same three feature
        /// flags go into every session.
        /// </summary>
        public static BasicRequestInfo RequestInfo
        {
            get
            {
                var requestInfo = new BasicRequestInfo()
                {
                    Client = new DeviceInfo()
                    {
                        AppVersion = VersionCheckBase.AppVersion,
                        LocalTime = DateTime.Now,
                        UtcTime = DateTime.UtcNow,
                        Build = "",
                        DeviceID = DependencyServiceFactory.AppUtils.GetDeviceID(),
                        DevicePlatform = Device.RuntimePlatform,
                        DeviceOS = DependencyServiceFactory.AppUtils.GetOSVersion() + " " + DependencyServiceFactory.AppUtils.GetDeviceModel()
                    },
                    Session = new SessionRequest()
                    {
                        Auth = UserData.Auth,
                        Flags = new List<FeatureEnum>()
                        {
                            FeatureEnum.ExcludeSiteUsersInChecklistTemplateItems,
                            FeatureEnum.ExcludeCompaniesInChecklistTemplateItems,
                            FeatureEnum.GetMergedZonesForProject
                        }
                    }
                };

                return requestInfo;
            }
        }

        /// <summary>
        /// First asks the current Field service for the print service address, then builds a client
        /// for that base URL with an 1800-second timeout, i.e. 1800000 milliseconds.
        /// </summary>
        public static async Task<FieldServiceMobileClient> GetPrintService()
        {
            var printServiceBaseUrl = (await Field.GetPrintServiceAddressAsync()).Value;
            return new FieldServiceTimeOut(RequestInfo, ProjectID, SoldUnitID, CreateEndpoint(printServiceBaseUrl, ServicePostfix), 1800);
        }

        /// <summary>
        /// Removes any trailing slashes or backslashes from the base and joins it to the relative
        /// path with exactly one slash, e.g. "base/service//" with
        /// "EntryPoints/Mobile/FieldServiceMobile.aspx" gives
        /// "base/service/EntryPoints/Mobile/FieldServiceMobile.aspx".
        /// </summary>
        private static string CreateEndpoint(string serviceBaseUrl, string relativeEndpointUrl)
        {
            var webUrl = string.Concat(serviceBaseUrl.TrimEnd('\\', '/'), @"/", relativeEndpointUrl);
            return webUrl;
        }

        /// <summary>
        /// A FieldService that can override the base client's timeout at construction time.
        /// </summary>
        public class FieldServiceTimeOut : FieldService
        {
            public FieldServiceTimeOut(BasicRequestInfo requestInfo, int projectID, int soldUnitID, string serviceurl, int? timeOutSeconds)
                : base(requestInfo, projectID, soldUnitID, serviceurl)
            {
                // With no value the base timeout stays; otherwise seconds are turned into
                // milliseconds in int arithmetic, e.g. 600 gives 600000.
                if (timeOutSeconds.HasValue)
                {
                    TimeoutMilis = timeOutSeconds.Value * 1000;
                }
            }
        }

        /// <summary>
        /// Field service client that adds app-level handling of server errors and moves itself to
        /// the project's own service URL when the server reports a wrong endpoint.
        /// </summary>
        public class FieldService : FieldServiceMobileClient
        {
            /// <summary>
            /// This parameter will be used when calling the LookupProjectServiceBaseUrl method from within the WrongEndpointHandler method.
            /// This method will be executed directly where the service is not available. The client will have a default URL but will then start to receive incorrect endpoint exceptions
            /// as soon as it sees the printing service. If that happens while it is already handeling a wrong endpoint, the result can be stach overflow error, crash of the app or just a deadlock leaving the app waiting forever.
            /// The solution is to set this to true and do not handle the incorrect endpoint exception when calling LookupProjectServiceBaseUrl from WrongEndpointHandler.
            /// </summary>
            bool IgnoreWrongEndpointException = false;
            public FieldService(BasicRequestInfo requestInfo, int projectID, int soldUnitID, string serviceurl)
                : base(requestInfo, projectID, soldUnitID, serviceurl)
            {
            }

            /// <summary>
            /// The three checks are independent ifs rather than a chain, and afterwards the call
            /// always goes to the base handler, whose result is returned.
            /// </summary>
            public override bool HandleServerError(string result, string msg)
            {
                // Lowercasing lets the message checks below match regardless of case; the
                // lowercased message, or null, is what reaches the base handler.
                msg = msg?.ToLower();
                // Treats an unknown-authentication result, or a server-error or invalid-input
                // result whose message reports an unrecognized auth or user/password, as a failed
                // login.
                if (result == "UnknownAuthentication" || ((result == "ServerError" || result == "InvalidInput") && (msg == "unrecognized auth" || msg == "unrecognized user/password")))
                {
                    ModulesTabbedPage.AuthenticationErrorHandler();
                }

                // Invalid input with the message "mfarequired" goes to the MFA handler; it cannot
                // also match the login check above, because the messages differ.
                if (IsAuthenticationMFARequiredError(result, msg))
                {
                    ModulesTabbedPage.AuthenticationMFARequiredHandler();
                }

                if (result == "Unsupported")
                {
                    VersionCheckBase.Instance.ShowUpdateRequired(L.T("You are currently using an unsupported version of the app.\nPlease update to the newest version.", null));
                }

                return base.HandleServerError(result, msg);
            }

            /// <summary>
            /// Blocks the calling thread until the async handler finishes.
            /// </summary>
            protected override void WrongEndpointHandler()
            {
                WrongEndpointHandlerAsync().Wait();
            }

            /// <summary>
            /// The Async version of WrongEndpointHandler. The sync version calls this method and waits for it to finish.
            /// </summary>
            protected override async Task WrongEndpointHandlerAsync()
            {
                // Set only on the lookup client created below, so a wrong-endpoint reply to that
                // lookup returns here at once and the handler is not entered again.
                if (IgnoreWrongEndpointException) return;

                //Try lookup at default URL
                var defaultEndpointUrl = CreateEndpoint(DefaultFieldServiceBaseUrl, ServicePostfix);
                // Project and sold-unit IDs are 0 on this lookup client; the project being looked
                // up is passed to the call instead.
                var serviceClient = new FieldService(_requestInfo, 0, 0, defaultEndpointUrl) { IgnoreWrongEndpointException = true };
                var printServiceBaseUrl = (await serviceClient.GetProjectServiceBaseUrlAsync(_projectID));
                // Writes to the static ServiceBaseUrl, so every client created from now on, not
                // just this one, uses the returned address unless a workstation name is selected.
                ServiceBaseUrl = printServiceBaseUrl.Value;

                // Recomputes FieldEndpoint from the updated ServiceBaseUrl and points this client
                // at it; for workstation names it stays at the fixed default.
                URL = FieldEndpoint;

                // Runs without being awaited, so the handler returns before the cached project
                // entry is updated; it uses this client's _projectID and sold-unit ID.
                Task.Run(() => UserCache.Instance.ProjectItemCache.UpdateProjectServiceBaseUrl(_projectID, _soldUnitID, ServiceBaseUrl));
            }

            /// <summary>
            /// Expects a message that is already lowercased; HandleServerError passes msg after
            /// lowercasing it.
            /// </summary>
            public static bool IsAuthenticationMFARequiredError(string result, string msgLowerCase)
                => (result == "InvalidInput" && msgLowerCase == "mfarequired");

            /// <summary>
            /// Lets code outside the client run the same MFA check on a caught exception.
            /// </summary>
            public static bool IsAuthenticationMFARequiredError(Exception e)
            {
                // Any exception that is not a ServerException, including null, gives false.
                if (!(e is ServerException se)) return false;

                // Lowercases the exception message first, so a message such as "MFARequired" also
                // matches.
                return IsAuthenticationMFARequiredError(se.ResultCode, se.Message?.ToLower());
            }
        }
    }
}
