using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// The session part of a request: the user's auth token and the features the app asks for.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class SessionRequest
    {
        public string Auth { get; set; }

        public List<FeatureEnum> Flags { get; set; }
    }
}
