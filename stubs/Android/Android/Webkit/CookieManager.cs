// Stands in for Android.Webkit.CookieManager of Mono.Android: the web views' cookies, by url, for this process.
using System;
using System.Net;
using Android.Runtime;

namespace Android.Webkit
{
	[Register ("android/webkit/CookieManager", DoNotGenerateAcw = true)]
	public class CookieManager : Java.Lang.Object
	{
		static CookieManager s_instance;

		readonly CookieContainer cookies = new CookieContainer ();

		CookieManager ()
		{
		}

		public static CookieManager Instance => s_instance ?? (s_instance = new CookieManager ());

		public void SetCookie (string url, string value)
		{
			lock (cookies)
				cookies.SetCookies (new Uri (url), value);
		}

		/// <summary>The cookies for the url as a "name=value; name2=value2" header, or null when there are none.</summary>
		public string GetCookie (string url)
		{
			string header;
			lock (cookies)
				header = cookies.GetCookieHeader (new Uri (url));
			return string.IsNullOrEmpty (header) ? null : header;
		}

		public void RemoveAllCookie ()
		{
			lock (cookies)
				foreach (Cookie cookie in cookies.GetAllCookies ())
					cookie.Expired = true;
		}

		public void Flush ()
		{
		}
	}
}
