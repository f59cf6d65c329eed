/*
 * Lists the allowed room and element property names, with a show-all flag for each kind. The flags
 * are stored apart from the lists and are not derived from them.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PropertyWhitelist
    {
        public List<string> RoomProperties { get; set; }

        public List<string> ElementProperties { get; set; }

        public bool ShowAllElementProperties { get; set; }

        public bool ShowAllRoomProperties { get; set; }
    }
}
