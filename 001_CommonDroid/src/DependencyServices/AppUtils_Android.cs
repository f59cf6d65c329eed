/*
 * Implements IAppUtils for Android as a dependency service that answers device queries (app
 * version, language, device id, screen sizes, network state, storage) and performs native actions
 * (sharing or opening files, email, maps, phone calls, haptics, clipboard). Most methods stand
 * alone and read the current state from Application.Context, Forms.Context or the
 * Xamarin.Essentials current activity at call time. Sizes handed back to shared code are divided
 * by the display density, so they are in device-independent units. The share and email methods
 * copy files into a shareable folder and build file or FileProvider URIs by Android version, with
 * GetMimeType picking the intent type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Common.DependencyServices;
using Common.Droid.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using Java.Lang;
using Java.Util;
using Plugin.Geolocator;
using Plugin.StoreReview;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Color = Xamarin.Forms.Color;
using CookieManager = Android.Webkit.CookieManager;
using Path = System.IO.Path;
using Rectangle = Xamarin.Forms.Rectangle;
using Size = Xamarin.Forms.Size;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.AppUtils_Android))]
namespace Common.Droid.DependencyServices
{
	public partial class AppUtils_Android : IAppUtils
	{
		public string PackageName => Application.Context.PackageName;

		/// <summary>
		/// Cached Android ID. It is filled on the first successful lookup; a null result leaves it
		/// null, so the next call looks it up again.
		/// </summary>
		string deviceid;

		public Color TableViewBackgroundColor => CalbedexColors.GrayLightest;
		public string GetAppVersion()
		{
			var context = Application.Context;
			var version = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
			return version.Trim();
		}

		public string GetAppVersionCode()
		{
			var context = Application.Context;
			var versionCode = context.PackageManager.GetPackageInfo(context.PackageName, 0);
			// From Android 9 (P) the 64-bit LongVersionCode is read; older versions only have the
			// int VersionCode, which is widened to long.
			long buildNumber = Build.VERSION.SdkInt >= BuildVersionCodes.P
				? versionCode.LongVersionCode
				: versionCode.VersionCode;
			return buildNumber.ToString();
		}

		/// <summary>
		/// Typeface built from a font name on first use by GetTypeface and returned on later
		/// named-font calls.
		/// </summary>
		Android.Graphics.Typeface textTypeface;

		public DisplayInfo MainDisplayInfo => DeviceDisplay.MainDisplayInfo;
		public Dictionary<string, string> GetCookiesForUrl(string url)
		{
			var raw = CookieManager.Instance.GetCookie(url);
			// The cookie header is a "; "-separated list, and a null header yields an empty
			// dictionary. Example: "a=1; b=x=y" gives a → "1" and b → "x=y".
			var parts = (raw ?? string.Empty).Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries);

			var cookies = new Dictionary<string, string>();
			foreach (var part in parts)
			{
				// Each pair is split on the first '='. A pair with no '=' gets an empty value.
				// A repeated name keeps its last value.
				var keyAndValue = part.Split(new[] { '=' }, 2);
				cookies[keyAndValue[0]] = keyAndValue.Length > 1 ? keyAndValue[1] : string.Empty;
			}

			return cookies;
		}

		public string GetDeviceLanguage()
		{
			return Locale.Default.Language;
		}

		public string GetDeviceLanguageDisplayName()
		{
			return Locale.Default.DisplayName;
		}

		public string GetDeviceID()
		{
			// The ?? assignment stores the lookup in deviceid, so the system setting is queried
			// only until a non-null value is obtained.
			return deviceid ?? (deviceid = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId));
		}

		public string GetOSVersion()
		{
			return Build.VERSION.Release;
		}

		public string GetDeviceModel()
		{
			return Build.Model;
		}

		public double GetUIScale()
		{
			return Utils.PixelDensity;
		}

		public long GetTotalDeviceMemory()
		{
			var mi = new ActivityManager.MemoryInfo();
			// TotalMem is in bytes and describes the whole device, not this app's share.
			Utils.ActivityManager.GetMemoryInfo(mi);
			return mi.TotalMem;
		}

		public bool IsInternetAvailable()
		{
			var connectivityManager = Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
			// Android 6 (M) and newer use NetworkCapabilities of the active network; older
			// versions fall back to ActiveNetworkInfo. A missing connectivity service gives false
			// on both paths.
			if(Build.VERSION.SdkInt >= BuildVersionCodes.M)
			{
				var networkCapabilities = connectivityManager?.GetNetworkCapabilities(connectivityManager.ActiveNetwork);
				if(networkCapabilities == null) return false;

				// Both upstream and downstream bandwidth must be reported above zero; a network
				// advertising the Internet capability with zero bandwidth counts as offline.
				var hasBandwidth = networkCapabilities.LinkUpstreamBandwidthKbps > 0 && networkCapabilities.LinkDownstreamBandwidthKbps > 0;
				var hasInternet = networkCapabilities.HasCapability(NetCapability.Internet) && hasBandwidth;
				// On Wi-Fi, as reported by GetConnection, the result is replaced by the Validated
				// capability, so a hotspot that has not passed the system's connectivity check
				// returns false.
				if (hasInternet && GetConnection() == ConnectionType.WiFi)
				{
					hasInternet = networkCapabilities.HasCapability(NetCapability.Validated);
				}
				return hasInternet;
			}
            else
            {
				var activeConnection = connectivityManager?.ActiveNetworkInfo;
                if (activeConnection == null)
					return false;
				return activeConnection.IsConnected;
			}
		}

		public string HashMD5(string str)
		{
			// The 16-byte MD5 digest of the UTF-8 bytes is returned as 24 Base64 characters.
			var bytes = Encoding.UTF8.GetBytes(str);
			using (var md5 = new MD5CryptoServiceProvider())
			{
				var hash = md5.ComputeHash(bytes);
				return System.Convert.ToBase64String(hash);
			}
		}

		public string HashSHA256(string str, int count)
		{
			var sha256 = SHA256.Create();
			var data = Encoding.UTF8.GetBytes(str);
			// Hashes repeatedly: each round hashes the previous 32-byte digest. With count 2 the
			// result is SHA256(SHA256(bytes)); with count 0 or less the Base64 of the plain UTF-8
			// input comes back.
			for(int i = 0; i < count; i++)
				data = sha256.ComputeHash(data);
			return System.Convert.ToBase64String(data);
		}

		public Rectangle GetViewRectOnScreen(VisualElement view)
		{
			// Needs the element to have a platform renderer already, that is, to be on screen.
			var androidView = Xamarin.Forms.Platform.Android.Platform.GetRenderer(view).View;
			var location = new int[2];
			androidView.GetLocationOnScreen(location);
			int x = location[0], y = location[1];
			float density = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;

			// Screen pixels are divided by density to get layout units. Example: density 2.0,
			// location (200, 400), width 300 px give x 100, y 200, width 150.
			return new Rectangle(x / density, y / density, androidView.Width / density, androidView.Height / density);
		}

		public Size GetDeviceDimensions()
		{
			// Relies on Forms.Context being an ExtentedFormsAppCompatActivity in order to reach
			// its WindowManager.
			var context = Forms.Context as ExtentedFormsAppCompatActivity;
			var windowManager = context.WindowManager;
			var size = new Android.Graphics.Point();
			windowManager.DefaultDisplay.GetSize(size);
			var metrics = new DisplayMetrics();
			windowManager.DefaultDisplay.GetMetrics(metrics);

			// get size in dp (i.e. will be the same on android and ios in screen points)
			return new Size(size.X / metrics.Density, size.Y / metrics.Density);
		}

		public double GetDeviceStatusBarHeight()
		{
			var statusBarHeightInPixels = 0f;
			// Looks up the system "status_bar_height" dimension; if Android does not define it the
			// method returns 0.
			var resourceId = Forms.Context.Resources.GetIdentifier("status_bar_height", "dimen", "android");
			if (resourceId > 0)
			{
				var context = Forms.Context as ExtentedFormsAppCompatActivity;
				var windowManager = context.WindowManager;
				var metrics = new DisplayMetrics();
				windowManager.DefaultDisplay.GetMetrics(metrics);

				// Pixel height is turned into layout units. Example: 72 px at density 3.0 gives
				// 24.
				statusBarHeightInPixels = Forms.Context.Resources.GetDimensionPixelSize(resourceId) / metrics.Density;
			}
			return statusBarHeightInPixels;
		}

		public void InitGeoLocator()
		{
			var t = CrossGeolocator.Current; // access the instance to make sure the plugin gets initialized
		}

		public void OpenShareSheet(string fileName, string localFilePath, bool openFile_Android = false)
		{
			var isAboveAndroid7Nougat = Build.VERSION.SdkInt >= BuildVersionCodes.N;
			// Keeps the caller's base name but takes the extension from the real file. Example:
			// "Report.txt" with localFilePath ".../abc.pdf" becomes "Report.pdf", so the receiving
			// app sees the matching type.
			fileName = System.IO.Path.GetFileNameWithoutExtension(fileName) + System.IO.Path.GetExtension(localFilePath);

			string folderPath;
			if(isAboveAndroid7Nougat)
			{
				folderPath = System.IO.Path.Combine(DependencyServiceFactory.FileSystem.CacheFolderPath, "ShareSheet"); // must be inside cache folder to follow FileProvider paths
				if(!System.IO.Directory.Exists(folderPath))
					System.IO.Directory.CreateDirectory(folderPath);
			}
			else
			{
				// public exernal, native android area, always a <SD card> or the internal file system
				var directory = Android.OS.Environment.DirectoryDownloads;
				var file = Android.OS.Environment.GetExternalStoragePublicDirectory(directory);
				folderPath = file.Path;
			}

			var path = System.IO.Path.Combine(folderPath, fileName);

			// The whole file is read into memory and written to the share location, replacing any
			// earlier file with the same name.
			var org = System.IO.File.ReadAllBytes(localFilePath);
			System.IO.File.WriteAllBytes(path, org);
			var raw = new Java.IO.File(path);
			raw.SetReadable(true, false); // make readable before checking, for some reason had to use 'false' as second parameter

			Android.Net.Uri fileUri;
			if(!isAboveAndroid7Nougat)
			{
				fileUri = Android.Net.Uri.FromFile(raw);
			}
			else
			{
				// content files uri as above Android 7 it is not possible to share file:/// uris
				var authority = Android.App.Application.Context.ApplicationContext.PackageName + ".fileprovider";
				// The authority "<package>.fileprovider" must match the FileProvider declared for
				// this package, or GetUriForFile throws.
				fileUri = FileProvider.GetUriForFile(Android.App.Application.Context, authority, raw);
			}

			var mimeType = GetMimeType(localFilePath);
			Intent intent;

			// openFile_Android chooses an ACTION_VIEW chooser titled "Open"; otherwise an
			// ACTION_SEND chooser titled "Share" carries the URI in EXTRA_STREAM.
			if(openFile_Android)
			{
				var intentType = Intent.ActionView;
				var viewIntent = new Intent(intentType);
				viewIntent.SetDataAndType(fileUri, mimeType);
				viewIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
				viewIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
				intent = Intent.CreateChooser(viewIntent, L.T("Open"));
			}
			else
			{
				var intentType = Intent.ActionSend;
				var shareIntent = new Intent(intentType);
				shareIntent.PutExtra(Intent.ExtraStream, fileUri);
				shareIntent.SetType(mimeType);
				intent = Intent.CreateChooser(shareIntent, L.T("Share"));
			}

			Xamarin.Essentials.Platform.CurrentActivity.StartActivity(intent);
		}

		public ConnectionType GetConnection()
		{
			var manager = Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
			var info = manager?.ActiveNetworkInfo;
			if (info != null && info.IsConnected)
			{
				// Only Wi-Fi maps to WiFi; any other connected type, such as Ethernet, is reported
				// as Cellular.
				if (info?.Type == ConnectivityType.Wifi)
				{
					return ConnectionType.WiFi;
				}
				return ConnectionType.Cellular;
			}
			return ConnectionType.None;
		}

		public void CopyToClipboard(string text)
		{
			var clipboard = (ClipboardManager)Application.Context.GetSystemService(Context.ClipboardService);
			clipboard.Text = text;
		}

		public void OpenNativeEmailApp(List<string> emails, string subject, string message, Tuple<string, string> attachmentFile)
		{
			var intent = new Intent(Intent.ActionSend);
			intent.PutExtra(Intent.ExtraEmail, emails.ToArray());
			intent.PutExtra(Intent.ExtraSubject, subject);
			intent.PutExtra(Intent.ExtraText, message);
			// message/rfc822 limits the chooser to email apps while there is no attachment; an
			// attachment replaces the type with the file's MIME type.
			intent.SetType("message/rfc822");

			// attachmentFile must be non-null; Item1 is the file name used for the copy and Item2
			// the source path. A missing or empty path sends the email with no attachment.
			var name = attachmentFile.Item1;
			var tempFilePath = attachmentFile.Item2;
			if(!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
			{
				// public exernal, native android area, always a <SD card> or the internal file system
				var directory = Android.OS.Environment.DirectoryDownloads;
				var file = Android.OS.Environment.GetExternalStoragePublicDirectory(directory);
				var folderPath = file.Path;
				if(Build.VERSION.SdkInt >= BuildVersionCodes.N)
				{
					folderPath = System.IO.Path.Combine(DependencyServiceFactory.FileSystem.CacheFolderPath, "ShareSheet");
					if(!System.IO.Directory.Exists(folderPath))
						System.IO.Directory.CreateDirectory(folderPath);
				}
				var destinationFilePath = System.IO.Path.Combine(folderPath, name);

				// The attachment is copied to public Downloads (or the cache folder on Android 7 and
				// newer) and shared as a URI, replacing any file with the same name.
				File.Copy(tempFilePath, destinationFilePath, true);

				var raw = new Java.IO.File(destinationFilePath);
				raw.SetReadable(true, false); // make readable before checking, for some reason had to use 'false' as second parameter
				Android.Net.Uri uri;
				if(Build.VERSION.SdkInt >= BuildVersionCodes.N)
				{
					var authority = Android.App.Application.Context.ApplicationContext.PackageName + ".fileprovider";
					uri = FileProvider.GetUriForFile(Android.App.Application.Context, authority, raw);
					// The read-permission flag lets the chosen email app open the content URI.
					intent.AddFlags(ActivityFlags.GrantReadUriPermission);
				}
				else
				{
					uri = Android.Net.Uri.FromFile(raw);
				}
				intent.PutExtra(Intent.ExtraStream, uri);
				intent.SetType(GetMimeType(tempFilePath));
			}

			((FormsAppCompatActivity) Forms.Context).StartActivity(Intent.CreateChooser(intent, L.T("Share")));
		}

		public void LaunchNativeMap(string address)
		{
			// Encodes the address for the query string, for example "Main St 1" becomes
			// "Main+St+1"; geo:0,0 leaves the map app to search for the text.
			address = WebUtility.UrlEncode(address);
			var geoUri = Android.Net.Uri.Parse("geo:0,0?q=" + address);
			var mapIntent = new Intent(Intent.ActionView, geoUri);
			Forms.Context.StartActivity(mapIntent);
		}

		/// <summary>
		/// Measures text off screen with a detached TextView; the result is in layout units.
		/// </summary>
		public Size MeasureTextSize(string text, double fontSize, FontAttributes fontAttributes = FontAttributes.None, float? width = null, float? height = null, string fontName = null)
		{
			var textView = new TextView(Application.Context);
			textView.Typeface = GetTypeface(fontAttributes, fontName);
			textView.SetText(text, TextView.BufferType.Normal);
			// fontSize is taken in sp, so the user's system font scale affects the measurement.
			textView.SetTextSize(ComplexUnitType.Sp, (float)fontSize);

			var density = Application.Context.Resources.DisplayMetrics.Density;
			// A null width or height leaves that dimension unbounded; otherwise it is converted to
			// pixels and used as an upper limit. Example: width 100 at density 3.0 allows at most
			// 300 px, and the text wraps inside it.
			var availableWidth = width == null ? Android.Views.View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : Android.Views.View.MeasureSpec.MakeMeasureSpec((int)(width * density), MeasureSpecMode.AtMost);
			var availableHeight = height == null ? Android.Views.View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : Android.Views.View.MeasureSpec.MakeMeasureSpec((int)(height * density), MeasureSpecMode.AtMost);

			textView.Measure(availableWidth, availableHeight);
			return new Size(textView.MeasuredWidth / density, textView.MeasuredHeight / density);
		}

		Android.Graphics.Typeface GetTypeface(FontAttributes fontAttributes, string fontName)
		{
			// Without a font name the style comes from fontAttributes alone; the combination Bold
			// | Italic matches neither case and gets the default typeface.
			if (fontName == null)
			{
				switch (fontAttributes)
				{
					case FontAttributes.Bold:
						return Typeface.DefaultBold;

					case FontAttributes.Italic:
						return Typeface.DefaultFromStyle(TypefaceStyle.Italic);

					default:
						return Typeface.Default;
				}
			}

			// A named font is created once with normal style and kept in textTypeface for later
			// calls.
			return textTypeface ?? (textTypeface = Typeface.Create(fontName, TypefaceStyle.Normal));
		}

		public void PerformHapticFeedback(HapticFeedbackLevel level)
		{
			var activity = Forms.Context as Activity;
			var view = activity.Window.DecorView.RootView;
			// Tablets always get the Sharp (Reject) pattern, whatever level was requested.
			if (Device.Idiom == TargetIdiom.Tablet)
				level = HapticFeedbackLevel.Sharp;

			switch (level)
			{
				case HapticFeedbackLevel.Light:
					// IgnoreViewSetting makes the feedback play even when haptics are turned off
					// for the view.
					view.PerformHapticFeedback(FeedbackConstants.ClockTick, FeedbackFlags.IgnoreViewSetting);
					break;
				case HapticFeedbackLevel.Medium:
					view.PerformHapticFeedback(FeedbackConstants.GestureStart, FeedbackFlags.IgnoreViewSetting);
					break;
				case HapticFeedbackLevel.Sharp:
					view.PerformHapticFeedback(FeedbackConstants.Reject, FeedbackFlags.IgnoreViewSetting);
					break;
				default:
					view.PerformHapticFeedback(FeedbackConstants.ClockTick, FeedbackFlags.IgnoreViewSetting);
					break;
			}
		}

		public void DisableDeviceAutolock(bool disable)
		{
			var window = Xamarin.Essentials.Platform.CurrentActivity.Window;
			// KeepScreenOn applies only while this activity's window is showing.
			if (disable)
				window.AddFlags(WindowManagerFlags.KeepScreenOn);
			else
				window.ClearFlags(WindowManagerFlags.KeepScreenOn);
		}

		public Thickness GetSafeAreaInset(bool isPortraitView = false)
		{
			// Android reports no safe-area inset here, so callers always receive zero on every
			// side.
			return new Thickness(0);
		}

		public bool OpenPhone(string number)
		{
			try
			{
				// Spaces are stripped before building the tel: URI; a null number gives "tel:".
				// Any failure is reported and returns false.
				number = number?.Replace(" ", "").Trim();
				Device.OpenUri(new System.Uri("tel:" + number));
				return true;
			}
			catch (System.Exception e)
			{
				CrashReporting.ReportError(e);
				return false;
			}
		}

		public void DisplayAlert(string title, string message, params AlertButton[] buttons)
		{
			Utils.DisplayAlert(title, message, buttons);
		}

		public bool IsCameraFlashAvailable()
		{
			var context = Application.Context;
			return context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFlash);
		}

		public bool IsiOS13OrNewer()
		{
			// This is the Android implementation, so it always answers false.
			return false;
		}

		public bool IsOSOutdated()
		{
			return Build.VERSION.SdkInt < BuildVersionCodes.P;  // P = Android 9 Pie
		}

		public bool IsAndroid11OrNewer()
		{
			return Build.VERSION.SdkInt >= BuildVersionCodes.R; // R is an internal Google code name and corresponds to Android 11
		}

		public bool AreAnimationsEnabled()
		{
			// The animator duration scale defaults to 0 here when the setting cannot be read, so
			// animations then count as disabled; users who switch animations off also get 0.
			var duration = Settings.Global.GetFloat(Application.Context.ContentResolver, Settings.Global.AnimatorDurationScale, 0);
			return duration > 0;
		}

		public string GetUserAgent()
		{
			// Returns the system HTTP user agent string from the Java "http.agent" property.
			return JavaSystem.GetProperty("http.agent");
		}

		/// <summary>
		/// Errors are caught and reported here because an async void method gives its caller
		/// nothing to await or catch.
		/// </summary>
		public async void RequestAppReview()
		{
			try
			{
				await CrossStoreReview.Current.RequestReview(false);
			}
			catch (System.Exception e)
			{
				CrashReporting.ReportError(e);
			}
		}

		public void SaveFileToDownloadsFolder(byte[] bytes, string filename)
		{
			// The file gets a fresh GUID name with an .mp4 extension and is inserted into the
			// MediaStore video collection on the primary external volume as video/mp4.
			var name = System.Guid.NewGuid().ToString() + ".mp4";
			var resolver = Application.Context.ApplicationContext.ContentResolver;
			var videoCollection = MediaStore.Video.Media.GetContentUri(MediaStore.VolumeExternalPrimary);
		
			var newVideoDetails = new ContentValues();
			newVideoDetails.Put(MediaStore.MediaColumns.Title, name);
			newVideoDetails.Put(MediaStore.MediaColumns.MimeType, "video/mp4");

			var destinationFileInContentUri = resolver.Insert(videoCollection, newVideoDetails);
			// The bytes are written through the content resolver stream for the new media row, and
			// the stream is closed when the block ends.
			using (Stream videoFileStream = resolver.OpenOutputStream(destinationFileInContentUri))
			{
				videoFileStream.Write(bytes, 0, bytes.Length);
			}
		}

		public void ClearFocusForAndroid()
		{
			var activity = Xamarin.Essentials.Platform.CurrentActivity;
			// Null-safe: nothing happens when no activity or no focused view exists.
			activity?.CurrentFocus?.ClearFocus();
		}

		string GetMimeType(string filePathWithExtension)
		{
			// Any failure, or an extension the MIME map does not know, leaves the generic binary
			// type. Example: "Doc.PDF" is lowercased to "doc.pdf", giving extension "pdf" and
			// "application/pdf".
			var mimeType = "application/octet-stream"; // default as little is known about binary data
			try
			{
				var extension = MimeTypeMap.GetFileExtensionFromUrl(filePathWithExtension.ToLower());
				var type = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
				if(!string.IsNullOrEmpty(type))
					mimeType = type;
			}
			catch
			{
			}
			return mimeType;
		}

		public ulong GetRemainingPhoneStorage()
		{
			// Usable bytes on the primary external storage, or 0 when that directory is
			// unavailable.
			return (ulong)(Android.OS.Environment.ExternalStorageDirectory?.UsableSpace ?? 0);
		}

		public Stream ParseBrotliFileStream(FileStream fileStream, CompressionMode mode)
		{
			// The returned BrotliStream owns fileStream, so disposing it also disposes the file
			// stream; mode selects compression or decompression.
			return new BrotliStream(fileStream, mode);
		}
	}
}
