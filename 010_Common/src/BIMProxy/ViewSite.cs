using System.Reflection;

namespace BIMProxy
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewSite
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsMetric { get; set; }

        /// <summary>
        /// The element parameter that holds an element's BIM id on this site.
        /// </summary>
        public string ElementIDProperty { get; set; }
    }
}
