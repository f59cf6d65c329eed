using System;

namespace Common.DependencyServices
{
    public static class LoginAuthenticator
    {
        /// <summary>
        /// The URI scheme the app registers for login callbacks.
        /// </summary>
        public static string CallbackScheme { get; set; }

        /// <summary>
        /// A callback is valid when it comes back on the app's own scheme.
        /// </summary>
        public static bool IsValidCallbackUrl(Uri uri)
        {
            return uri != null && !string.IsNullOrEmpty(CallbackScheme) && string.Equals(uri.Scheme, CallbackScheme, StringComparison.OrdinalIgnoreCase);
        }
    }
}
