/*
 * A single named element parameter whose value is kept as text.
 */
using System.Reflection;

namespace BIMProxy
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewElementParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
