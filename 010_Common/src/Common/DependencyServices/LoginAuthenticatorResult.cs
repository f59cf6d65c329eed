/*
 * Parses the query string of a login callback URI into a dictionary, URL-decoding each key and
 * value.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Common.DependencyServices
{
    /// <summary>
    /// The callback URI a browser login returned with, and its query values.
    /// </summary>
    public class LoginAuthenticatorResult
    {
        public Uri CallbackUri { get; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public LoginAuthenticatorResult(Uri callbackUri)
        {
            CallbackUri = callbackUri;
            var query = callbackUri?.Query?.TrimStart('?');
            // A null URI or an empty query leaves Properties empty.
            if (string.IsNullOrEmpty(query))
                return;
            foreach (var part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = part.IndexOf('=');
                // A part without '=' becomes a key with an empty value; for example, "a=1&b" gives
                // a = "1" and b = "". A repeated key keeps its last value.
                var key = WebUtility.UrlDecode(index < 0 ? part : part.Substring(0, index));
                var value = index < 0 ? "" : WebUtility.UrlDecode(part.Substring(index + 1));
                Properties[key] = value;
            }
        }
    }
}
