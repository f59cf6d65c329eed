using System.Collections.Generic;
using System.Linq;

namespace Common.Models
{
    /// <summary>
    /// A 3D model filter on one element property: elements whose PropertyKey has one of the
    /// ValueKeys are shown. An empty key searches every property.
    /// </summary>
    public class Property3DFilter
    {
        public string PropertyKey { get; set; }
        public List<string> ValueKeys { get; set; }

        public Property3DFilter(string propertyKey, List<string> valueKeys)
        {
            PropertyKey = propertyKey ?? "";
            ValueKeys = valueKeys ?? new List<string>();
        }

        public static Property3DFilter From(string propertyKey, List<string> valueKeys)
        {
            return new Property3DFilter(propertyKey, valueKeys);
        }

        /// <summary>
        /// "Key = a, b" for the filter list; just the values when there is no key.
        /// </summary>
        public string PrettyDescription
        {
            get
            {
                var values = string.Join(", ", ValueKeys.Where(x => !string.IsNullOrEmpty(x)));
                return string.IsNullOrEmpty(PropertyKey) ? values : PropertyKey + " = " + values;
            }
        }
    }
}
