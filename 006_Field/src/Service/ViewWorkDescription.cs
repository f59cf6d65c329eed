/*
 * Names one work description by Name, NumberField and integer ID; it holds no logic.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewWorkDescription
    {
        public string Name { get; set; }
        public string NumberField { get; set; }
        public int ID { get; set; }
    }
}
