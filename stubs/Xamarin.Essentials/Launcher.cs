// Stands in for Xamarin.Essentials' Launcher: hands a URI to another app. This machine has no other apps: web,
// mail, phone and file URIs count as openable (a browser or mail app is on every phone) and are written to the
// debug log and kept in OpenedUris; any other scheme (another app's link) has no app to open it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        private static readonly HashSet<string> s_handledSchemes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "http", "https", "mailto", "tel", "sms", "file", "geo"
        };

        private static readonly List<Uri> s_openedUris = new List<Uri>();

        public static IReadOnlyList<Uri> OpenedUris
        {
            get { lock (s_openedUris) return s_openedUris.ToArray(); }
        }

        public static Task<bool> CanOpenAsync(string uri) => CanOpenAsync(new Uri(uri));

        public static Task<bool> CanOpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            return Task.FromResult(s_handledSchemes.Contains(uri.Scheme));
        }

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            TryOpen(uri);
            return Task.CompletedTask;
        }

        private static bool TryOpen(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (!s_handledSchemes.Contains(uri.Scheme))
            {
                Debug.WriteLine($"Launcher: no app opens {uri}");
                return false;
            }
            lock (s_openedUris)
                s_openedUris.Add(uri);
            Debug.WriteLine($"Launcher: opened {uri}");
            return true;
        }
    }
}
