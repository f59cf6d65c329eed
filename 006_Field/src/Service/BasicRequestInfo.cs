/*
 * Bundles device info, a session request and a View request, and only View is marked not required
 * through DataMember.
 */
using System.Reflection;
using System.Runtime.Serialization;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class BasicRequestInfo
    {
        public DeviceInfo Client { get; set; }

        public SessionRequest Session { get; set; }

        [DataMember(IsRequired = false)]
        public ViewRequest View { get; set; }
    }
}
