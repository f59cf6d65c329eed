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

        /// <summary>
        /// A named group of element parameters.
        /// </summary>
        [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
        public class PropertyGroup
        {
            public string Name { get; set; }
            public List<KeyValue> Properties { get; set; }
        }

        public int ID { get; set; }
        public string UniqueID { get; set; }
        public string Name { get; set; }
        public List<KeyValue> Properties { get; set; } = new List<KeyValue>();
        public List<KeyValue> NativesProperties { get; set; } = new List<KeyValue>();

        /// <summary>
        /// Links of the element to other objects (documents, systems), shown apart.
        /// </summary>
        public List<KeyValue> References { get; set; } = new List<KeyValue>();

        /// <summary>
        /// The parameters in the groups the model puts them in; empty when the model has none, and
        /// Properties is shown as one group then.
        /// </summary>
        public List<PropertyGroup> PropertyGroups { get; set; } = new List<PropertyGroup>();
    }
}
