/*
 * Device services that each platform implements, covering app and device information,
 * connectivity, hashing, sharing, clipboard, alerts, haptics, permissions for autolock and file
 * saving. Shared code reaches the implementation through DependencyServiceFactory.AppUtils and
 * sees only these signatures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Common.Models;
using Xamarin.Forms;

namespace Common.DependencyServices
{
    /// <summary>
    /// Device utilities that each platform head implements (Android: AppUtils_Android).
    /// </summary>
    public interface IAppUtils : IPlatformInfo
    {
        string PackageName { get; }
        Color TableViewBackgroundColor { get; }

        string GetAppVersion();
        string GetAppVersionCode();
        Dictionary<string, string> GetCookiesForUrl(string url);
        string GetDeviceLanguage();
        string GetDeviceLanguageDisplayName();
        string GetDeviceID();
        string GetOSVersion();
        string GetDeviceModel();
        double GetUIScale();
        long GetTotalDeviceMemory();
        /// <summary>
        /// The new keyword hides the IsInternetAvailable inherited from IPlatformInfo. A call
        /// through an IPlatformInfo reference binds to that inherited member, which an
        /// implementation may answer separately through explicit implementation.
        /// </summary>
        new bool IsInternetAvailable();
        string HashMD5(string str);
        string HashSHA256(string str, int count);
        Rectangle GetViewRectOnScreen(VisualElement view);
        Size GetDeviceDimensions();
        double GetDeviceStatusBarHeight();
        void InitGeoLocator();
        void OpenShareSheet(string fileName, string localFilePath, bool openFile_Android = false);
        ConnectionType GetConnection();
        void CopyToClipboard(string text);
        void OpenNativeEmailApp(List<string> emails, string subject, string message, Tuple<string, string> attachmentFile);
        void LaunchNativeMap(string address);
        Size MeasureTextSize(string text, double fontSize, FontAttributes fontAttributes = FontAttributes.None, float? width = null, float? height = null, string fontName = null);
        void PerformHapticFeedback(HapticFeedbackLevel level);
        void DisableDeviceAutolock(bool disable);
        Thickness GetSafeAreaInset(bool onlyForScreenEdge = false);
        bool OpenPhone(string number);
        /// <summary>
        /// Takes any number of AlertButton values; PermissionUtil passes a cancel button and a
        /// settings button with an action.
        /// </summary>
        void DisplayAlert(string title, string message, params AlertButton[] buttons);
        bool IsCameraFlashAvailable();
        bool IsiOS13OrNewer();
        bool IsOSOutdated();
        bool IsAndroid11OrNewer();
        bool AreAnimationsEnabled();
        string GetUserAgent();
        void RequestAppReview();
        void SaveFileToDownloadsFolder(byte[] bytes, string filename);
        void ClearFocusForAndroid();
        ulong GetRemainingPhoneStorage();
        Stream ParseBrotliFileStream(FileStream fileStream, CompressionMode mode);
    }
}
