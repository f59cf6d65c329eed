/*
 * Holds fixed demo-user values and treats an auth string as the demo user's when it starts with
 * the demo email or the demo user ID.
 */
using System;

namespace Field.Utilities
{
    public static class FreeBIMUtilities
    {
        public static string DemoUserEmail => "demo-user@sample.example";

        public static string DemoUserAuth => DemoUserEmail + ":<DEMO_USER_SECRET>";

        public static int DemoUserID => 13405;

        public static bool IsDemoUser(string auth) {
            if (string.IsNullOrEmpty(auth))
                return false;

            return auth.StartsWith(DemoUserEmail) || auth.StartsWith(DemoUserID.ToString());
        }
    }
}
