using System.Collections.Generic;
using System.Reflection;

namespace BimServer.Shared.Lucene
{
    /// <summary>
    /// A model element as the element index describes it for display: its name, its parameters
    /// (Properties) and its built-in values such as category and size (NativesProperties).
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewElementUI
    {
        /// <summary>
        /// One named property of a model element.
        /// </summary>
        [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
        public class KeyValue
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        public int ID { get; set; }
        public string UniqueID { get; set; }
        public string Name { get; set; }
        public List<KeyValue> Properties { get; set; } = new List<KeyValue>();
        public List<KeyValue> NativesProperties { get; set; } = new List<KeyValue>();
    }
}
