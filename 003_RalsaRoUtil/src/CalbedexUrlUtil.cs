/*
 * Pushes web addresses toward https and turns text into URL-safe pieces. Both EnsureHttps
 * overloads call TryEnsureHttps, which leaves other schemes, IP hosts, dotless hosts and .local
 * hosts unchanged. For the rest it rewrites two legacy storage hosts to a path-style form and
 * switches http to https. Warnings go through LogWarning, which does nothing until a caller
 * assigns a delegate.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;

namespace RalsaRo.Util
{
	public class CalbedexUrlUtil
	{
		/// <summary>
		/// Static and shared by all callers; assign a delegate here to receive the warnings raised
		/// in TryEnsureHttps.
		/// </summary>
		public static Action<MethodBase, string> LogWarning = (method, message) => { };
		private static readonly Regex UrlUnsafeCharactersRegex = new Regex(@"[^a-zA-Z0-9._~()'!*:@,;-]");
		/// <summary>
		/// Matches runs, so consecutive blacklisted characters collapse into one underscore, e.g.
		/// "a &amp; b" becomes "a_b"; letters outside ASCII are not listed and survive.
		/// </summary>
		private static readonly Regex UrlBlackListedUnsafeCharactersRegex = new Regex(@"[&$\+,:;=\?@#\s<>\[\]\{\}|\\\^%]+");

		private const string BIM_DEV_URL_OLD = "dev.bimserver.cache.s3.amazonaws.com";
		private const string BIM_DEV_URL_NEW = "s3-eu-west-1.amazonaws.com/dev.bimserver.cache";
		private const string BIM_COM_URL_OLD = "com.bimserver.cache.s3.amazonaws.com";
		private const string BIM_COM_URL_NEW = "s3-eu-west-1.amazonaws.com/com.bimserver.cache";

		public static string EnsureHttps(string url)
		{
			if (string.IsNullOrEmpty(url))
				return url;
			Uri uri;
			// Relative or unparsable input fails TryCreate, and the original string is returned
			// untouched.
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) 
                && TryEnsureHttps(uri, out uri))
				return uri.ToString();
			return url; // No change
		}

		public static Uri EnsureHttps(Uri uri)
		{
			if (uri == null)
				return uri;
			TryEnsureHttps(uri, out uri);
			return uri;
		}

		private static bool TryEnsureHttps(Uri uri, out Uri outUri)
		{
			outUri = uri;
			if (uri == null)
				return false;

			if (uri.Scheme != "http" && 
                uri.Scheme != "https")
				return false;

			var uriAsString = uri.ToString();
			if (Uri.CheckHostName(uri.Host) != UriHostNameType.Dns)
				return false; // This an ip address (which likely is HTTP in the local intranet)
			if (!uri.Host.Contains("."))
				return false; // No dot in first part, means this is local intranet

			if(uri.Host.ToLower().EndsWith(".local"))
				return false; // Local intranet

			var correctUrl = uriAsString;
			// Special hack
			if (uriAsString.IndexOf(BIM_DEV_URL_OLD) != -1)
			{
				correctUrl = uriAsString.Replace(BIM_DEV_URL_OLD, BIM_DEV_URL_NEW);
				if (uri.Scheme == "https")
					LogWarning(MethodBase.GetCurrentMethod(), "The domain for \"" + uriAsString + "\" can not have an certificate and have been replaced.");
			}
			else if (uriAsString.IndexOf(BIM_COM_URL_OLD) != -1)
			{
			    correctUrl = uriAsString.Replace(BIM_COM_URL_OLD, BIM_COM_URL_NEW);
			    if (uri.Scheme == "https")
			        LogWarning(MethodBase.GetCurrentMethod(), "The domain for \"" + uriAsString + "\" can not have an certificate and have been replaced.");
			}
			else if (uri.Host.Contains(".s3.amazonaws.com") && uri.Host.Split(new[] { ".s3.amazonaws.com" }, StringSplitOptions.None)[0].Contains("."))
			{
			    LogWarning(MethodBase.GetCurrentMethod(), "The url \"" + uriAsString + "\" can not have a certificate.");
                }

			// We actually only assure https (on FQDNs, as there are no certs for IPs)
			if (uri.Scheme == "http")
			{
				LogWarning(MethodBase.GetCurrentMethod(),
					   "The url \"" + uriAsString + "\" is does not use https, and have been converted.");
				correctUrl = "https://" + correctUrl.Substring("http://".Length);
			}
			outUri = new Uri(correctUrl);
			return true;
		}

		public static string UrlEncodeWithSpaceFix(string textToEncode)
		{
			// http://stackoverflow.com/questions/4834855/how-to-encode-a-url-in-c-sharp
			return HttpUtility.UrlEncode(textToEncode).Replace("+", "%20");
		}

		public static string UrlPathSafeString(string textToEncode)
		{
			// Each single disallowed character, including any non-ASCII letter, becomes one
			// underscore, so the output length equals the input length.
			return UrlUnsafeCharactersRegex.Replace(textToEncode, "_");
		}

		public static string UrlPathSafeStringKeepUnicode(string textToEncode)
		{
			return UrlBlackListedUnsafeCharactersRegex.Replace(textToEncode, "_");
		}
	}
}
