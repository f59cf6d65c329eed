/*
 * Static helpers for the app's UI and links: photo-attachment action choices, segmented-control
 * and header layout sizes, product- and platform-specific store and help URLs, diagnostic text and
 * authenticated download URLs. Most members read the current project from
 * UserCache.Instance.ProjectItemCache or the user from UserData at call time, so results follow
 * whichever project and user are active. FakeNavigationBarHeight is the one member computed once
 * at type initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Common.Views.Popups;
using Field.Caching;
using Field.Models;
using Field.Service;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Utilities
{
    public static class FieldUtilities
    {
        // Photo actions
        public const string PHOTO_ACTION_ANNOTATE_DRAWING = "AnnotateDrawing";
        public const string PHOTO_ACTION_BOX_FILE = "ChooseFromFileStore";
        public const string ALBUM_ACTION = "ChooseFromPhotoAlbum";

        /// <summary>
        /// Returns false when no project is selected, because the null-conditional chain ends in ??
        /// false.
        /// </summary>
        public static bool HasBoxEnabled => UserCache.Instance.ProjectItemCache.CurrentProject?.Modules.Contains(CalbedexFieldModuleEnum.FileStore) ?? false;

        /// <summary>
        /// Only Field and the free product have help links; any other product gets null.
        /// </summary>
        public static string GetHelpVideosURL()
        {
            switch (ProductSettings.Product)
            {
                case Product.Field:
                    return L.T("url:helpvideos");
                case Product.FreeBim:
                    return L.T("url:freebimsupport");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tablets get a fixed 350. Phones take the shorter screen side minus padding on both
        /// sides, so the width is the same in either orientation. Example: a shorter side of 375
        /// with side padding 10 gives 355.
        /// </summary>
        public static double SegmentedControlHeaderWidth
        {
            get
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    // Min width to view the header at its full width on an iPad
                    return 350;
                }
                
                var padding = SegmentedControlHeaderSidePadding *2;

                // The screen width px|inch can differ after rotation 
                var dimensions = DependencyServiceFactory.AppUtils.GetDeviceDimensions();

                // Phone is Portrait at all times
                return Math.Min(dimensions.Width, dimensions.Height) - padding;
            }
        }

        public static double SegmentedControlHeaderSidePadding => CalbedexUtil.OnPlatform<double>(8, 14, 10);
        
        // Usage due to layout nesting to a ListView/TableView inside a fake nav-bar
        public static Thickness SegmentedControlHeaderPadding => new Thickness(0, 0, 0, SegmentedControlHeaderSidePadding/2);
        public static Thickness FilterButtonGroupPadding => new Thickness(CalbedexUtil.OnPlatform<double>(8, 10), CalbedexUtil.OnPlatform<double>(10, 10));

        /// <summary>
        /// Returns "All" when all is true, or when all is null and the list is null. Returns "None"
        /// for an empty list, or for a null list when all is false. Otherwise it joins the labels
        /// with ", ", so ["A","B"] with all null gives "A, B".
        /// </summary>
        public static string GetListLabel<T>(this List<T> list, Func<T, string> label, bool? all = null)
        {
            if (all == null && list == null || (all != null && all.Value))
                return L.T("All");
            else if ((all != null && (list == null || !list.Any())) || (all == null && !list.Any()))
                return L.T("None");
            else
                return string.Join(", ", list.Select(label));
        }

        /// <summary>
        /// True only when the user has no phone number and the current project requires one; with
        /// no project selected it is false.
        /// </summary>
        public static bool ShowPhoneRequired => string.IsNullOrWhiteSpace(UserData.PhoneNumber) && (UserCache.Instance.ProjectItemCache.CurrentProject?.PhoneRequired ?? false);

        /// <summary>
        /// Field goes through UrlUtilities, and the free product uses a fixed link per platform.
        /// Any other product, or an unlisted platform, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetAppStoreURL(Product product)
        {
            if (product == Product.Field)
                return UrlUtilities.GetCalbedexFieldAppStoreURL();

            if (product == Product.FreeBim)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return "https://play.google.com/store/apps/details?id=com.calbedex.freebim";
                    case Device.iOS:
                        return "itms-apps://itunes.apple.com/dk/app/daluxqa/id1194003192?mt=8&uo=4";
                    case Device.UWP:
                        return "http://vendor.example";
                    default: break;
                }
            }
            throw new ArgumentOutOfRangeException(nameof(product));
        }
        
        /// <summary>
        /// Evaluated on every read: Field gets its own version list URL, and any other product gets
        /// the free-product list.
        /// </summary>
        public static string GetVersionURL => Models.ProductSettings.Product == Models.Product.Field ? "https://field.vendor.example/mobileversions.xml" : "https://field.vendor.example/mobileversionsfreebim.xml";
        
        
        /// <summary>
        /// Builds a centered, gray, medium-size label inside a padded ContentView whose bottom
        /// padding depends on the platform, then wraps that ContentView in a DataTemplate.
        /// </summary>
        public static DataTemplate GetTitleHeaderTemplate(string title)
        {
            var label = new Label()
            {
                Text = title,
                TextColor = CalbedexColors.GrayDim,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            var contentView = new ContentView()
            {
                Padding = new Thickness(10, 20, 10, CalbedexUtil.OnPlatform(20, 10, 20)),
                Content = label,
            };
            return new DataTemplate(() => contentView);
        }

        /// <summary>
        /// The project name is left empty when no project is selected.
        /// </summary>
        public static string GetDiagnosticData()
        {
            // Each entry is prefixed with a CRLF, giving one "key: value" line per entry after the
            // header; a null value leaves the line as "key: ".
            string GetDataLine(string key, string value) => "\r\n" + key + ": " + value;

            return   "Device data:" 
                   + GetDataLine("User e-mail",         UserData.Email) 
                   + GetDataLine("Project name",        UserCache.Instance.ProjectItemCache.CurrentProject?.Name) 
                   + GetDataLine("App version",         DependencyServiceFactory.AppUtils.GetAppVersion())
                   + GetDataLine("App version code",    DependencyServiceFactory.AppUtils.GetAppVersionCode())
                   + GetDataLine("OS version",          DependencyServiceFactory.AppUtils.GetOSVersion())
                   + GetDataLine("Device model",        DependencyServiceFactory.AppUtils.GetDeviceModel())
                   + GetDataLine("Device language",     DependencyServiceFactory.AppUtils.GetDeviceLanguage())
                   ;
        }

        public static void ShowHelpTextAndDocumentPage(Page senderPage, RemoteDescriptionFile descriptionFile, string description)
        {
            // Without a description file no help document is built and the popup gets only the
            // description text.
            var helpDocument = descriptionFile != null ? new HelpTextPopupPage.HelpDocument(descriptionFile.FileName, FieldChecklistUtilities.GetFileUrl(descriptionFile)) : null;
            HelpTextPopupPage.ShowHelpTextAndDocumentPage(senderPage, helpDocument, description);
        }
        
        public static string ReplaceLocalhostInUrlWithIPOnlyOnDebug(string url)
        {
            return url;
        }
        
        /// <summary>
        /// Blank input gives null and local paths are returned unchanged. Remote URLs get the
        /// user's auth token added as an auth query parameter and are then passed through HTTPSify.
        /// </summary>
        public static string GetURL(string downloadURL)
        {
            if (string.IsNullOrWhiteSpace(downloadURL))
                return null;

            if (UrlUtilities.IsLocalPath(downloadURL))
                return downloadURL;
                

            var queries = ("auth", UserData.Auth);
            var builtUrl = UrlUtilities.AddQueryStringsToUrl(downloadURL, queries);
            var urlToUse = ReplaceLocalhostInUrlWithIPOnlyOnDebug(builtUrl);

            return UrlUtilities.HTTPSify(urlToUse);
        }

        /// <summary>
        /// Returns a list of actions for adding a photos to a positioned item. 
        /// Includes annotate drawing (If there is a current drawing), photo from box (If the project has filestore enabled) and Photo library.
        /// </summary>
        public static List<ActionSheetItem> GetPhotoFormActions()
        {
            // Sold-unit projects get null rather than an empty list, so callers must handle null.
            if (UserCache.Instance.ProjectItemCache.CurrentProject?.IsSoldUnitProject ?? false) 
                return null;

            var actionDrawing = new ActionSheetItem(L.T("Annotate drawing"), Device.RuntimePlatform == Device.Android ? "DrawingSelected.png" : "Drawing.png", action: PHOTO_ACTION_ANNOTATE_DRAWING);
            var actionBox = new ActionSheetItem(L.T("Choose from Box"), "FileStore.png", action: PHOTO_ACTION_BOX_FILE);
			var actionPhotoAlbum = new ActionSheetItem(L.T("Photo album"), CalbedexUtil.OnPlatform("Image.png", "Photo.png"), action: ALBUM_ACTION);
            var actions = new List<ActionSheetItem>
            {
                actionDrawing
            };
            
            // Punchlist projects stop after the drawing action and never get the file-store or
            // album entries.
            if (UserCache.Instance.ProjectItemCache.CurrentProject?.IsFieldPunchlist ?? false)
                return actions;

            // The file-store entry is left out while the photo annotation page is already showing.
            var isCurrentPagePhotoAnnotationPage = CalbedexUtil.GetCurrentPage() is PhotoAnnotationPage;
            if (HasBoxEnabled && !isCurrentPagePhotoAnnotationPage)
                actions.Add(actionBox);

            if (CaptureUtilities.GetAccessLevel(CaptureTypeEnum.Photo) != APP_CaptureAccessLevelEnum.NoAccess) //Photos cannot be added when user has read only access
                actions.Add(actionPhotoAlbum);

            return actions;
        }

        /// <summary>
        /// True only when the tuple exists, the ID is non-blank and the ID equals ElementUniqueID
        /// exactly (ordinal, case-sensitive).
        /// </summary>
        public static bool CheckValidConditionalFolderImageID(ConditionalFolderImageTuple conditionalFolderImage, string currentID) =>
            conditionalFolderImage != null &&
            !string.IsNullOrWhiteSpace(currentID) &&
            currentID == conditionalFolderImage.ElementUniqueID;

        /// <summary>
        /// Returns false as soon as the project has the Field module, forms or the free BIM module.
        /// Otherwise the result is whether FileStore is among its modules. With no current project
        /// every check is skipped and it returns true.
        /// </summary>
        public static bool CheckIfBoxOnlyProject()
        {
            var project = UserCache.Instance.ProjectItemCache.CurrentProject;

            if (project?.Modules.Contains(CalbedexFieldModuleEnum.Field) == true)
                return false;

            if (project?.FormsEnabled == true)
                return false;

            if (project?.HasModuleFreeBim == true)
                return false;

            return project?.Modules.Contains(CalbedexFieldModuleEnum.FileStore) ?? true;
        }

        /// <summary>
        /// A mutable static field evaluated once at type initialization, unlike the computed
        /// properties above; assigning it changes the value for every later reader.
        /// </summary>
        public static double FakeNavigationBarHeight = CalbedexUtil.OnPlatform(44, 60, 50);
    }
}
