/*
 * Identifies a model file by ID, revision and file name, compared by value.
 */
using System.Reflection;

namespace BIMProxy
{
    /// <summary>
    /// The model file a set of drawings was made from.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBuildingModel
    {
        public int ID { get; set; }
        public int Revision { get; set; }
        public string FileName { get; set; }

        public override bool Equals(object obj)
        {
            return obj is ViewBuildingModel other && other.ID == ID && other.Revision == Revision && other.FileName == FileName;
        }

        public override int GetHashCode()
        {
            // FileName is left out of the hash, and objects that are equal under Equals still hash
            // alike. Example: ID 1 and Revision 2 give 397 ^ 2 = 399.
            return ID * 397 ^ Revision;
        }
    }
}
