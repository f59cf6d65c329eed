/*
 * Holds a named group of key-value pairs, and Properties is null until assigned rather than an
 * empty list.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PropertyGroup
    {
        public string Name { get; set; }

        public List<APP_PropertyGroupKeyValue> Properties { get; set; }
    }
}
