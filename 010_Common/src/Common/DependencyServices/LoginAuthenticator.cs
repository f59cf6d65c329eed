using System;

namespace Common.DependencyServices
{
    public static class LoginAuthenticator
    {
        /// <summary>
        /// The URI scheme the app registers for login callbacks; when not set, any app scheme
        /// (not http or https) is taken.
        /// </summary>
        public static string CallbackScheme { get; set; }

        /// <summary>
        /// The URL the login page sends the user back to, on the app's own scheme; that scheme is
        /// then the one <see cref="IsValidCallbackUrl"/> accepts.
        /// </summary>
        public static string GetCallbackUrl(string scheme)
        {
            CallbackScheme = scheme;
            return scheme + "://login";
        }

        /// <summary>
        /// A callback is valid when it comes back on the app's own scheme, not as a web page.
        /// </summary>
        public static bool IsValidCallbackUrl(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri)
                return false;
            if (!string.IsNullOrEmpty(CallbackScheme))
                return string.Equals(uri.Scheme, CallbackScheme, StringComparison.OrdinalIgnoreCase);
            return uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps;
        }
    }
}
