using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// The site the caller's site rights give access to.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewSiteRight
    {
        public int ID { get; set; }
        public int SiteID { get; set; }
    }
}
